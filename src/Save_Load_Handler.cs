/*
 * Manages save files in a Saves folder beside the game data. It lists, counts and dates local
 * saves, finds the newest one to continue from, and writes cloud-downloaded bytes to disk under a
 * name that does not clash. It also converts save text to and from a compressed Base64 form. Most
 * listing methods merge files ending in .svg and .svb into one list and order it by last write
 * time, and several of them create the folder themselves, so they work before Init runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Save_Load_Handler {
    private const int CLOUD_SAVE_FILE_LIMIT = 8;
    /// <summary>
    /// The trailing slash lets callers build paths by plain concatenation, as SAVE_LOC + name +
    /// ".svb" does below.
    /// </summary>
    public static string SAVE_LOC = Application.dataPath + "/Saves/";

    public static string lastSaveTime = string.Empty;
    public static string lastSaveName = string.Empty;

	public static void Init() {
        if (!Directory.Exists(SAVE_LOC)) {
            Directory.CreateDirectory(SAVE_LOC);
        }
	}
	
    /// <summary>
    /// Counts only .svb files; .svg files are left out of this number.
    /// </summary>
    public static int GetLoadFileCount() {
        if (!Directory.Exists(SAVE_LOC)) {
            Directory.CreateDirectory(SAVE_LOC);
        }

        DirectoryInfo dirInfo = new DirectoryInfo(SAVE_LOC);
        return dirInfo.GetFiles("*.svb").Length;
    }

    public static string[] GetLoadFileList() {
        if (!Directory.Exists(SAVE_LOC)) {
            Directory.CreateDirectory(SAVE_LOC);
        }

        DirectoryInfo dirInfo = new DirectoryInfo(SAVE_LOC);
        List<FileInfo> f = new List<FileInfo>(dirInfo.GetFiles("*.svg"));
        f.AddRange(new List<FileInfo>(dirInfo.GetFiles("*.svb")));

        // Sort by most recent. Bubble sort chosen for no specific reason.
        for(int i = 0; i < f.Count; i++) {
            for(int j = i + 1; j < f.Count; j++) {
                if (f[j].LastWriteTime > f[i].LastWriteTime) {
                    FileInfo temp = f[j];
                    f[j] = f[i];
                    f[i] = temp;
                }
            }
        }

        // Names include the extension but not the folder, so a caller must prefix SAVE_LOC to open
        // one.
        string[] names = new string[f.Count];
        for (int i = 0; i < f.Count; i++) {
            names[i] = f[i].Name;
        }

        return names;
    }

    /// <summary>
    /// Returns the save name and last save time as a single string.
    /// </summary>
    public static string GetLastSaveNameDate() {
        if (!Directory.Exists(SAVE_LOC)) {
            Directory.CreateDirectory(SAVE_LOC);
        }

        DirectoryInfo dirInfo = new DirectoryInfo(SAVE_LOC);
        List<FileInfo> f = new List<FileInfo>(dirInfo.GetFiles("*.svg"));
        f.AddRange(new List<FileInfo>(dirInfo.GetFiles("*.svb")));

        if (f.Count == 0) {
            return "No Save";
        }

        // Sort by most recent. Bubble sort chosen for no specific reason.
        for (int i = 0; i < f.Count; i++) {
            for (int j = i + 1; j < f.Count; j++) {
                if (f[j].LastWriteTime > f[i].LastWriteTime) {
                    FileInfo temp = f[j];
                    f[j] = f[i];
                    f[i] = temp;
                }
            }
        }

        // Yields the newest file's name, a dash, then its write time as day-month-two-digit-year
        // and 24-hour clock time.
        return f[0].Name + " - " + f[0].LastWriteTime.ToString("dd-MM-yy HH:mm:ss");
    }
    
    /// <summary>
    /// Good proxy for if the game has started.
    /// </summary>
    public static bool CanContinue() {
        // The folder must already exist here, because DirectoryInfo.GetFiles throws
        // DirectoryNotFoundException when it does not.
        DirectoryInfo dirInfo = new DirectoryInfo(SAVE_LOC);
        List<FileInfo> f = new List<FileInfo>(dirInfo.GetFiles("*.svg"));
        f.AddRange(new List<FileInfo>(dirInfo.GetFiles("*.svb")));
        return f.Count > 0;
    }

    public static void Continue() {
    }
    
    /// <summary>
    /// Returns "-1" if no continue file found.
    /// </summary>
    public static string GetContinueFile() {
        FileInfo latestFile = null;

        DirectoryInfo dirInfo = new DirectoryInfo(SAVE_LOC);
        List<FileInfo> f = new List<FileInfo>(dirInfo.GetFiles("*.svg"));
        f.AddRange(new List<FileInfo>(dirInfo.GetFiles("*.svb")));

        if (f.Count == 0) {
            return "-1";
        }

        latestFile = f[0];
        // A strict greater-than keeps the first of equally new files, and .svg entries come before
        // .svb ones, so a tie goes to the .svg file.
        foreach (FileInfo file in f) {
            if (file.LastWriteTime > latestFile.LastWriteTime) {
                latestFile = file;
            }
        }

        if (latestFile != null) {
            return latestFile.Name;
        }

        return "-1";
    }

    public static string GetContinueVersion() {
        return string.Empty;
    }

    /// <summary>
    /// Check if fileName exists.
    /// </summary>
    private static bool FileNameExists(string fileName) {
        DirectoryInfo dirInfo = new DirectoryInfo(SAVE_LOC);
        FileInfo[] files = dirInfo.GetFiles("*.svb");

        // Callers pass a bare name; the match is exact and case-sensitive, against .svb files
        // only.
        fileName += ".svb";

        for (int i = 0; i < files.Length; i++) {
            if (files[i].Name == fileName) {
                return true;
            }
        }
        return false;
    }
    
    #region cloud

    public static void Cloud_Save(string fileName, byte[] saveBytes) {
    }
    
    public static void Cloud_Load() {
    }
	
    /// <summary>
    /// Saves steam cloud file that is not currently present on this computer, locally.
    /// Duplicates names are avoided by adding a '_' before the number.
    /// Returns false when file is already present locally.
    /// </summary>
    private static bool Cloud_SaveLocal(string saveName, byte[] saveBytes) {
        // A byte-for-byte comparison decides whether the cloud copy is already stored, and a
        // length mismatch settles it without scanning.
        if (FileNameExists(saveName)) {
            byte[] currentFile = File.ReadAllBytes(SAVE_LOC + saveName + ".svb");

            bool equal = true;
            if (currentFile.Length != saveBytes.Length) {
                equal = false;
            } else {
                for (int i = 0; i < currentFile.Length; i++) {
                    if (currentFile[i] != saveBytes[i]) {
                        equal = false;
                        break;
                    }
                }
            }

            if (equal) {
                Debug.Log("Cloud file already present locally. (" + saveName + ")");
                return false;
            }
        }

        // When the name is taken by different content, suffixes are tried from 2 upward: if "slot"
        // and "slot_2" exist, the file becomes "slot_3".
        string copyName = saveName;
        int fileNum = 2;
        while (FileNameExists(saveName)) {
            saveName = copyName + "_" + fileNum;
            fileNum++;
        }

        Debug.Log("Saving cloud file locally... (" + saveName + ")");
        string filePath = SAVE_LOC + saveName + ".svb";
        File.WriteAllBytes(filePath, saveBytes);
        return true;
    }
    #endregion
    
    /// <summary>
    /// Send string to LZF compression.
    /// </summary>
    public static string GetCompressedString(string save) {
        // Text becomes ASCII bytes, goes through CLZF2.Compress, and is Base64-encoded so it can
        // be kept as plain text; only ASCII characters survive the round trip.
        return Convert.ToBase64String(CLZF2.Compress(System.Text.Encoding.ASCII.GetBytes(save)));
    }
    
    /// <summary>
    /// Extracts string from LZF string.
    /// </summary>
    public static string GetUnCompressedString(string save) {
        // Invalid Base64 input makes Convert.FromBase64String throw FormatException.
        return System.Text.Encoding.ASCII.GetString(CLZF2.Decompress(Convert.FromBase64String(save)));
    }
}
