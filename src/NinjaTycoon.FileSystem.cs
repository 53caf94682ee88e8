/*
 * Creates and reads save games. Save asks each game subsystem for its own serialized string, and
 * SaveFile joins those strings in a fixed slot order under a "NINJATYCOON" wrapper. File_Save
 * writes the result through SaveSystem as a .svb file in the save folder, passes the written bytes
 * to the cloud handler, records the name and time of the save, and raises OnFileSave. The load
 * path runs the other way: GetLoadFileList keeps only files whose header marks them as NinjaTycoon
 * saves and sorts them newest first, and Continue loads the first one. Init hooks an autosave to
 * each new month, gated by CanSave. SaveSummary is a small digest stored inside every save, so the
 * file list can show counts without restoring the whole game.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class NinjaTycoon {
    public static class FileSystem {
        /// <summary>
        /// Set by each File_Save and reset to empty by CleanUp; lastSaveTime holds only the local
        /// clock time as HH:mm:ss, not the date.
        /// </summary>
        public static string lastSaveTime;
        public static string lastSaveName;

        public static event EventHandler OnFileSave;

        /// <summary>
        /// Dropping every OnFileSave subscriber keeps handlers from an earlier session from running
        /// on the next save.
        /// </summary>
        public static void CleanUp() {
            OnFileSave = null;
            lastSaveTime = string.Empty;
            lastSaveName = string.Empty;
        }

        /// <summary>
        /// The month handler checks CanSave each time it runs, so a month that ends while saving is
        /// blocked is skipped rather than saved later.
        /// </summary>
        public static void Init() {
            OnNewMonth += (object sender, EventArgs e) => {
                if (CanSave()) {
                    AutoSave();
                }
            };

        }

        /// <summary>
        /// "-1" is the sentinel that GetContinueFile returns when no readable NinjaTycoon save
        /// exists.
        /// </summary>
        public static bool CanContinue() {
            return GetContinueFile() != "-1";
        }

        public static void Continue() {
            string file = GetContinueFile();
            if (file != null && file != "-1") {
                LoadGame(file);
            }
        }

        /// <summary>
        /// The result is a bare file name taken from the newest-first list, so index 0 is the most
        /// recently written valid save.
        /// </summary>
        public static string GetContinueFile() {
            List<string> fileList = GetLoadFileList();
            if (fileList.Count >= 1) {
                return fileList[0];
            } else {
                return "-1";
            }
        }

        public static List<string> GetLoadFileList() {
            System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(GameHandler.LOC_NINJATYCOON_SAVES);
            // Only *.svb files directly in the save folder are considered.
            List<System.IO.FileInfo> info = new List<System.IO.FileInfo>(dir.GetFiles("*.svb"));
            // Each file is fully loaded just to check its header; files that fail to load or have
            // another file type are dropped, so the list can be shorter than the number of .svb
            // files.
            info.RemoveAll(file => !SaveSystem.Load(file.FullName, out SaveSystem.FileData fileData) || fileData.headerData.fileType != SaveSystem.FileData.FileType.NinjaTycoonSave);

            // This exchange sort orders the list newest first by LastWriteTime. For example, times
            // 10:00, 12:00, 11:00 become 12:00, 10:00, 11:00 after the first pass and 12:00,
            // 11:00, 10:00 after the second.
            for (int i = 0; i < info.Count; i++) {
                for (int j = i + 1; j < info.Count; j++) {
                    if (info[j].LastWriteTime > info[i].LastWriteTime) {
                        // Swap for ordering
                        var tempFile = info[j];
                        info[j] = info[i];
                        info[i] = tempFile;
                    }
                }
            }

            List<string> fileList = new List<string>();
            foreach (System.IO.FileInfo file in info) {
                // Only the name is kept, without the folder, because the load methods combine it
                // with the save folder again.
                fileList.Add(file.Name);
            }
            return fileList;
        }

        /// <summary>
        /// Reads the whole save file and splits it into its top-level slots, but parses only the
        /// summary slot.
        /// </summary>
        public static SaveSummary LoadSaveSummary(string fileName) {
            string save = File_Load(fileName);
            return SaveSummary.Load(SaveFile.Load(save).saveSummary);
        }

        public static SaveSummary LoadSaveSummary(SaveSystem.FileData fileData) {
            return SaveSummary.Load(SaveFile.Load(fileData.save).saveSummary);
        }

        /// <summary>
        /// A snapshot of headline numbers written into every save, so a load menu can read them
        /// without rebuilding the game state.
        /// </summary>
        public struct SaveSummary {
            public int ninjaCount;
            public int workerCount;
            public int day;
            public int month;
            public int year;
            public int goldAmount;
            public int woodAmount;
            public int stoneAmount;
            public int ironAmount;
            public int diamondAmount;
            public MapLevel.Type mapLevel;

            /// <summary>
            /// The order of this array defines the indices that Load reads, so the two must change
            /// together.
            /// </summary>
            public static string Save() {
                string[] arr = new string[] {
                ""+ GetAmountNinja(),
                ""+ GetAmountWorker(),
                ""+ NinjaTycoon.day,
                ""+ NinjaTycoon.month,
                ""+ NinjaTycoon.year,
                ""+ GetResource_Gold(),
                ""+ GetResource_Wood(),
                ""+ GetResource_Stone(),
                ""+ GetResource_Iron(),
                ""+ GetResource_Diamond(),
                ""+ MyUtils.SaveEnumAsStringInt(MapLevel.mapLevel),
                };
                return MyUtils.SaveStringWithEndpoints(arr, "SAVESUMMARY");
            }

            public static SaveSummary Load(string save) {
                // An empty slot yields a default summary: all counts are zero and mapLevel is the
                // enum's zero value.
                if (save == string.Empty) {
                    return new SaveSummary();
                }
                string[] values = MyUtils.LoadStringWithEndpoints(save, "SAVESUMMARY");
                return new SaveSummary {
                    ninjaCount = int.Parse(values[0]),
                    workerCount = int.Parse(values[1]),
                    day = int.Parse(values[2]),
                    month = int.Parse(values[3]),
                    year = int.Parse(values[4]),
                    goldAmount = int.Parse(values[5]),
                    woodAmount = int.Parse(values[6]),
                    stoneAmount = int.Parse(values[7]),
                    ironAmount = int.Parse(values[8]),
                    diamondAmount = int.Parse(values[9]),
                    mapLevel = MyUtils.GetEnumFromStringInt<MapLevel.Type>(values[10]),
                };
            }
        }

        /// <summary>
        /// Saving is allowed only when the map level, the assistant window and the raid system all
        /// permit it.
        /// </summary>
        public static bool CanSave() {
            return MapLevel.CanSave() && V_Window_NinjaTycoon_Assistant.CanSave() && Raid.CanSave();
        }

        public static void AutoSave() {
            File_Save();
        }

        public struct SaveFile {
            public string globalSave;
            public string timeTickSystem;
            public string mapLevel;
            public string sideMessages;
            public string research;
            public string raid;
            public string regions;
            public string goalSystem;
            public string equip;
            public string buildings;
            public string missionInfo;
            public string worker;
            public string ninja;
            public string mission;
            public string assistant;
            public string reinforcements;
            public string saveSummary;
            public string gameStats;

            public string Save() {
                // The position of each field in this array is the index that Load reads it from;
                // saveSummary and gameStats are the last two, at 16 and 17.
                string[] arr = new string[] { globalSave, timeTickSystem, mapLevel, sideMessages, research, raid, regions, goalSystem, equip, buildings, missionInfo,
                worker, ninja, mission, assistant, reinforcements, saveSummary, gameStats,};

                return MyUtils.SaveStringWithEndpoints(arr, "NINJATYCOON");
            }

            public static SaveFile Load(string save) {
                string[] values = MyUtils.LoadStringWithEndpoints(save, "NINJATYCOON");
                // Slots 16 and 17 are passed to StringArrPushIfIndex with string.Empty before they
                // are read by index. SaveSummary.Load turns an empty string into a zero summary.
                MyUtils.StringArrPushIfIndex(16, ref values, string.Empty);
                MyUtils.StringArrPushIfIndex(17, ref values, string.Empty);

                return new SaveFile {
                    globalSave = values[0],
                    timeTickSystem = values[1],
                    mapLevel = values[2],
                    sideMessages = values[3],
                    research = values[4],
                    raid = values[5],
                    regions = values[6],
                    goalSystem = values[7],
                    equip = values[8],
                    buildings = values[9],
                    missionInfo = values[10],
                    worker = values[11],
                    ninja = values[12],
                    mission = values[13],
                    assistant = values[14],
                    reinforcements = values[15],
                    saveSummary = values[16],
                    gameStats = values[17],
                };
            }
        }

        // Save to *.svb File, create file if not exists
        public static void File_Save() {
            // The name is "s" followed by day, month and year, an underscore, then hours, minutes
            // and seconds. Two saves within the same second produce the same name.
            string fileNameNoExtension = "s" + System.DateTime.Now.ToString("ddMMyyyy_HHmmss");
            File_Save(fileNameNoExtension);
        }

        // Override file name
        public static void File_Save(string fileNameNoExtension) {
            File_Save(GameHandler.LOC_NINJATYCOON_SAVES, fileNameNoExtension);
        }

        // Override file name and path
        public static void File_Save(string folderPath, string fileNameNoExtension) {
            lastSaveTime = System.DateTime.Now.ToString("HH:mm:ss");
            lastSaveName = fileNameNoExtension;
            byte[] fileInfo;
            // Save() serializes the live game state at this moment; SaveSystem hands back the
            // written bytes in fileInfo for the cloud copy.
            SaveSystem.Save(folderPath, fileNameNoExtension + ".svb", SaveSystem.FileData.FileType.NinjaTycoonSave, Save(), out fileInfo);

            // Save to Cloud
            Save_Load_Handler.Cloud_Save(fileNameNoExtension, fileInfo);

            Debug.Log("Saved: " + fileNameNoExtension);

            // Raised after both the disk write and the cloud call, with a null sender.
            OnFileSave?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Unlike File_Load, this returns the whole FileData, header included, together with a
        /// success flag.
        /// </summary>
        public static bool File_TryLoadData(string fileName, out SaveSystem.FileData fileData) {
            return File_TryLoadData(GameHandler.LOC_NINJATYCOON_SAVES, fileName, out fileData);
        }

        // Load from save File, return null if no save file exists
        public static string File_Load(string fileName) {
            return File_Load(GameHandler.LOC_NINJATYCOON_SAVES, fileName);
        }

        // Override folder path and file name
        public static string File_Load(string folderPath, string fileName) {
            return File_LoadString(folderPath, fileName);
        }

        // Load from save File, return null if no save file exists
        public static string File_LoadString(string folderPath, string fileName) {
            // Every successful load logs the file header before the save string is returned.
            if (SaveSystem.Load(folderPath, fileName, out SaveSystem.FileData fileData)) {
                // Load
                Debug.Log(fileData.headerData.ToString());
                return fileData.save;
            } else {
                // No save file
                return null;
            }
        }

        public static bool File_TryLoadData(string folderPath, string fileName, out SaveSystem.FileData fileData) {
            if (SaveSystem.Load(folderPath, fileName, out fileData)) {
                // Load
                return true;
            } else {
                // No save file
                return false;
            }
        }

        /// <summary>
        /// Each subsystem serializes itself into its own slot. SaveSummary.Save reads counts live,
        /// so the summary matches the same moment as the rest of the save.
        /// </summary>
        public static string Save() {
            SaveFile saveFile = new SaveFile {
                globalSave = GlobalSave.Save(),
                timeTickSystem = TimeTickSystem.Save(),
                mapLevel = MapLevel.Save(),
                sideMessages = SideMessages.Save(),
                research = Research.Save(),
                raid = Raid.Save(),
                regions = Regions.Save(),
                goalSystem = GoalSystem.Save(),
                equip = Equip.Save(),
                buildings = V_ObjectInfo_NinjaTycoon_Building.Save(),
                missionInfo = MissionInfo.Save(),
                worker = Worker.Save(),
                ninja = Ninja.Save(),
                mission = Mission.Save_Static(),
                assistant = V_Window_NinjaTycoon_Assistant.Save(),
                reinforcements = Reinforcements.Save(),
                saveSummary = SaveSummary.Save(),
                gameStats = GameStats.Save(),
            };

            // The SaveFile wrapper fixes the slot order that SaveFile.Load depends on.
            return saveFile.Save();
        }


    }
}
