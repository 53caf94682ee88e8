using System;
using UnityEngine;

namespace BattleRoyaleTycoon {
    /// <summary>
    /// Opens a saved park: the save text waits in loadSave until V_GameHandlerLogic_BattleRoyaleTycoon
    /// takes it in the new scene. A new park starts with loadSave null.
    /// </summary>
    public static class Main {

        public static string loadSave;

        public static void LoadGame(string fileName) {
            loadSave = FileSystem.File_Load(fileName);
            V_GameHandler.Load(V_GameHandler.SceneType.BattleRoyaleTycoon);
        }

        /// <summary>
        /// What the park save does not hold: where the camera looks.
        /// </summary>
        public static class GlobalSave {

            [Serializable]
            private struct SaveObject {
                public Vector3 cameraPosition;
            }

            public static string Save_Static() {
                return JsonUtility.ToJson(new SaveObject {
                    cameraPosition = V_ObjectLogic_Camera_ManualMovement.GetInstance().GetCameraFollowPosition(),
                });
            }

            public static void Load_Static(string saveJson) {
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                V_ObjectLogic_Camera_ManualMovement.SetCameraFollowPosition(saveObject.cameraPosition);
            }
        }
    }
}
