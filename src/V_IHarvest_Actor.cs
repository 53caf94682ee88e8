/*
 * Declares an interface with no members, so implementers supply nothing.
 */
using UnityEngine;

public interface V_IHarvest_Actor {
}
