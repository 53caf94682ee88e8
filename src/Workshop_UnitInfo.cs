/*
 * Loads a workshop unit definition. The constructor sets the folder and name, then Init runs the
 * base .ini checks, requires a .png, and loads a UnitInfo through UnitInfo.LoadFileParent.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class Workshop_UnitInfo : Workshop_Base
{
    public UnitInfo unitInfo;
    public Workshop_UnitInfo(string parent, string name)
    {
        this.parent = parent;
        this.name = name;

        Init();
    }

    public override void Init()
    {
        base.Init();

        if (!new FileInfo(Workshop.WORKSHOP_LOC + parent + "/" + name + ".png").Exists)
        {
            Debug.Log("Missing workshop png: " + parent + "/" + name);
            throw new System.ArgumentException("Missing workshop png: " + parent + "/" + name, "missing_png");
        }

        unitInfo = UnitInfo.LoadFileParent(Workshop.WORKSHOP_LOC + "/" + parent + "/", name);
    }

    public bool Equals_Deep(Workshop_UnitInfo other)
    {
        // Matches when the names agree and the .hku and .png files hash the same, whatever the
        // folders.
        return name == other.name && Workshop.GetMD5_File(Workshop.WORKSHOP_LOC + parent + "/" + name + ".hku") == Workshop.GetMD5_File(Workshop.WORKSHOP_LOC + other.parent + "/" + other.name + ".hku") && Workshop.GetMD5_File(Workshop.WORKSHOP_LOC + parent + "/" + name + ".png") == Workshop.GetMD5_File(Workshop.WORKSHOP_LOC + other.parent + "/" + other.name + ".png");
    }

    public static List<Workshop_UnitInfo> GetAllList()
    {
        // Returns Workshop's own list, not a copy.
        return Workshop.workshopUnitInfoList;
    }
}
