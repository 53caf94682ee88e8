using UnityEngine;

namespace BattleRoyaleTycoon {
    /// <summary>
    /// Debug switches; with canViewItemDebug a click on an item opens its inspector.
    /// </summary>
    public class BRT_Window_Debug : MonoBehaviour {

        public static bool canViewItemDebug;
    }
}
