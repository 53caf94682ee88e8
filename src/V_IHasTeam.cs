/*
 * Exposes the Team that an object belongs to, and nothing else.
 */
using UnityEngine;

public interface V_IHasTeam {
    Team GetTeam();
}
