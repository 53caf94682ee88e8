/*
 * Stores the team given at construction and returns it; nothing here changes it later.
 */
using UnityEngine;

/// <summary>
/// Hold Team
/// </summary>
public class V_IHasTeam_Class : V_IHasTeam {

    private Team team;

    public V_IHasTeam_Class(Team team) {
        this.team = team;
    }

    public Team GetTeam() {
        return team;
    }
}
