/*
 * Exposes one string value through GetString and has no other members.
 */
using UnityEngine;

public interface V_IHasString {
    string GetString();
}
