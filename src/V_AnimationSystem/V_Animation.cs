using System;
using System.Collections.Generic;
using System.IO;

namespace V_AnimationSystem {

    /// <summary>
    /// Loads the animations and animation types from the files under the data folders.
    /// </summary>
    public static class V_Animation {

        public static void Init() {
            UnitAnim.LoadAll();
            UnitAnimType.LoadAll();
        }

        /// <summary>
        /// The saved text of each file with this extension in the folder, in file name order. A
        /// folder that does not exist holds none.
        /// </summary>
        internal static List<string> LoadSaves(string folder, string extension) {
            List<string> saveList = new List<string>();
            if (!Directory.Exists(folder)) return saveList;
            string[] filePathArr = Directory.GetFiles(folder, "*." + extension);
            Array.Sort(filePathArr, StringComparer.Ordinal);
            foreach (string filePath in filePathArr) {
                if (SaveSystem.Load(folder, Path.GetFileName(filePath), out SaveSystem.FileData fileData)) {
                    saveList.Add(fileData.save);
                }
            }
            return saveList;
        }
    }
}
