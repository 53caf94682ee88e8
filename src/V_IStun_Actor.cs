/*
 * An interface with no members; implementers need no code.
 */
using UnityEngine;

public interface V_IStun_Actor {
}
