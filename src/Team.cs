using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Which side an object fights for. Teams compare by type, so a new Team(Type.Good) is the same
/// team as GetGood(). Neutral is nobody's enemy.
/// </summary>
public class Team {

    public enum Type {
        Neutral,
        Good,
        Evil,
        One,
    }

    public enum TargetTeamType {
        Friendlies,
        Enemies,
    }

    private static Team neutral = new Team(Type.Neutral);
    private static Team good = new Team(Type.Good);
    private static Team evil = new Team(Type.Evil);
    private static Team one = new Team(Type.One);

    public static Team GetNeutral() {
        return neutral;
    }

    public static Team GetGood() {
        return good;
    }

    public static Team GetEvil() {
        return evil;
    }

    public static Team GetOne() {
        return one;
    }

    /// <summary>
    /// Every team other than this one and Neutral.
    /// </summary>
    public static Combined GetEnemyTeamCombined(Team team) {
        List<Team> enemyList = new List<Team>();
        if (team.type != Type.Neutral) {
            foreach (Team testTeam in new Team[] { good, evil, one }) {
                if (!testTeam.IsTeam(team)) enemyList.Add(testTeam);
            }
        }
        return new Combined(enemyList.ToArray());
    }

    public static Combined GetTargetTeamCombined(Team team, TargetTeamType targetTeamType) {
        if (targetTeamType == TargetTeamType.Friendlies) return new Combined(team);
        return GetEnemyTeamCombined(team);
    }

    public static string GetTargetTeamTypeString(int targetTeamType) {
        return ((TargetTeamType)targetTeamType).ToString();
    }



    private Type type;

    public Team(Type type) {
        this.type = type;
    }

    public bool IsTeam(Team testTeam) {
        return testTeam != null && testTeam.type == type;
    }



    /// <summary>
    /// A set of teams, such as all the enemies of one team.
    /// </summary>
    public class Combined {

        private Team[] teamArr;

        public Combined(params Team[] teamArr) {
            this.teamArr = teamArr;
        }

        public bool ContainsTeam(Team team) {
            foreach (Team testTeam in teamArr) {
                if (testTeam.IsTeam(team)) return true;
            }
            return false;
        }
    }
}
