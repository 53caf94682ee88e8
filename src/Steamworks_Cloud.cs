/*
 * Wraps Steam remote storage in static calls. Each read, write, forget and delete first checks
 * SteamManager.Initialized, and when it is false the call returns a failure value instead of
 * touching Steam. Init marks the wrapper ready and then has Options and the save handler pull
 * their cloud data, in that order. Text is stored as ASCII bytes, so Save and Load reverse each
 * other for ASCII strings.
 */
using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

public static class Steamworks_Cloud {
    public static bool isInit = false;

    public static void Init() {
        Debug.Log("Steam Cloud Init");

        isInit = true;

        Options.Cloud_Load();

        Save_Load_Handler.Cloud_Load();
    }

    private static void ForgetAll() {
        // Uses Delete rather than Forget, so each listed file goes through FileDelete; with Steam
        // not initialized the list is empty and nothing is removed.
        List<string> allFiles = GetAllCloudFiles();
        foreach (string file in allFiles) {
            Delete(file);
        }
    }

    public static List<string> GetAllCloudFiles() {
        List<string> result = new List<string>();
        // An empty result can mean either that Steam is not initialized or that no cloud files
        // exist.
        if (SteamManager.Initialized) {
            int fileCount = SteamRemoteStorage.GetFileCount();
            for (int i = 0; i < fileCount; i++) {
                int fileSize;
                string fileName = SteamRemoteStorage.GetFileNameAndSize(i, out fileSize);
                result.Add(fileName);
            }
        }
        return result;
    }

    /// <summary>
    /// Returns "-1" if not successful.
    /// </summary>
    public static string Load(string fileName) {
        if (SteamManager.Initialized) {
            int fileCount = SteamRemoteStorage.GetFileCount();

            // Files are found by walking indexes from 0 to count minus one and comparing names
            // exactly; the reported size sets the length of the buffer that FileRead fills.
            for (int i = 0; i < fileCount; i++) {
                int fileSize;
                string name = SteamRemoteStorage.GetFileNameAndSize(i, out fileSize);

                if (name == fileName) {
                    byte[] fileContent = new byte[fileSize];

                    SteamRemoteStorage.FileRead(fileName, fileContent, fileSize);

                    string s = System.Text.Encoding.ASCII.GetString(fileContent);
                    return s;
                }
            }
        }

        return "-1";
    }

    /// <summary>
    /// Returns null if not successful.
    /// </summary>
    public static byte[] Load_ByteArr(string fileName) {
        if (SteamManager.Initialized) {
            int fileCount = SteamRemoteStorage.GetFileCount();

            for (int i = 0; i < fileCount; i++) {
                int fileSize;
                string name = SteamRemoteStorage.GetFileNameAndSize(i, out fileSize);

                if (name == fileName) {
                    byte[] fileContent = new byte[fileSize];

                    SteamRemoteStorage.FileRead(fileName, fileContent, fileSize);
                    return fileContent;
                }
            }
        }
        return null;
    }

    public static bool Save_ByteArr(string fileName, byte[] bytes) {
        if (!SteamManager.Initialized) { return false; }
        
        // bytes must not be null, since its Length is read for the write; Steam's success flag is
        // returned unchanged.
        return SteamRemoteStorage.FileWrite(fileName, bytes, bytes.Length);
    }

    public static bool Save(string fileName, string what) {
        if (!SteamManager.Initialized) { return false; }

        byte[] contentToSave = System.Text.Encoding.ASCII.GetBytes(what);
        return SteamRemoteStorage.FileWrite(fileName, contentToSave, contentToSave.Length);
    }

    public static bool Forget(string fileName) {
        if (!SteamManager.Initialized) { return false; }
        return SteamRemoteStorage.FileForget(fileName);
    }

    public static bool Delete(string fileName) {
        if (!SteamManager.Initialized) { return false; }
        return SteamRemoteStorage.FileDelete(fileName);
    }
}
