/*
 * Identifies a workshop entry by a folder (parent) and a base file name under
 * Workshop.WORKSHOP_LOC. Init checks that the folder and its .ini file exist, and subclasses
 * extend Init with their own checks and loading.
 */
using UnityEngine;
using System.IO;

public class Workshop_Base
{
    public string parent;
    public string name;

    public Workshop_Base() { }

    public Workshop_Base(string parent, string name)
    {
        this.parent = parent;
        this.name = name;
    }

    public virtual void Init()
    {
        if (!new DirectoryInfo(Workshop.WORKSHOP_LOC + parent).Exists)
        {
            Debug.Log("Missing workshop parent: " + parent);
            // The parameter names "missing_parent" and "missing_ini" tell callers which check
            // failed.
            throw new System.ArgumentException("Missing workshop parent: " + parent, "missing_parent");
        }
        if (!new FileInfo(Workshop.WORKSHOP_LOC + parent + "/" + name + ".ini").Exists)
        {
            Debug.Log("Missing workshop ini: " + parent + "/" + name);
            throw new System.ArgumentException("Missing workshop ini: " + parent + "/" + name, "missing_ini");
        }
    }

    /// <summary>
    /// This is an overload, not an override of object.Equals, so it applies only when the argument
    /// is typed as Workshop_Base.
    /// </summary>
    public bool Equals(Workshop_Base other)
    {
        return parent == other.parent && name == other.name;
    }

    public string GetWorkshopName()
    {
        return parent + "|" + name;
    }

    public FileInfo GetFileInfo()
    {
        return new FileInfo(Workshop.WORKSHOP_LOC + parent + "/" + name + ".hku");
    }

    public bool IsWorkshop()
    {
        // Parent names starting with '_' mark workshop items. GetWorkshopFileId strips that
        // prefix, so "_123" gives "123", and any other parent gives "-1". An empty parent throws.
        return parent[0] == '_';
    }

    public string GetWorkshopFileId()
    {
        if (parent[0] == '_')
        {
            return parent.Substring(1);
        }
        return "-1";
    }
}
