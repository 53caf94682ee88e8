/*
 * Shows a temporary speech bubble in the world: a new GameObject at the given position gets a
 * background sprite and an icon sprite as children. It is wrapped in a V_Object whose function
 * timer calls DestroySelf once talkTimer has run out. The overload that takes a parent object
 * places the bubble relative to that unit's "Head" body part.
 */
using CodeMonkey.Utils;
using UnityEngine;


namespace BattleRoyaleTycoon
{
    public class ChatBubble
    {

        public enum Icon
        {
            Question,
            CheeseBurger,
            Water,
        }



        public static Sprite GetIconSprite(Icon icon)
        {
            switch (icon)
            {
                // The default label shares the Question branch, so any value not listed here falls
                // back to the question icon.
                default:
                case Icon.Question: return Assets.i.chatBubbleAssets.questionIcon;
                case Icon.CheeseBurger: return Assets.i.chatBubbleAssets.cheeseBurgerIcon;
                case Icon.Water: return Assets.i.chatBubbleAssets.waterIcon;
            }
        }


        private V_Object vObject;
        private GameObject gameObject;

        public ChatBubble(Vector3 chatBubblePosition, Icon icon, float talkTimer)
        {
            gameObject = new GameObject("ChatBubble");
            gameObject.transform.position = chatBubblePosition;

            World_Sprite background = World_Sprite.Create(gameObject.transform, Vector3.zero, Vector3.one, Assets.i.s_ChatBubble, null, 100).SetSortingOrder(10000);
            // The icon is offset and scaled by 5 inside the bubble, and its sorting order of 10001
            // is one above the background's 10000, so the icon draws on top.
            World_Sprite iconSprite = World_Sprite.Create(gameObject.transform, new Vector3(4.15f, 3.75f), Vector3.one * 5f, GetIconSprite(icon), null, 101).SetSortingOrder(10001);

            vObject = V_Object.CreateObjectGameObject(gameObject);

            V_ObjectLogic_FunctionTimer_Static.CreateFunctionTimer(vObject, DestroySelf, talkTimer);
        }

        public static ChatBubble Create(V_Object parentObject, Icon icon, float talkTimer)
        {
            // Offsets the head position by (3, -1); for a head at (10, 20) the bubble sits at (13,
            // 19).
            Vector3 position = parentObject.GetLogic<V_AnimationSystem.V_UnitSkeleton>().GetBodyPartPosition("Head") + new Vector3(3f, -1f);
            return Create(position, icon, talkTimer);
        }
        public static ChatBubble Create(Vector3 chatBubblePosition, Icon icon, float talkTimer)
        {
            ChatBubble vChatBubble = new ChatBubble(chatBubblePosition, icon, talkTimer);
            return vChatBubble;
        }

        public void DestroySelf()
        {
            // Clearing vObject after destroying it means a second call, from the timer or from a
            // caller, does nothing.
            if (vObject != null)
            {
                vObject.DestroySelf();
                vObject = null;
            }
        }

    }
}
