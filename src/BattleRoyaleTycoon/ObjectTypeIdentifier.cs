/*
 * Wraps one public string in a value type, so assignment copies the struct.
 */
using UnityEngine;

namespace BattleRoyaleTycoon {
    public struct ObjectTypeIdentifier {

        public string objectTypeIdentifierString;
    }
}
