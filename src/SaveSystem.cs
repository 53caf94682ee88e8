using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Writes and reads save files. A file is a header (a mark, GameHandler.versionByte, the file
/// type and the date), the content, and a SHA-256 hash of all that; Load refuses a file whose mark
/// or hash does not match, or that comes from a newer version.
/// </summary>
public static class SaveSystem {

    private const string FILE_MARK = "HKSAVE";

    public class FileData {
        public enum FileType {
            UnitInfo,
            AnimationType,
            NinjaTycoonSave,
            GameState_Stats,
            BattleRoyaleTycoonSave,
            Animation,
        }

        public HeaderData headerData;
        public string save;
    }

    public class HeaderData {
        public byte versionByte;
        public FileData.FileType fileType;
        public string date;

        public override string ToString() {
            return "Version: " + GameHandler.GetVersionFromByte(versionByte) + "; Type: " + fileType + "; Date: " + date;
        }
    }

    public static void Save(string folderPath, string fileName, FileData.FileType fileType, string content) {
        Save(folderPath, fileName, fileType, content, out byte[] bytes);
    }

    public static void Save(string folderPath, string fileName, FileData.FileType fileType, string content, out byte[] bytes) {
        Directory.CreateDirectory(folderPath);
        Save(Path.Combine(folderPath, fileName), fileType, content, out bytes);
    }

    /// <summary>
    /// bytes receives exactly what was written to the file.
    /// </summary>
    public static void Save(string filePath, FileData.FileType fileType, string content, out byte[] bytes) {
        using (MemoryStream stream = new MemoryStream()) {
            using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8, true)) {
                writer.Write(FILE_MARK);
                writer.Write(GameHandler.versionByte);
                writer.Write((byte)fileType);
                writer.Write(DateTime.Now.ToString("dd-MM-yy HH:mm:ss"));
                writer.Write(content);
            }
            byte[] data = stream.ToArray();
            bytes = data.Concat(SHA256.HashData(data)).ToArray();
        }
        File.WriteAllBytes(filePath, bytes);
    }

    public static bool Load(string folderPath, string fileName, out FileData fileData) {
        return Load(Path.Combine(folderPath, fileName), out fileData);
    }

    /// <summary>
    /// False when the file is missing, damaged, foreign or from a newer version.
    /// </summary>
    public static bool Load(string filePath, out FileData fileData) {
        fileData = null;
        if (!File.Exists(filePath)) return false;
        byte[] bytes = File.ReadAllBytes(filePath);
        int hashLength = SHA256.HashSizeInBytes;
        if (bytes.Length <= hashLength) return false;
        byte[] data = bytes.Take(bytes.Length - hashLength).ToArray();
        if (!SHA256.HashData(data).SequenceEqual(bytes.Skip(data.Length))) {
            Debug.LogWarning("Save file damaged: " + filePath);
            return false;
        }
        using (BinaryReader reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8)) {
            if (reader.ReadString() != FILE_MARK) return false;
            HeaderData headerData = new HeaderData {
                versionByte = reader.ReadByte(),
                fileType = (FileData.FileType)reader.ReadByte(),
                date = reader.ReadString(),
            };
            if (headerData.versionByte > GameHandler.versionByte) return false;
            fileData = new FileData { headerData = headerData, save = reader.ReadString() };
            return true;
        }
    }
}
