/*
 * Shows a short-lived icon sprite above a V_Object. Create builds a new game object 10 units above
 * the parent, draws the chosen icon on it, moves it up each frame and destroys it once SHOW_TIME
 * has passed.
 */
using CodeMonkey.Utils;
using UnityEngine;

namespace BattleRoyaleTycoon {
    /// <summary>
    /// An icon that rises from above a unit for a second, then removes itself.
    /// </summary>
    public static class Popup {

        public enum Icon {
            Money,
            HappinessHappy,
            HappinessNeutral,
            HappinessAngry,
        }

        /// <summary>
        /// In units per second; over the one second shown the icon climbs 5 units, from 10 to 15
        /// above where the parent stood.
        /// </summary>
        private const float RISE_SPEED = 5f;
        private const float SHOW_TIME = 1f;

        private static Sprite GetIconSprite(Icon icon) {
            switch (icon) {
                // Any Icon value not listed falls to default, which shares the Money case.
                default:
                case Icon.Money: return Assets.i.chatBubbleAssets.moneyIcon;
                case Icon.HappinessHappy: return Assets.i.chatBubbleAssets.happinessHappyIcon;
                case Icon.HappinessNeutral: return Assets.i.chatBubbleAssets.happinessNeutralIcon;
                case Icon.HappinessAngry: return Assets.i.chatBubbleAssets.happinessAngryIcon;
            }
        }

        public static void Create(V_Object parentObject, Icon icon) {
            GameObject gameObject = new GameObject("Popup");
            // The parent's position is read once, so the popup does not follow a parent that
            // moves.
            gameObject.transform.position = parentObject.GetPosition() + new Vector3(0, 10f);
            World_Sprite.Create(gameObject.transform, Vector3.zero, Vector3.one * 5f, GetIconSprite(icon), null, 101).SetSortingOrder(10001);

            V_Object vObject = V_Object.CreateObjectGameObject(gameObject);
            vObject.CreateFunctionUpdater((float deltaTime) => {
                // The step scales with deltaTime, so the rise speed does not depend on frame rate.
                gameObject.transform.position += new Vector3(0, RISE_SPEED * deltaTime);
                return false;
            });
            vObject.CreateFunctionTimer(vObject.DestroySelf, SHOW_TIME);
        }
    }
}
