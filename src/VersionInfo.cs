/*
 * Writes a fixed version string into save data and, on load, keeps the first field split on
 * #VERSIONINFO# in versionLoaded.
 */
using UnityEngine;

public static class VersionInfo {
    
    public static string versionLoaded;

    #region Save
    public static string Save() {
        return string.Join("#VERSIONINFO#", new string[] { "0.08" });
	}
    #endregion

    #region Load
    public static void Load(string save) {
        string[] split = MyUtils.SplitString(save, "#VERSIONINFO#");
        versionLoaded = split[0];
    }

    #endregion

}
