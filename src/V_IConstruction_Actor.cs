/*
 * An empty interface: implementing it requires no members.
 */
using UnityEngine;

public interface V_IConstruction_Actor {
}
