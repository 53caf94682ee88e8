/*
 * Splits a map texture into areas by pixel color, tracks per-area paint counts and ownership, and
 * works out which areas connect to a headquarters area. Init reads every pixel and gives each area
 * index a Single holding its positions and its 8-connected neighbour indexes. It then compacts the
 * array and lets each Single resolve its neighbours and its average point in Init_Late. Paint
 * changes arrive through callbacks registered for each position; when one color covers a whole
 * area, that color becomes the owner, events fire and every area's headquarters links are
 * recomputed. Init must run before SetHeadquartersSingle, AddBuilding or any lookup, since they
 * all read singleArr.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static MyUtils;
using static Inklings;

public static class InkMapAreas {

    /// <summary>
    /// Payload for both the static and the per-area ownership events; the static one is raised with
    /// a null sender, so the area travels in the single field.
    /// </summary>
    public class OnAreaChangeOwnerEventArgs : EventArgs {
        public Single single;
        public Inklings.PaintColor oldOwnerPaintColor;
        public Inklings.PaintColor newOwnerPaintColor;
    }
    
    /// <summary>
    /// Root area for the link tests; stays null until SetHeadquartersSingle runs, and while it is
    /// null RefreshHeadquartersLinks does nothing.
    /// </summary>
    private static Single headquartersSingle;

    /// <summary>
    /// Raised from SingleChangedOwner for any area's ownership change, after that area's own event
    /// and before links are refreshed.
    /// </summary>
    public static EventHandler<OnAreaChangeOwnerEventArgs> OnAreaChangeOwner;

    /// <summary>
    /// Finds the area under a world position through PaintQuadrantSystem, then recomputes every
    /// area's link flags against it.
    /// </summary>
    public static void SetHeadquartersSingle(Vector3 headquartersPosition) {
        headquartersSingle = GetSingleAt(headquartersPosition);
        RefreshHeadquartersLinks();
    }

    /// <summary>
    /// Recomputes both link flags on every area; each area runs its own search over neighbours, so
    /// the cost grows with the number of areas times the size of the Blue region.
    /// </summary>
    private static void RefreshHeadquartersLinks() {
        if (headquartersSingle == null) return;

        foreach (Single single in singleArr) {
            if (single == null) continue;
            single.TestHasLinkToHeadquarters();
            single.TestHasLinkToHeadquartersThroughInkTransporter();
        }
    }

    /// <summary>
    /// Area indexes from GetAreaIndexFromPixelColor must be below 100 to fit this temporary array,
    /// and the texture must contain indexes 0 and 1, since both are dereferenced after the scan.
    /// </summary>
    public static void Init(Texture2D pixelTexture) {
        singleArr = new Single[100];

        for (int x = 0; x < pixelTexture.width; x++) {
            for (int y = 0; y < pixelTexture.height; y++) {
                Color pixelColor = pixelTexture.GetPixel(x, y);
                int arrPaintColor = Inklings.GetAreaIndexFromPixelColor(pixelColor);
                // The first pixel seen for an index creates its Single; later pixels with that
                // index join it.
                if (singleArr[arrPaintColor] == null) {
                    singleArr[arrPaintColor] = new Single(arrPaintColor);
                }
                Single single = singleArr[arrPaintColor];
                single.AddPosition(new PosXY_Int(x, y));

                // Edge pixels clamp their reads to the texture, so they only see themselves or
                // real adjacent pixels, whatever the texture's wrap mode.
                int xl = Mathf.Max(x - 1, 0), xr = Mathf.Min(x + 1, pixelTexture.width - 1);
                int yu = Mathf.Min(y + 1, pixelTexture.height - 1), yd = Mathf.Max(y - 1, 0);
                int left        = Inklings.GetAreaIndexFromPixelColor(pixelTexture.GetPixel(xl   , y    ));
                int right       = Inklings.GetAreaIndexFromPixelColor(pixelTexture.GetPixel(xr   , y    ));
                int up          = Inklings.GetAreaIndexFromPixelColor(pixelTexture.GetPixel(x    , yu   ));
                int down        = Inklings.GetAreaIndexFromPixelColor(pixelTexture.GetPixel(x    , yd   ));
                int leftUp      = Inklings.GetAreaIndexFromPixelColor(pixelTexture.GetPixel(xl   , yu   ));
                int leftDown    = Inklings.GetAreaIndexFromPixelColor(pixelTexture.GetPixel(xl   , yd   ));
                int rightUp     = Inklings.GetAreaIndexFromPixelColor(pixelTexture.GetPixel(xr   , yu   ));
                int rightDown   = Inklings.GetAreaIndexFromPixelColor(pixelTexture.GetPixel(xr   , yd   ));

                // Diagonals count, so two areas touching only at a corner become neighbours;
                // because pixel adjacency is mutual, each pair of nonzero areas lists each other.
                single.TryAddNeighbourIndexes(new int[] { left, right, up, down, leftUp, leftDown, rightUp, rightDown });
            }
        }

        // Area 0 gets owner NULL without repainting, which makes CanCapture false for it, and
        // TryAddNeighbourIndexes never lists it as a neighbour. Area 1 starts Blue and has every
        // one of its positions painted Blue.
        singleArr[0].SetOwnerPaintColor(Inklings.PaintColor.NULL, false);
        singleArr[1].SetOwnerPaintColor(Inklings.PaintColor.Blue, true);

        // Drops unused slots so later loops see only real areas; after this, slot numbers match
        // area indexes only when the indexes found run from 0 without gaps.
        List<Single> tmpList = new List<Single>();
        foreach (Single single in singleArr) {
            if (single != null) tmpList.Add(single);
        }
        singleArr = tmpList.ToArray();


        // Runs after compaction because Init_Late resolves neighbour indexes through GetSingle.
        foreach (Single single in singleArr) {
            single.Init_Late();
        }

        // The delegate reads both link flags when it is called, so the label shows their values at
        // that moment rather than at creation.
        foreach (Single single in singleArr) {
            V_Object.CreateDebugText(
                single.GetAveragePositionVector(),
                delegate () {
                    return "HQ Link:" + single.hasLinkToHeadquarters + "\nPaint Link: " + single.hasLinkToHeadquartersForInk;
                }
            );
        }
    }


    public static Single[] GetSingleArr() {
        return singleArr;
    }

    /// <summary>
    /// Indexes the array directly, with no bounds or null check.
    /// </summary>
    public static Single GetSingle(int areaIndex) {
        return singleArr[areaIndex];
    }

    /// <summary>
    /// Maps a world position to its paint quadrant, then to the area index stored on that quadrant.
    /// </summary>
    public static Single GetSingleAt(Vector3 position) {
        PaintQuadrantSystem.Single pqs = PaintQuadrantSystem.GetSingle(position);
        int areaIndex = pqs.GetAreaIndex();
        return singleArr[areaIndex];
    }

    public static bool IsNeighbour(Single single, Vector3 testNeighbourPosition) {
        return IsNeighbour(single, GetSingleAt(testNeighbourPosition));
    }

    public static bool IsNeighbour(Single single, Single testNeighbour) {
        return single.IsNeighbour(testNeighbour);
    }

    private static Single[] singleArr;

    private static void SingleChangedOwner(Single single, PaintColor oldOwnerPaintColor, PaintColor newOwnerPaintColor) {
        if (OnAreaChangeOwner != null)
            OnAreaChangeOwner(null, new OnAreaChangeOwnerEventArgs {
                single = single,
                oldOwnerPaintColor = oldOwnerPaintColor,
                newOwnerPaintColor = newOwnerPaintColor
            });
        
        RefreshHeadquartersLinks();
    }

    /// <summary>
    /// True for the same area or for any area in its resolved neighbour list.
    /// </summary>
    public static bool AreSameOrNeighbours(Single singleA, Single singleB) {
        if (singleA == singleB) return true;
        return IsNeighbour(singleA, singleB);
    }


    /// <summary>
    /// Returns 4 for every position; the argument is not read.
    /// </summary>
    public static int GetDifficultyPaintSize(Vector3 position) {
        return 4;
    }




    // Used for Debug
    private static string DebugString_AllDicPaintColorAmount() {
        // Builds one line per area: its index, " :: ", then that area's nonzero paint counts.
        string retVal = string.Empty;
        foreach (Single single in singleArr) {
            retVal += single.GetAreaIndex() + " :: " + single.DebugString_DicPaintColorAmount() + "\n";
        }
        return retVal;
    }


    /// <summary>
    /// Records the building in the area under the position, then refreshes links, since the
    /// ink-transporter path depends on which buildings each area holds.
    /// </summary>
    public static void AddBuilding(Vector3 position, V_ObjectInfo_InkBuilding inkBuilding) {
        Single single = GetSingleAt(position);
        single.AddBuilding(inkBuilding);
        RefreshHeadquartersLinks();
    }


    /// <summary>
    /// One map area, holding its pixel positions, per-color paint counts, owner, neighbours and
    /// buildings.
    /// </summary>
    public class Single {

        /// <summary>
        /// Forwards each quadrant paint change together with that quadrant's coordinates.
        /// </summary>
        public event EventHandler<OnChangePaintPositionEventArgs> OnChangePaintPosition;
        public class OnChangePaintPositionEventArgs : EventArgs {
            public PosXY_Int posXY;
            public PaintQuadrantSystem.Single.OnChangePaintEventArgs onChangePaintEventArgs;
        }

        /// <summary>
        /// Per-area ownership event; raised with this area as sender, before the static event.
        /// </summary>
        public event EventHandler<OnAreaChangeOwnerEventArgs> OnAreaChangeOwner;


        // Links to HEADQUARTERS
        public bool hasLinkToHeadquarters;
        /// <summary>
        /// Set by the two Test methods; true only for a Blue area connected to the headquarters
        /// area through Blue neighbours, and for Ink only through neighbours holding an ink
        /// transporter or headquarters.
        /// </summary>
        public bool hasLinkToHeadquartersForInk;


        private List<V_ObjectInfo_InkBuilding> inkBuildingList;
        /// <summary>
        /// Filled from pixels during Init and resolved into neighbourSingleList by Init_Late.
        /// </summary>
        private List<int> neighbourAreaIndexList;
        private List<Single> neighbourSingleList;
        private int areaIndex;
        private PaintColor ownerPaintColor;
        private List<PosXY_Int> positionList;
        /// <summary>
        /// Mirrors positionList.Count for the percent calculation.
        /// </summary>
        private int positionListCount;
        private int randomPositionArrIndex;
        /// <summary>
        /// Shuffled copy of positionList built in Init_Late, with its read cursor starting at 0.
        /// </summary>
        private PosXY_Int[] randomPositionArr;
        private Dictionary<PaintColor, int> dicPaintColorAmount;
        private Dictionary<PaintColor, float> dicPaintColorPercent;
        /// <summary>
        /// Mean pixel position, rounded, computed once in Init_Late.
        /// </summary>
        private PosXY_Int averagePosition;

        public Single(int areaIndex) {
            this.areaIndex = areaIndex;
            ownerPaintColor = PaintColor.None;
            positionList = new List<PosXY_Int>();

            // Create Paint list
            dicPaintColorAmount = new Dictionary<PaintColor, int>();
            dicPaintColorPercent = new Dictionary<PaintColor, float>();
            // AddPosition and OnChangePaint increment counts by key, so every color is seeded here
            // at zero first.
            foreach (PaintColor paintColor in GetPaintColorArr()) {
                dicPaintColorAmount[paintColor] = 0;
            }
            // With no positions yet, each percent is 0/0 in float, which is NaN, until the first
            // AddPosition recalculates.
            CalcDicPaintColorPercent();

            neighbourSingleList = new List<Single>();
            neighbourAreaIndexList = new List<int>();
            inkBuildingList = new List<V_ObjectInfo_InkBuilding>();
        }


        public void Init_Late() {
            // Areas are created only when a pixel is found, so each has at least one position
            // here.
            randomPositionArr = new PosXY_Int[positionList.Count];    // Copy all positions to randomPositionArr
            for (int i = 0; i < positionList.Count; i++) {
                randomPositionArr[i] = positionList[i];
            }
            // Each of 1000 rounds swaps slot 0 with a random slot; Random.Range with int arguments
            // excludes the upper bound, so the index stays inside the array.
            for (int i=0; i < 1000; i++) {    // We wanna shuffle it to random order later
                int pos = UnityEngine.Random.Range(0, randomPositionArr.Length);
                PosXY_Int temporaryPosition = randomPositionArr[0];
                randomPositionArr[0] = randomPositionArr[pos];
                randomPositionArr[pos] = temporaryPosition;
            }
            randomPositionArrIndex = 0;

            foreach (int singleNeighbourIndex in neighbourAreaIndexList) {
                AddNeighbourSingle(InkMapAreas.GetSingle(singleNeighbourIndex));
            }

            // Averages in float and rounds to the nearest pixel; for example, positions (2,3),
            // (4,6) and (6,6) give (4,5).
            float totalAveragePositionX = 0f;
            float totalAveragePositionY = 0f;
            for (int i = 0; i < positionList.Count; i++) {
                totalAveragePositionX += positionList[i].x;
                totalAveragePositionY += positionList[i].y;
            }
            averagePosition = new PosXY_Int(
                Mathf.RoundToInt(totalAveragePositionX / positionList.Count),
                Mathf.RoundToInt(totalAveragePositionY / positionList.Count)
                );
        }

        public Dictionary<PaintColor, float> GetDicPaintColorPercent() {
            return dicPaintColorPercent;
        }

        private void CalcDicPaintColorPercent() {
            foreach (PaintColor paintColor in dicPaintColorAmount.Keys) {
                // Gives each color's share of the area's pixels; for example, 3 Blue out of 12
                // positions gives 0.25.
                dicPaintColorPercent[paintColor] = (dicPaintColorAmount[paintColor]*1f) / positionListCount;
            }
        }


        public void AddBuilding(V_ObjectInfo_InkBuilding inkBuilding) {
            inkBuildingList.Add(inkBuilding);
        }

        /// <summary>
        /// An ink transporter needs an area with neither a transporter nor a headquarters. Other
        /// types allow at most one, counted together with headquarters: one headquarters and none
        /// of the type gives 1 &lt; 2, so true; one of each gives 2, so false. Asking for
        /// Headquarters counts it twice, so one existing headquarters already blocks another.
        /// </summary>
        public bool CanBuild(BuildingType buildingType) {
            if (buildingType == BuildingType.InkTransporter) {
                return !HasBuildingOfType(BuildingType.InkTransporter) && !HasBuildingOfType(BuildingType.Headquarters);
            } else {
                return GetBuildingOfType(buildingType) + GetBuildingOfType(BuildingType.Headquarters)  < 2;
            }
        }

        public bool HasBuildingOfType(BuildingType buildingType) {
            foreach (V_ObjectInfo_InkBuilding inkBuilding in inkBuildingList) {
                if (inkBuilding.buildingType == buildingType) return true;
            }
            return false;
        }

        /// <summary>
        /// Counts every match, whereas HasBuildingOfType stops at the first.
        /// </summary>
        public int GetBuildingOfType(BuildingType buildingType) {
            int retVal = 0;
            foreach (V_ObjectInfo_InkBuilding inkBuilding in inkBuildingList) {
                if (inkBuilding.buildingType == buildingType) retVal++;
            }
            return retVal;
        }

        public Vector3 GetAveragePositionVector() {
            // Scales pixel coordinates by 5 into a world position with z at 0; for example, (4,5)
            // becomes (20,25,0).
            return new Vector3(averagePosition.x * 5, averagePosition.y * 5);
        }

        public void TryAddNeighbourIndexes(int[] neighbourAreaIndexArr) {
            foreach (int i in neighbourAreaIndexArr) {
                if (i == 0) continue;   // Unexplored is NOT a valid neighbour
                if (i == areaIndex) continue;   // Same single is NOT a valid neighbour
                // Keeps the list free of duplicates, since the eight reads per pixel repeat the
                // same areas many times.
                if (neighbourAreaIndexList.IndexOf(i) == -1) {
                    // Not in list yet, add!
                    neighbourAreaIndexList.Add(i);
                    continue;
                }
            }
        }

        public void AddNeighbourSingle(Single single) {
            // Skips duplicates so IsNeighbour and GetNeighboursWithOwner see each area once.
            if (neighbourSingleList.IndexOf(single) == -1) {
                // Not in list, add!
                neighbourSingleList.Add(single);
                return;
            }
        }

        public bool IsNeighbour(Single testNeighbour) {
            return neighbourSingleList.IndexOf(testNeighbour) != -1;
        }

        /// <summary>
        /// Returns a new list, so callers can remove from it without touching neighbourSingleList.
        /// </summary>
        public List<Single> GetNeighboursWithOwner(Inklings.PaintColor paintColor) {
            List<Single> matchList = new List<Single>();
            foreach (Single neighbour in neighbourSingleList) {
                if (neighbour.IsOwner(paintColor)) matchList.Add(neighbour);
            }
            return matchList;
        }

        public bool IsOwner(Inklings.PaintColor paintColor) {
            return ownerPaintColor == paintColor;
        }

        public int GetAreaIndex() {
            return areaIndex;
        }


        // Tests
        public void TestHasLinkToHeadquarters() {
            // Cleared first so an area that lost its Blue owner or its path stops reporting a
            // link; non-Blue areas never have one.
            hasLinkToHeadquarters = false;
            if (ownerPaintColor == PaintColor.Blue) {
                if (this == headquartersSingle) {
                    // This IS the Headquarters Single
                    hasLinkToHeadquarters = true;
                } else {
                    // Check neighbour singles
                    List<Single> alreadyTestedList = new List<Single>();
                    // The list starts empty and is shared through the whole search, so each area
                    // is queued at most once; this area itself isn't added and can be reached
                    // again through a neighbour.
                    hasLinkToHeadquarters = TestAnyNeighbourHasLinkToHeadquarters(ref alreadyTestedList);
                }
            }
        }
        
        /// <summary>
        /// Depth-first search over Blue neighbours; the headquarters area only counts when it is
        /// Blue itself, since it is reached through GetNeighboursWithOwner(Blue).
        /// </summary>
        private bool TestAnyNeighbourHasLinkToHeadquarters(ref List<Single> alreadyTestedList) {
            // Get neighbour Singles of same owner color
            List<Single> sameOwnerNeighbourSinglesList = GetNeighboursWithOwner(PaintColor.Blue);

            // We do NOT want to TEST back what we just really tested!!!
            foreach (Single testedSingle in alreadyTestedList) {
                sameOwnerNeighbourSinglesList.Remove(testedSingle);
            }

            if (sameOwnerNeighbourSinglesList.Count == 0) {
                // We have NO same color owner neighbours that can have links to Headquarters
                return false;
            }

            // Add our neighbours to the Already Tested List so we don't test the same back!
            foreach (Single sameOwnerSingle in sameOwnerNeighbourSinglesList) {
                // Marking the whole batch before recursing stops deeper calls from queuing these
                // same areas again.
                alreadyTestedList.Add(sameOwnerSingle);
            }

            // A direct headquarters neighbour returns at once; otherwise || short-circuits, so
            // after the first true the remaining neighbours are not searched.
            bool hasLink = false;
            foreach (Single sameOwnerSingle in sameOwnerNeighbourSinglesList) {
                if (sameOwnerSingle == headquartersSingle) {
                    // One of our neighbours IS Headquarters Single
                    return true;
                } else {
                    // One of our neighbours is not Headquarters Single
                    hasLink = hasLink || sameOwnerSingle.TestAnyNeighbourHasLinkToHeadquarters(ref alreadyTestedList);
                }
            }

            return hasLink;
        }

        /// <summary>
        /// Same walk as TestHasLinkToHeadquarters, but only through areas holding an ink
        /// transporter or headquarters building.
        /// </summary>
        public void TestHasLinkToHeadquartersThroughInkTransporter() {
            hasLinkToHeadquartersForInk = false;
            if (ownerPaintColor == PaintColor.Blue) {
                if (this == headquartersSingle) {
                    // This IS the Headquarters Single
                    hasLinkToHeadquartersForInk = true;
                } else {
                    // Check neighbour singles
                    List<Single> alreadyTestedList = new List<Single>();
                    hasLinkToHeadquartersForInk = TestAnyNeighbourHasLinkToHeadquartersThroughInkTransporter(ref alreadyTestedList);
                }
            }
        }

        /// <summary>
        /// Here the headquarters area must also hold a transporter or headquarters building to pass
        /// the filter, so until AddBuilding registers one there this returns false.
        /// </summary>
        private bool TestAnyNeighbourHasLinkToHeadquartersThroughInkTransporter(ref List<Single> alreadyTestedList) {
            // Get neighbour Singles of same owner color
            List<Single> sameOwnerNeighbourSinglesList = GetNeighboursWithOwner(PaintColor.Blue);

            // We do NOT want to TEST back what we just really tested!!!
            foreach (Single testedSingle in alreadyTestedList) {
                sameOwnerNeighbourSinglesList.Remove(testedSingle);
            }
            
            // Iterates over a copy because entries are removed from the list being filtered.
            foreach (Single sameOwnerSingle in new List<Single>(sameOwnerNeighbourSinglesList)) {
                // Remove neighbours that do NOT have an Ink Transporter
                if (!sameOwnerSingle.HasBuildingOfType(BuildingType.InkTransporter) && !sameOwnerSingle.HasBuildingOfType(BuildingType.Headquarters)) {
                    sameOwnerNeighbourSinglesList.Remove(sameOwnerSingle);
                }
            }

            if (sameOwnerNeighbourSinglesList.Count == 0) {
                // We have NO same color owner neighbours that can have links to Headquarters
                return false;
            }

            // Add our neighbours to the Already Tested List so we don't test the same back!
            foreach (Single sameOwnerSingle in sameOwnerNeighbourSinglesList) {
                alreadyTestedList.Add(sameOwnerSingle);
            }

            bool hasLink = false;
            foreach (Single sameOwnerSingle in sameOwnerNeighbourSinglesList) {
                if (sameOwnerSingle == headquartersSingle) {
                    // One of our neighbours IS Headquarters Single
                    return true;
                } else {
                    // One of our neighbours is not Headquarters Single
                    hasLink = hasLink || sameOwnerSingle.TestAnyNeighbourHasLinkToHeadquartersThroughInkTransporter(ref alreadyTestedList);
                }
            }

            return hasLink;
        }

        /// <summary>
        /// False when the area already has this color or is owned by NULL, as area 0 is; an area
        /// still at None can be captured by any other color.
        /// </summary>
        public bool CanCapture(PaintColor paintColor) {
            if (ownerPaintColor != paintColor && ownerPaintColor != PaintColor.NULL) return true;
            return false;
        }

        /// <summary>
        /// With paintQuadrants false this only records ownership; with true it also paints every
        /// position of the area in that color.
        /// </summary>
        public void SetOwnerPaintColor(PaintColor ownerPaintColor, bool paintQuadrants) {
            this.ownerPaintColor = ownerPaintColor;

            if (paintQuadrants) {
                foreach (PosXY_Int pos in positionList) {
                    PaintQuadrantSystem.PaintQuadrant(pos.x, pos.y, ownerPaintColor);
                }
            }
        }

        /// <summary>
        /// Scans positionList in insertion order and returns the first match, not a random one; on
        /// a miss the out value is default and the result is false.
        /// </summary>
        public bool TryGetPositionWithColor(PaintColor paintColor, out PosXY_Int positionWithColor) {
            foreach (PosXY_Int pos in positionList) {
                PaintColor testPaintColor = PaintQuadrantSystem.GetPaintColor(pos.x, pos.y);
                if (testPaintColor == paintColor) {
                    positionWithColor = pos;
                    return true;
                }
            }
            positionWithColor = default(PosXY_Int);
            return false;
        }

        /// <summary>
        /// Each position adds its current paint color to the counts and subscribes OnChangePaint,
        /// so the counts follow later repaints without rescanning.
        /// </summary>
        public void AddPosition(PosXY_Int position) {
            positionList.Add(position);
            positionListCount = positionList.Count;

            PaintColor posPaintColor = PaintQuadrantSystem.GetPaintColor(position);
            dicPaintColorAmount[posPaintColor]++;
            CalcDicPaintColorPercent();

            PaintQuadrantSystem.AddOnChangePaint(position, OnChangePaint);
        }

        /// <summary>
        /// Moves one count from the old color to the new one; the sender is read as the quadrant's
        /// PaintQuadrantSystem.Single, and its coordinates are forwarded.
        /// </summary>
        private void OnChangePaint(object sender, PaintQuadrantSystem.Single.OnChangePaintEventArgs e) {
            dicPaintColorAmount[e.oldPaintColor]--;
            dicPaintColorAmount[e.newPaintColor]++;
            CalcDicPaintColorPercent();
            
            if (OnChangePaintPosition != null) {
                PaintQuadrantSystem.Single pqs = sender as PaintQuadrantSystem.Single;
                OnChangePaintPosition(this, new OnChangePaintPositionEventArgs {
                    posXY = new PosXY_Int(pqs.GetX(), pqs.GetY()),
                    onChangePaintEventArgs = e
                });
            }

            // Ownership changes only when the new color covers every position, so partial paint
            // leaves the owner as it is. For example, with 12 positions and 11 Red, the twelfth
            // Red repaint makes Red the owner. The old owner is not compared with the new color
            // first, so both can match in the events.
            if (dicPaintColorAmount[e.newPaintColor] == positionList.Count) {
                PaintColor oldPaintColor = ownerPaintColor;
                SetOwnerPaintColor(e.newPaintColor, false);

                if (OnAreaChangeOwner != null) {
                    OnAreaChangeOwner(this, new OnAreaChangeOwnerEventArgs {
                        single = this,
                        oldOwnerPaintColor = oldPaintColor,
                        newOwnerPaintColor = ownerPaintColor
                    });
                }

                // The static handler raises the map-wide event and then recomputes links for all
                // areas.
                SingleChangedOwner(this, oldPaintColor, ownerPaintColor);
            }
        }

        // Returns debug string of dicPaintColorAmount
        public string DebugString_DicPaintColorAmount() {
            // Lists only colors with a positive count, or "NONE" when all counts are zero.
            string retVal = string.Empty;
            foreach (PaintColor paintColor in dicPaintColorAmount.Keys) {
                if (dicPaintColorAmount[paintColor] > 0) retVal += paintColor + ": " + dicPaintColorAmount[paintColor] + "; ";
            }
            if (retVal == string.Empty) retVal = "NONE";
            return retVal;
        }
    }

}
