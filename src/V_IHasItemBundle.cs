/*
 * Marks a type that can hand out its V_ItemBundle.
 */
using UnityEngine;

public interface V_IHasItemBundle {
    V_ItemBundle GetItemBundle();
}
