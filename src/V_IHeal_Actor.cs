/*
 * An empty interface; a class implementing it needs no code.
 */
using UnityEngine;

public interface V_IHeal_Actor {
}
