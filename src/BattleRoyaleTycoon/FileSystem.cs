/*
 * Saves and loads the whole park as one .svb file in the game's save folder. SaveFile.Save_Static
 * asks each game system for its own JSON string and wraps them all in one JSON object. SaveSummary
 * is serialized again inside that object, so reading a summary takes two JSON parses. Saving also
 * records lastSaveTime and lastSaveName, sends the same bytes to the cloud save handler and raises
 * OnFileSave. Init hooks a monthly autosave, and the listing and continue methods scan the folder
 * for valid saves, newest first.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey;
using CodeMonkey.Utils;
using static SaveSystem;
using CloudSave;

namespace BattleRoyaleTycoon {
    /*
     * Store your game file on disk
     * */
    public static class FileSystem {

        /// <summary>
        /// Small snapshot of the park shown when browsing saves, so a save can be described without
        /// restoring every system.
        /// </summary>
        [Serializable]
        public struct SaveSummary {
            public int workerCount;
            public int guestCount;
            public string date;
            public string money;
            public string parkName;
                        
            /// <summary>
            /// Reads the live counters, calendar, bank and park name at call time and returns them
            /// as JSON; money is stored as the bank's formatted string, not a number.
            /// </summary>
            public static string Save_Static() {
                SaveSummary saveSummary = new SaveSummary {
                    workerCount = Worker.GetWorkerAmount(),
                    guestCount = Guest.GetGuestAmount(),
                    date = Clock.GetMonthString() + " " + Clock.GetYear(),
                    money = Bank.GetGoldAmountString(true),
                    parkName = Park.parkName,
                };
                return saveSummary.Save();
            }
            public string Save() {
                return JsonUtility.ToJson(this);
            }

            public static SaveSummary Load_Static(string saveJson) {
                return JsonUtility.FromJson<SaveSummary>(saveJson);
            }
        }

        /// <summary>
        /// Each field holds a JSON string produced by that system's own Save, so the outer JSON
        /// carries escaped JSON strings rather than nested objects.
        /// </summary>
        [System.Serializable]
        public struct SaveFile {
            public string timeTickSystem;
            public string saveSummary;
            public string globalSave;
            public string parkSave;
            public string objectiveSystem;
            public string research;
            public string bank;
            public string guestSpawner;

            /// <summary>
            /// Every listed system is serialized in this one call, so their states are captured
            /// together.
            /// </summary>
            public static string Save_Static() {
                SaveFile saveFile = new SaveFile {
                    timeTickSystem = TimeTickSystem.Save(),
                    saveSummary = SaveSummary.Save_Static(),
                    globalSave = Main.GlobalSave.Save_Static(),
                    parkSave = Park.Save(),
                    objectiveSystem = BRT_ObjectiveSystem.Save(),
                    research = Research.Save(),
                    bank = Bank.Save(),
                    guestSpawner = GuestSpawner.Save(),
                };
                return saveFile.Save();
            }
            public string Save() {
                return JsonUtility.ToJson(this);
            }

            public static SaveFile Load_Static(string saveJson) {
                return JsonUtility.FromJson<SaveFile>(saveJson);
            }
        }


        /// <summary>
        /// Set on every File_Save before writing and cleared by CleanUp; lastSaveName has no
        /// extension.
        /// </summary>
        public static string lastSaveTime;
        public static string lastSaveName;

        public static event EventHandler OnFileSave;

        /// <summary>
        /// Drops every OnFileSave subscriber and resets the last-save info, so handlers registered
        /// earlier receive no later save notifications.
        /// </summary>
        public static void CleanUp() {
            OnFileSave = null;
            lastSaveTime = string.Empty;
            lastSaveName = string.Empty;
        }

        public static void Init() {
            // On each new month, if the assistant window allows saving, an autosave runs after a
            // one second FunctionTimer delay rather than inside the month-change handler.
            Clock.OnNewMonth += (object sender, EventArgs e) => {
                if (CanSave()) {
                    FunctionTimer.Create(AutoSave, 1f);
                }
            };
        }


        /// <summary>
        /// "-1" is the sentinel GetContinueFile returns when no valid save exists.
        /// </summary>
        public static bool CanContinue() {
            return GetContinueFile() != "-1";
        }

        public static void Continue() {
            string continueFileName = GetContinueFile();
            if (continueFileName != null && continueFileName != "-1") {
                Main.LoadGame(continueFileName);
            }
        }

        /// <summary>
        /// Index 0 is the most recently written valid save because GetLoadFileList sorts newest
        /// first.
        /// </summary>
        public static string GetContinueFile() {
            List<string> fileNameList = GetLoadFileList();
            if (fileNameList.Count >= 1) {
                return fileNameList[0];
            } else {
                return "-1";
            }
        }


        /// <summary>
        /// Returns file names with extension, not full paths, which is what File_Load and
        /// Main.LoadGame take with the default folder.
        /// </summary>
        public static List<string> GetLoadFileList() {
            DirectoryInfo dirInfo = new DirectoryInfo(GameHandler.LOC_NINJATYCOON_SAVES);

            // Get all the files from the Directory
            List<FileInfo> fileInfoList = new List<FileInfo>(dirInfo.GetFiles("*.svb"));
            // Every candidate file is fully loaded here; files that fail to load or belong to
            // another file type are dropped from the list.
            fileInfoList.RemoveAll(fileInfo => !SaveSystem.Load(fileInfo.FullName, out FileData fileData) || fileData.headerData.fileType != FileData.FileType.BattleRoyaleTycoonSave);
            // Swap sort by LastWriteTime, descending: times 1, 3, 2 become 3, 1, 2 after i=0, then
            // 3, 2, 1 after i=1.
            for (int i = 0; i < fileInfoList.Count; i++) {
                for (int j = i + 1; j < fileInfoList.Count; j++) {
                    if (fileInfoList[j].LastWriteTime > fileInfoList[i].LastWriteTime) {
                        FileInfo tmp = fileInfoList[j];
                        fileInfoList[j] = fileInfoList[i];
                        fileInfoList[i] = tmp;
                    }
                }
            }
            List<string> fileNameList = new List<string>();
            foreach (FileInfo fileInfo in fileInfoList) {
                fileNameList.Add(fileInfo.Name);
            }
            return fileNameList;
        }


        /// <summary>
        /// Loads the file, parses the outer SaveFile, then parses its saveSummary string; File_Load
        /// returns null when the load fails.
        /// </summary>
        public static SaveSummary LoadSaveSummary(string fileName) {
            return SaveSummary.Load_Static(
                SaveFile.Load_Static(
                    File_Load(fileName)
                ).saveSummary
            );
        }

        /// <summary>
        /// Same double parse, for data already loaded, which avoids reading the file again.
        /// </summary>
        public static SaveSummary LoadSaveSummary(FileData fileData) {
            return SaveSummary.Load_Static(
                SaveFile.Load_Static(
                    fileData.save
                ).saveSummary
            );
        }


        public static bool CanSave() {
            return BRT_Window_Assistant.CanSave();
        }

        public static void AutoSave() {
            File_Save();
        }

        public static void File_Save() {
            // Name is "s" plus day, month, year, underscore, then hours, minutes and seconds, so
            // saves made within the same second share a name.
            string saveString = "s" + DateTime.Now.ToString("ddMMyyyy_HHmmss");
            File_Save(saveString);
        }

        public static void File_Save(string fileNameNoExtension) {
            File_Save(GameHandler.LOC_NINJATYCOON_SAVES, fileNameNoExtension);
        }

        public static void File_Save(string folderPath, string fileNameNoExtension) {
            lastSaveTime = DateTime.Now.ToString("HH:mm:ss");
            lastSaveName = fileNameNoExtension;
            // SaveSystem writes the file and hands back the written bytes, which the cloud save
            // then uploads unchanged.
            SaveSystem.Save(folderPath, fileNameNoExtension + ".svb", FileData.FileType.BattleRoyaleTycoonSave, SaveFile.Save_Static(), out byte[] bytes);
            Save_Load_Handler.Cloud_Save(fileNameNoExtension, bytes);
            Debug.Log("Saved: " + fileNameNoExtension);
            // Raised last, after the local write and the cloud call, with a null sender; listeners
            // can read lastSaveTime and lastSaveName.
            OnFileSave?.Invoke(null, EventArgs.Empty);
        }

        public static bool File_TryLoadData(string fileName, out FileData fileData) {
            return File_TryLoadData(GameHandler.LOC_NINJATYCOON_SAVES, fileName, out fileData);
        }

        public static string File_Load(string fileName) {
            return File_Load(GameHandler.LOC_NINJATYCOON_SAVES, fileName);
        }

        public static string File_Load(string folderPath, string fileName) {
            return File_LoadString(folderPath, fileName);
        }

        /// <summary>
        /// Logs the header of every successful load and returns only the save payload, or null when
        /// SaveSystem.Load fails.
        /// </summary>
        public static string File_LoadString(string folderPath, string fileName) {
            if (SaveSystem.Load(folderPath, fileName, out FileData fileData)) {
                Debug.Log(fileData.headerData.ToString());
                return fileData.save;
            } else {
                return null;
            }
        }

        /// <summary>
        /// Returns SaveSystem.Load's result directly; fileData is whatever that call set, including
        /// on failure.
        /// </summary>
        public static bool File_TryLoadData(string folderPath, string fileName, out FileData fileData) {
            if (SaveSystem.Load(folderPath, fileName, out fileData)) {
                return true;
            } else {
                return false;
            }
        }
    }
}
