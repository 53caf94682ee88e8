/*
 * Exposes the guest's world object and its current position to the other parts of Guest.
 */
using UnityEngine;
using CodeMonkey.Utils;

namespace BattleRoyaleTycoon {
	public partial class Guest {

		public V_Object GetVObject() {
			return vObject;
		}

		public Vector3 GetPosition() {
			return vObject.GetPosition();
		}
	}
}
