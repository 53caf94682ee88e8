/*
 * Keeps a static list of all hired workers, charges their wages from the Bank on every
 * Clock.OnNewMonth, and saves or loads them as JSON. Each worker wraps a V_Object unit that uses
 * its own randomly generated sprite-sheet texture. A worker runs either its park roaming AI or a
 * single assigned AI logic, and switches back to roaming when that logic is removed. Init must run
 * before any worker is created, because the constructor adds to workerList. Save ids are indexes
 * into workerList, so LoadId resolves them only after the workers have been loaded back in the
 * same order.
 */
using CodeMonkey.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BattleRoyaleTycoon
{
    public class Worker
    {

        /// <summary>
        /// Wraps adding and removing handlers for OnHiredWorker, so callers can subscribe through a
        /// handler object instead of the event itself.
        /// </summary>
        public static MyUtils.EventHandlerClass.SubUnsubHandler OnHiredWorker_SubUnsub;
        public static event EventHandler OnHiredWorker;
        private const float WORKER_SPEED = 40f;
        private static List<Worker> workerList;

        private static void InitSubUnsub_Static()
        {
            OnHiredWorker_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(h => OnHiredWorker += h, h => OnHiredWorker -= h);
        }

        /// <summary>
        /// Drops every static reference, including all OnHiredWorker subscribers and the worker
        /// list.
        /// </summary>
        public static void CleanUp()
        {
            OnHiredWorker_SubUnsub = null;
            OnHiredWorker = null;
            workerList = null;
        }

        public static void Init()
        {
            // CleanUp runs first, so calling Init again starts from an empty list with no old
            // subscribers.
            CleanUp();
            InitSubUnsub_Static();
            workerList = new List<Worker>();
            Clock.OnNewMonth += Clock_OnNewMonth;
        }

        private static void Clock_OnNewMonth(object sender, EventArgs e)
        {
            // The total wage is worked out when the month changes, so it counts the workers hired
            // at that moment.
            Bank.RemoveGoldAmount(GetWorkerTotalWages());
        }

        public static GoldCost GetWorkerCost()
        {
            // Price grows by 10 per hired worker before being scaled by 100: with 0 workers it is
            // 20000, and with 3 workers it is (200 + 30) * 100 = 23000.
            return new GoldCost((200 + 10 * GetWorkerAmount()) * 100);
        }

        public static GoldCost GetWorkerTotalWages()
        {
            // 100 per worker, so 5 workers cost 500 a month. Unlike GetWorkerAmount, this reads
            // workerList directly, so Init must have run first.
            return new GoldCost(workerList.Count * 100);
        }

        public static int GetWorkerAmount()
        {
            // Before Init the list is null, and this returns 0 so that GetWorkerCost still gives
            // the base price.
            if (workerList == null)
            {
                return 0;
            }
            else
            {
                return workerList.Count;
            }
        }

        /// <summary>
        /// JsonUtility writes the public fields of this serializable struct; the whole worker list
        /// is packed into one string.
        /// </summary>
        [Serializable]
        private struct MainSaveObject
        {
            public string workerListSave;
        }

        private static MainSaveObject GetMainSaveObject()
        {
            MainSaveObject mainSaveObject = new MainSaveObject
            {
                workerListSave = MyUtils.Save_List_Json(workerList, Save_Single_Static)
            };

            return mainSaveObject;
        }

        public static string Save_Static()
        {
            MainSaveObject mainSaveObject = GetMainSaveObject();
            string json = JsonUtility.ToJson(mainSaveObject);
            return json;
        }

        public static void Load_Static(string saveJson, V_IPathfinding pathfinding)
        {
            MainSaveObject mainSaveObject = JsonUtility.FromJson<MainSaveObject>(saveJson);
            // Each saved entry rebuilds a worker through Load and the private constructor. That
            // adds the worker to workerList and raises OnHiredWorker, and every loaded worker
            // roams with the given pathfinding.
            MyUtils.Load_List_Json(mainSaveObject.workerListSave, (save) => Load(save, pathfinding));
        }



        public static Worker Create(Vector3 spawnPosition, V_IPathfinding roamPathfinding)
        {
            return new Worker(spawnPosition, roamPathfinding);
        }


        private V_Object vObject;
        private V_IObjectActiveLogic activeAILogic;
        private V_IPathfinding roamPathfinding;
        private V_ObjectLogic_PathfindingHandler pathfindingHandler;
        private WorkerSprite workerSprite;
        private IWorkerHolder workerHolder;


        /// <summary>
        /// Private, so workers are made only through Create or Load; both register the worker in
        /// the static list.
        /// </summary>
        private Worker(Vector3 spawnPosition, V_IPathfinding roamPathfinding)
        {
            this.roamPathfinding = roamPathfinding;

            // The worker is registered before its unit exists, so SaveId already returns its index
            // during the rest of setup.
            workerList.Add(this);

            // new Material copies the shared asset material, so assigning this worker's generated
            // texture leaves other workers' looks untouched.
            Material unitCopyMaterial = new Material(Assets.i.m_WorkerSpriteSheet);
            unitCopyMaterial.mainTexture = GetWorkerSpriteTexture();

            vObject = V_GameHandlerLogic_BattleRoyaleTycoon.CreateBasicUnit(spawnPosition, WORKER_SPEED, unitCopyMaterial, UnitAnimTypeEnum.dBareHands_Walk, UnitAnimTypeEnum.dBareHands_Idle);
            pathfindingHandler = vObject.GetLogic<V_ObjectLogic_PathfindingHandler>();

            // The field is cleared before roaming starts because roaming AI is not stored in
            // activeAILogic; that field only tracks logic assigned through AddAILogic.
            activeAILogic = null;
            AddWorkerParkRoamingAI();

            // Raised last, after the unit, pathfinding handler and roaming AI are in place, so
            // subscribers see a fully set-up worker.
            OnHiredWorker?.Invoke(this, EventArgs.Empty);
        }

        public V_Object GetVObject()
        {
            return vObject;
        }

        public Vector3 GetPosition()
        {
            return vObject.GetPosition();
        }

        public void SetActivePathfinding(V_IPathfinding pathfinding)
        {
            pathfindingHandler.SetActivePathfinding(pathfinding);
        }

        public void SetWorkerHolder(IWorkerHolder workerHolder)
        {
            this.workerHolder = workerHolder;
        }

        public void RemoveFromWorkerHolder()
        {
            // Does nothing when no holder has been set.
            if (workerHolder != null)
            {
                workerHolder.RemoveWorker(this);
            }
        }

        public bool IsAvailable()
        {
            // A worker with no holder counts as available; otherwise the holder decides.
            return workerHolder == null || workerHolder.IsWorkerAvailable(this);
        }

        public void AddAILogic(V_IObjectActiveLogic activeAILogic, V_IPathfinding pathfinding)
        {
            AddAILogic(activeAILogic);
            // Removing the roaming AI does not change pathfinding, so without this call the
            // roaming pathfinding would stay active for the new logic.
            SetActivePathfinding(pathfinding);
        }

        public void AddAILogic(V_IObjectActiveLogic activeAILogic)
        {
            // A second assignment is only logged: the code goes on and the field is overwritten.
            if (this.activeAILogic != null)
            {
                Debug.LogError("Worker already has AI Logic! " + this.activeAILogic);
            }

            // The roaming AI is found by type on the vObject and taken off before the assigned
            // logic is added.
            DestroyWorkerParkRoamingAI();

            this.activeAILogic = activeAILogic;
            AddActiveLogic(activeAILogic);
        }

        public void RemoveAILogic(V_IObjectActiveLogic activeAILogic)
        {
            // A mismatch is only logged; the passed logic is still removed and the field cleared.
            if (this.activeAILogic != activeAILogic)
            {
                Debug.LogError("Removing AI Logic don't match! " + this.activeAILogic + " " + activeAILogic);
            }
            this.activeAILogic = null;
            RemoveActiveLogic(activeAILogic);
            // Returning to roaming also switches the active pathfinding back to roamPathfinding.
            AddWorkerParkRoamingAI();
        }

        private void AddActiveLogic(V_IObjectActiveLogic activeLogic)
        {
            vObject.AddActiveLogic(activeLogic);
        }

        private void RemoveActiveLogic(V_IObjectActiveLogic activeLogic)
        {
            vObject.RemoveActiveLogic(activeLogic);
        }

        public V_ObjectLogic_WorkerParkRoamingAI AddWorkerParkRoamingAI()
        {
            // Each call builds a new roaming AI from the unit's walker and animation logic and a
            // reference to this worker.
            V_ObjectLogic_WorkerParkRoamingAI activeLogic = new V_ObjectLogic_WorkerParkRoamingAI(vObject, vObject.GetLogic<V_ObjectWalkerAnimated>(), vObject.GetLogic<V_AnimationSystem.V_UnitAnimation>(), this);
            vObject.AddActiveLogic(activeLogic);
            SetActivePathfinding(roamPathfinding);

            return activeLogic;
        }

        public void DestroyWorkerParkRoamingAI()
        {
            V_ObjectLogic_WorkerParkRoamingAI workerParkRoamingAI = vObject.GetLogic<V_ObjectLogic_WorkerParkRoamingAI>();
            vObject.RemoveActiveLogic(workerParkRoamingAI);
        }

        public int SaveId()
        {
            // The id is the worker's position in workerList, or -1 if it is not in the list.
            return workerList.IndexOf(this);
        }

        public static Worker LoadId(int id)
        {
            // An id outside the list's range throws ArgumentOutOfRangeException.
            return workerList[id];
        }

        public static List<Worker> LoadIdList(string workersIdSave, Action<Worker> perWorkerAction)
        {
            // The local list shadows the static workerList. Each entry is parsed with int.Parse,
            // which throws on text that is not a number, and is then looked up by index.
            List<Worker> workerList = MyUtils.Load_List_Json(workersIdSave, (save) => LoadId(int.Parse(save)));
            foreach (Worker worker in workerList)
            {
                perWorkerAction(worker);
            }

            return workerList;
        }

        /// <summary>
        /// Only the position is saved. The sprite look is not saved, so a loaded worker gets a new
        /// random texture.
        /// </summary>
        [Serializable]
        private struct SaveObject
        {
            public Vector3 position;
        }

        private SaveObject GetSaveObject()
        {
            SaveObject saveObject = new SaveObject
            {
                position = GetPosition()
            };

            return saveObject;
        }

        public string Save()
        {
            SaveObject saveObject = GetSaveObject();
            string json = JsonUtility.ToJson(saveObject);
            return json;
        }

        public static string Save_Single_Static(Worker worker)
        {
            return worker.Save();
        }

        public static Worker Load(string saveJson, V_IPathfinding pathfinding)
        {
            SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
            // The given pathfinding becomes the loaded worker's roaming pathfinding.
            return new Worker(saveObject.position, pathfinding);
        }

        public Texture2D GetWorkerSpriteTexture()
        {
            // The WorkerSprite is made on first use; it caches its own texture, so later calls
            // return the same look.
            if (workerSprite == null)
            {
                workerSprite = new WorkerSprite();
            }
            return workerSprite.GetTexture();
        }

        /// <summary>
        /// Builds one 512x512 sprite sheet per worker from head, hair, beard, body, hand and foot
        /// tiles, with random hair and beard rows and random skin and hair colours.
        /// </summary>
        public class WorkerSprite
        {
            public string head;
            public string body;
            public string katana;

            public Texture2D texture;

            public WorkerSprite()
            {
            }

            private enum BodyPart
            {
                Head_Down = 0,
                Head_Right = 1,
                Head_Up = 2,
                Body_Down = 3,
                Body_Right = 4,
                Body_Up = 5,
            }

            private enum TextureType
            {
                Normal,
                SkinMask,
                HairMask,
            }

            private Texture2D GetTexture(TextureType textureType, BodyPart bodyPart)
            {
                // Head parts choose a sheet by texture type, with Normal as the default. Body
                // parts return the peasant body sheet whatever type is asked for.
                switch (bodyPart)
                {
                    default:
                    case BodyPart.Head_Down:
                    case BodyPart.Head_Right:
                    case BodyPart.Head_Up:
                        switch (textureType)
                        {
                            default:
                            case TextureType.Normal:
                                return Assets.i.t_spritesheetHead;
                            case TextureType.SkinMask:
                                return NinjaTycoonInspectorContainer.i.spritesheetPeasantHead_SkinMask;
                            case TextureType.HairMask:
                                return NinjaTycoonInspectorContainer.i.spritesheetPeasantHead_HairMask;
                        }
                    case BodyPart.Body_Down:
                    case BodyPart.Body_Right:
                    case BodyPart.Body_Up:
                        return NinjaTycoonInspectorContainer.i.spritesheetPeasantBody;
                }
            }

            private Color[] GetDefaultColorArr(TextureType textureType, BodyPart bodyPart, int index)
            {
                Texture2D tex = GetTexture(textureType, bodyPart);
                switch (bodyPart)
                {
                    default:
                    case BodyPart.Head_Down:
                        // Each variant takes three 128px columns (down, right, up) with 8 variants
                        // per column group. Index 10 gives column floor(10/8) * 3 = 3 and row 10 %
                        // 8 = 2, so Head_Down reads pixels from x 384, y 256.
                        return GetColorArr(tex, Mathf.FloorToInt(index / 8f) * 3, index % 8, 128);

                    case BodyPart.Head_Right:
                        return GetColorArr(tex, 1 + Mathf.FloorToInt(index / 8f) * 3, index % 8, 128);

                    case BodyPart.Head_Up:
                        return GetColorArr(tex, 2 + Mathf.FloorToInt(index / 8f) * 3, index % 8, 128);

                    case BodyPart.Body_Down:
                        return GetColorArr(tex, Mathf.FloorToInt(index / 8f) * 3, index % 8, 128);

                    case BodyPart.Body_Right:
                        return GetColorArr(tex, 1 + Mathf.FloorToInt(index / 8f) * 3, index % 8, 128);

                    case BodyPart.Body_Up:
                        return GetColorArr(tex, 2 + Mathf.FloorToInt(index / 8f) * 3, index % 8, 128);
                }
            }

            private Color[] GetColorArr(Texture2D tex, int col, int row, int squareSize)
            {
                return GetColorArr(tex, col, row, squareSize, squareSize);
            }

            private Color[] GetColorArr(Texture2D tex, int col, int row, int colSize, int rowSize)
            {
                // Unity's GetPixels counts from the bottom-left, so row 0 is the bottom row of
                // tiles in the source sheet.
                return tex.GetPixels(colSize * col, rowSize * row, colSize, rowSize);
            }


            public Texture2D GetTexture()
            {
                // After the first build the random look is fixed for this WorkerSprite.
                if (texture != null)
                {
                    return texture;
                }

                int headShape = UnityEngine.Random.Range(0, 3);
                // Columns 0, 1 and 2 of row 0 hold the down, right and up frames; hair and beard
                // below use the same columns.
                Color[] head_Down = GetColorArr(Assets.i.t_spritesheetHead, 0, 0, 128);
                Color[] head_Right = GetColorArr(Assets.i.t_spritesheetHead, 1, 0, 128);
                Color[] head_Up = GetColorArr(Assets.i.t_spritesheetHead, 2, 0, 128);

                // Random.Range with int bounds excludes the top value, so this picks one of rows 0
                // to 7.
                int hairType = UnityEngine.Random.Range(0, 8);
                Color[] hair_Down = GetColorArr(Assets.i.t_spritesheetHair, 0, hairType, 128);
                Color[] hair_Right = GetColorArr(Assets.i.t_spritesheetHair, 1, hairType, 128);
                Color[] hair_Up = GetColorArr(Assets.i.t_spritesheetHair, 2, hairType, 128);

                int beardType = UnityEngine.Random.Range(0, 8);
                Color[] beard_Down = GetColorArr(Assets.i.t_spritesheetBeard, 0, beardType, 128);
                Color[] beard_Right = GetColorArr(Assets.i.t_spritesheetBeard, 1, beardType, 128);
                Color[] beard_Up = GetColorArr(Assets.i.t_spritesheetBeard, 2, beardType, 128);
                



                // One skin index is used both for the head tint inside the skin mask and for the
                // hands, so face and hands match.
                int skinIndex = GameSettings.GetRandomIndex_SkinColor();
                // Tint skin inside mask
                MyUtils.TintColorArrayInsideMask(head_Down, GameState.GetSkinColor(skinIndex), GetColorArr(Assets.i.t_spritesheetHead_SkinMask, 0, 0, 128));
                MyUtils.TintColorArrayInsideMask(head_Right, GameState.GetSkinColor(skinIndex), GetColorArr(Assets.i.t_spritesheetHead_SkinMask, 1, 0, 128));
                MyUtils.TintColorArrayInsideMask(head_Up, GameState.GetSkinColor(skinIndex), GetColorArr(Assets.i.t_spritesheetHead_SkinMask, 2, 0, 128));

                // Beard and hair share one hair colour index.
                int hairIndex = GameSettings.GetRandomIndex_HairColor();
                // Tint Beard
                MyUtils.TintColorArray(beard_Down, GameState.GetHairColor(hairIndex));
                MyUtils.TintColorArray(beard_Right, GameState.GetHairColor(hairIndex));
                MyUtils.TintColorArray(beard_Up, GameState.GetHairColor(hairIndex));
                // Tint Hair
                MyUtils.TintColorArray(hair_Down, GameState.GetHairColor(hairIndex));
                MyUtils.TintColorArray(hair_Right, GameState.GetHairColor(hairIndex));
                MyUtils.TintColorArray(hair_Up, GameState.GetHairColor(hairIndex));

                // Add beard and shave layers
                MyUtils.MergeColorArrays(head_Down, beard_Down);
                // Return values are ignored and the head arrays are written to the texture later,
                // so these merges work by changing their first argument in place.
                MyUtils.MergeColorArrays(head_Right, beard_Right);
                MyUtils.MergeColorArrays(head_Up, beard_Up);

                // Add hair layers
                MyUtils.MergeColorArrays(head_Down, hair_Down);
                MyUtils.MergeColorArrays(head_Right, hair_Right);
                MyUtils.MergeColorArrays(head_Up, hair_Up);


                Color[] body_Down = GetColorArr(Assets.i.t_spritesheet_Worker_Body, 0, 0, 128);
                Color[] body_Right = GetColorArr(Assets.i.t_spritesheet_Worker_Body, 1, 0, 128);
                Color[] body_Up = GetColorArr(Assets.i.t_spritesheet_Worker_Body, 2, 0, 128);


                // Hands and feet are 64px tiles; only the hand is tinted, and the foot keeps its
                // source colours.
                Color[] hand = GetColorArr(NinjaTycoonInspectorContainer.i.spritesheetHand, 0, 0, 64);
                Color[] foot = GetColorArr(NinjaTycoonInspectorContainer.i.spritesheetFoot, 0, 0, 64);
                Color handColor = GameState.GetSkinColor(skinIndex);
                bool isBare = false;
                if (isBare)
                {
                    handColor = MyUtils.GetColorFromString("52565b");
                }
                MyUtils.TintColorArray(hand, handColor);

                // Constructing final spritesheet
                texture = new Texture2D(512, 512, TextureFormat.RGBA32, true);
                // Starts from a copy of the base sheet so that regions not overwritten below keep
                // the base artwork; GetPixels needs that texture to be readable.
                texture.SetPixels(0, 0, 512, 512, Assets.i.t_WorkerSpriteSheet_Base.GetPixels(0, 0, 512, 512));


                // Heads fill the top 128px row at y 384, bodies the row below at y 256, and the
                // hand and foot take the two 64px cells in the top-right corner.
                texture.SetPixels(0, 384, 128, 128, head_Down);
                texture.SetPixels(128, 384, 128, 128, head_Right);
                texture.SetPixels(256, 384, 128, 128, head_Up);

                texture.SetPixels(0, 256, 128, 128, body_Down);
                texture.SetPixels(128, 256, 128, 128, body_Right);
                texture.SetPixels(256, 256, 128, 128, body_Up);

                texture.SetPixels(384, 448, 64, 64, hand);
                texture.SetPixels(448, 448, 64, 64, foot);

                // Apply uploads the SetPixels changes to the GPU copy of the texture.
                texture.Apply();

                // int Range excludes the top value, so the suffix is 1000 to 9998; it only names
                // the texture, and two workers can get the same name.
                int randomId = UnityEngine.Random.Range(1000, 9999);
                texture.name = "WorkerSpritesheet_" + randomId;

                if (Options.LowMemoryMode)
                {
                }
                // Compresses the finished texture using the faster, lower-quality setting
                // (highQuality false).
                texture.Compress(false);
                return texture;
            }
        }
    }
}
