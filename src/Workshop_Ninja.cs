/*
 * Loads a custom ninja from its workshop folder. The constructor stores the folder and name and
 * calls Init, which checks that the .ini and .png files exist, reads Type and Name from the .ini,
 * cleans the name and loads the texture. A thumbnail is cut from that texture on first request and
 * cached. Equals_Deep compares two ninjas by name and by file hashes.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class Workshop_Ninja : Workshop_Base
{
    public string ninjaName;
    public string objectType;

    public Texture2D texture;
    private Texture2D textureThumbnail = null;

    public Workshop_Ninja(string parent, string name) : base()
    {
        // The fields are set before Init because every path Init builds comes from parent and
        // name.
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
        if (!new FileInfo(Workshop.WORKSHOP_LOC + parent + "/" + name + ".ini").Exists)
        {
            Debug.Log("Missing workshop png: " + parent + "/" + name);
            throw new System.ArgumentException("Missing workshop ini: " + parent + "/" + name, "missing_ini");
        }

        string[] dataArray = File.ReadAllLines(Workshop.WORKSHOP_LOC + "/" + parent + "/" + name + ".ini");
        foreach (string iDataLine in dataArray)
        {
            // Lines without "=" give one part. Only the "Type" and "Name" cases read data[1], and
            // any '=' after the first cuts the value short.
            string[] data = iDataLine.Split(new string[] { "=" }, System.StringSplitOptions.None);
            // Unrecognised keys are ignored, and a repeated key keeps its last value.
            switch (data[0])
            {
                case "Type":
                    objectType = data[1];
                    break;
                case "Name":
                    ninjaName = data[1];

                    // The name keeps only letters, digits, space, '.' and '-', is cut to 30
                    // characters, then trimmed, so "  Red_Ninja!  " becomes "RedNinja" and the
                    // result can be shorter than 30.
                    string allowList = "abcdefghijklmnopqrstuvxywzABCDEFGHIJKLMNOPQRSTUVXYWZ 0123456789.-";
                    string ninjaNameClean = string.Empty;
                    foreach (char ch in ninjaName)
                    {
                        if (allowList.IndexOf(ch) != -1)
                        {
                            ninjaNameClean += ch;
                        }
                    }
                    ninjaName = ninjaNameClean;

                    if (ninjaName.Length > 30)
                    {
                        ninjaName = ninjaName.Substring(0, 30);
                    }
                    ninjaName = ninjaName.Trim();

                    break;
            }
        }

        texture = Workshop.LoadTexture(parent + "/" + name + ".png");
        texture.name = "Workshop_Texture_" + this.ninjaName;
    }

    public Texture2D GetTextureThumbnail()
    {
        if (textureThumbnail != null)
        {
            return textureThumbnail;
        }

        textureThumbnail = new Texture2D(128, 128, TextureFormat.RGBA32, true);
        // GetPixels counts from the bottom-left, so this copies x 0–127, y 128–255; the texture
        // must be readable and at least 128 wide and 256 tall.
        Color[] texturePixels = texture.GetPixels(0, 128, 128, 128);
        textureThumbnail.SetPixels(0, 0, 128, 128, texturePixels);
        textureThumbnail.Apply();

        return textureThumbnail;
    }

    public bool Equals_Deep(Workshop_Ninja other)
    {
        // The folders may differ: two ninjas match when their names agree and both their .ini and
        // .png files hash the same.
        return name == other.name && Workshop.GetMD5_File(Workshop.WORKSHOP_LOC + parent + "/" + name + ".ini") == Workshop.GetMD5_File(Workshop.WORKSHOP_LOC + other.parent + "/" + other.name + ".ini") && Workshop.GetMD5_File(Workshop.WORKSHOP_LOC + parent + "/" + name + ".png") == Workshop.GetMD5_File(Workshop.WORKSHOP_LOC + other.parent + "/" + other.name + ".png");
    }

    public static List<Workshop_Ninja> GetAllList()
    {
        // Returns Workshop's own list, not a copy.
        return Workshop.workshopNinjaList;
    }
}
