using static MyUtils;
using System;
using System.Collections.Generic;
using UnityEngine;

/*
 * Optimizes speed by dividing map into segments ("Singles") and detects objects (like Units)
 * inside segments with very optimal speed - Supports seamless growing or replacing
 * Also works when items are freshly created or are in movement
 * Version 7
 * */
public static class QuadrantSystem {

    /* Single class that holds Object lists inside a Quadrant*/
    public class Single {

        /* One of these Type enums need to be listed below */
        public enum Type {
            Object,
            Unit,
            Projectile,
            Building,
            Item,
            Static,
            Team_Good,
            Team_Evil,
            Team_One,
            Team_Two,
            Team_Three,
            Team_Four,
        }

        private V_LinkedList[] typeObjectListDic;               // One list for each type of Object


        private int x;      // X Quadrant 
        private int y;      // Y Quadrant

        private Vector3 minXY; // MinXY position
        private Vector3 maxXY; // MaxXY position

        // Cached list of Quadrants inside Radius, to avoid calculating each time
        private Single[][] singleRadiusListList; // First index goes to cached radius, second index has cached list - NOT yet sorted, Use SetSingleRadiusList since we want them Sorted from closest to farthest

        // Constructor
        public Single(int x, int y, Vector3 minXY, Vector3 maxXY) {
            this.x = x;
            this.y = y;
            this.minXY = minXY;
            this.maxXY = maxXY;

            // Init all the list types
            typeObjectListDic = new V_LinkedList[Enum.GetValues(typeof(Type)).Length];
            foreach(Type t in Enum.GetValues(typeof(Type))) {
                typeObjectListDic[(int) t] = new V_LinkedList();
            }
        }

        public void CleanUp() {
            typeObjectListDic = null;

            singleRadiusListList = null;
        }

        public Vector3 GetCenterPosition() {
            return minXY + (maxXY - minXY) / 2f;
        }


        public int GetX() {
            return x;
        }

        public int GetY() {
            return y;
        }

        // Sets this Single's cached singleRadiusList list
        public void SetSingleRadiusListListNoSorting(Single[][] singleRadiusListList) {
            this.singleRadiusListList = singleRadiusListList;
        }

        // Sets this Single's cached singleRadiusList list (guarantees DistanceSort)
        public void SetSingleRadiusListList(Single[][] singleRadiusListList) {

            // Per radius ring, a selection-style sort by distance from this cell's center to each
            // candidate's center; O(n^2) per ring, run once when the cache is set. The array
            // passed in is reordered in place.
            for(int radius = 0; radius < singleRadiusListList.Length; radius++) {
                Single[] singleArr = singleRadiusListList[radius];

                for(int i = 0; i < singleArr.Length; i++) {
                    for(int j = i + 1; j < singleArr.Length; j++) {
                        if(Vector3.Distance(GetCenterPosition(), singleArr[j].GetCenterPosition()) < Vector3.Distance(GetCenterPosition(), singleArr[i].GetCenterPosition())) {
                            // Swap
                            Single tmp = singleArr[i];
                            singleArr[i] = singleArr[j];
                            singleArr[j] = tmp;
                        }
                    }
                }
            }

            this.singleRadiusListList = singleRadiusListList;
        }


        // Gets this Single's cached singleRadiusList list of Single at radius
        public Single[] GetSingleRadiusList(int radius) {
            // Do need to calculate and cache
            if(radius >= singleRadiusListList.Length) {
                List<Single[]> getSingleRadiusListList = new List<Single[]>(singleRadiusListList);
                for(int i = singleRadiusListList.Length; i <= radius; i++) {
                    // Radius i covers the full clamped square of cells within i steps, not just
                    // the ring, so radius 2 near the center of a large grid holds 25 cells
                    // including those of radius 0 and 1.
                    getSingleRadiusListList.Add(QuadrantSystem.GetSingleRadiusList(this, i).ToArray());
                }
                singleRadiusListList = getSingleRadiusListList.ToArray();
            }

            return singleRadiusListList[radius];
        }


        // Add Object to this Quadrant, since it is now inside
        public void AddObject(V_Object instanceObject, QuadrantSystem.Single.Type[] typeArr) {
            // Every object always goes into the Object list as well as its typed lists; a typeArr
            // that also names Type.Object adds it twice there.
            typeObjectListDic[(int) Type.Object].AddLast(instanceObject);
            for(int i = 0; i < typeArr.Length; i++) {
                typeObjectListDic[(int) typeArr[i]].AddLast(instanceObject);
            }
        }

        // Remove Object from this Quadrant, since it is no longer inside
        public void RemoveObject(V_Object instanceObject, QuadrantSystem.Single.Type[] typeArr) {
            // Must be called with the same typeArr used when adding, or the object stays in typed
            // lists it was not removed from.
            typeObjectListDic[(int) Type.Object].Remove(instanceObject);
            for(int i = 0; i < typeArr.Length; i++) {
                typeObjectListDic[(int) typeArr[i]].Remove(instanceObject);
            }
        }


        // Returns the full list of V_Object inside quadrant of Type
        public V_LinkedList GetList(Type t) {
            return typeObjectListDic[(int) t];
        }

        // Highlight this Quadrant with lines
        public void Debug_DrawQuadrant(float timer) {
            Debug_DrawQuadrant(Color.green, timer);
        }

        // Highlight this Quadrant with lines of color
        public void Debug_DrawQuadrant(Color color, float timer) {
            Debug.DrawLine(new Vector3(minXY.x, minXY.y), new Vector3(maxXY.x, minXY.y), color, timer);
            Debug.DrawLine(new Vector3(minXY.x, minXY.y), new Vector3(minXY.x, maxXY.y), color, timer);
            Debug.DrawLine(new Vector3(minXY.x, maxXY.y), new Vector3(maxXY.x, maxXY.y), color, timer);
            Debug.DrawLine(new Vector3(maxXY.x, minXY.y), new Vector3(maxXY.x, maxXY.y), color, timer);
        }

        private string DebugString() {
            string returnString = string.Empty;
            foreach(Type t in Enum.GetValues(typeof(Type))) {
                returnString += t + ": " + typeObjectListDic[(int) t].count + "\n";
            }

            return returnString;
        }

        public string ToStringXY() {
            return "[" + x + "," + y + "]";
        }

    }



    private static Single[,] singleArr;
    private static float quadrantSize;
    private static Vector3 minXY;
    private static Vector3 maxXY;

    private static int singleArrGetLength0;
    private static int singleArrGetLength1;

    public static void CleanUp() {
        if(singleArr != null) {
            for(int i = 0; i < singleArr.GetLength(0); i++) {
                for(int j = 0; j < singleArr.GetLength(1); j++) {
                    singleArr[i, j].CleanUp();
                    singleArr[i, j] = null;
                }
            }
        }
        singleArr = null;
    }

    // Init this manager by defining the QuadrantSize to divide Map, and its minimum and maximum XY coord
    public static void Init(float quadrantSize, Vector3 minXY, Vector3 maxXY, int cachingQuadrantSizeRadius = 5) {
        CleanUp();

        QuadrantSystem.quadrantSize = quadrantSize;
        QuadrantSystem.minXY = minXY;
        QuadrantSystem.maxXY = maxXY;
        // Rounded, not ceiled: a 105-wide map with size 10 gives 11 columns (10.5 rounds to even,
        // so 10 here), and positions past the last full cell are clamped into the edge cell by
        // GetSingle.
        int sizeX = Mathf.RoundToInt((maxXY.x - minXY.x) / quadrantSize);
        int sizeY = Mathf.RoundToInt((maxXY.y - minXY.y) / quadrantSize);

        Debug.Log("QuadrantSystem.Init: " + quadrantSize + " :: " + sizeX + "," + sizeY);

        singleArr = new Single[sizeX, sizeY];

        for(int x = 0; x < sizeX; x++) {
            for(int y = 0; y < sizeY; y++) {
                // Cell (x,y) spans minXY + (x*size, y*size) to minXY + ((x+1)*size, (y+1)*size);
                // e.g. size 10, min (0,0): cell (2,1) covers (20,10)-(30,20).
                singleArr[x, y] = new Single(x, y, minXY + new Vector3(x * quadrantSize, y * quadrantSize), minXY + new Vector3((x + 1) * quadrantSize, (y + 1) * quadrantSize));
            }
        }

        // Lengths cached once so clamping in the hot lookup path avoids repeated GetLength calls.
        singleArrGetLength0 = singleArr.GetLength(0);
        singleArrGetLength1 = singleArr.GetLength(1);

        for(int x = 0; x < sizeX; x++) {
            for(int y = 0; y < sizeY; y++) {
                singleArr[x, y].SetSingleRadiusListListNoSorting(GetSingleRadiusListList(singleArr[x, y], cachingQuadrantSizeRadius * quadrantSize));
            }
        }
    }


    // Returns an Array of Single arrays
    // Array block represent radius list [0] will have an array to all the Singles at Radius 0 [0-N-N] will have the array to all the Singles at Radius N
    private static Single[][] GetSingleRadiusListList(Single single, float maxRadius) {
        List<Single[]> singleListList = new List<Single[]>();

        // Converts a world radius to whole cells, rounding up so the cells cover at least the
        // radius: radius 15 with size 10 gives 2.
        int floatQuadrantRadius = Mathf.CeilToInt(maxRadius / quadrantSize);
        for(int i = 0; i <= floatQuadrantRadius; i++) {
            List<Single> singleList = GetSingleRadiusList(single, i);
            singleListList.Add(singleList.ToArray());
        }
        return singleListList.ToArray();
    }

    // Gets the Single that hold the given position
    private static Single GetSingle(Vector3 position) {
        int x, y;
        ConvertVectorPosition(position, out x, out y);

        // Out-of-map positions are clamped to the nearest edge cell rather than rejected, so
        // objects off the map are still tracked in a border cell.
        if(x < 0) { x = 0; }
        if(y < 0) { y = 0; }
        if(x >= singleArrGetLength0) { x = singleArrGetLength0 - 1; }
        if(y >= singleArrGetLength1) { y = singleArrGetLength1 - 1; }

        return singleArr[x, y];
    }


    // Returns list of quadrants within rect
    private static Single[] GetSingleListRect(Vector3 posLowerLeft, Vector3 posUpperRight) {
        int globalXLowerLeft, globalYLowerleft;
        // Both corners are clamped, so a rect fully outside the map still returns the edge cells
        // nearest it. Corners must be lower-left and upper-right or the loops run zero times.
        ConvertVectorPositionValidate(posLowerLeft, out globalXLowerLeft, out globalYLowerleft);

        int globalXUpperLeft, globalYUpperLeft;
        ConvertVectorPositionValidate(posUpperRight, out globalXUpperLeft, out globalYUpperLeft);

        List<Single> singleList = new List<Single>();

        for(int i = globalXLowerLeft; i <= globalXUpperLeft; i++) {
            for(int j = globalYLowerleft; j <= globalYUpperLeft; j++) {
                singleList.Add(singleArr[i, j]);
            }
        }

        return singleList.ToArray();
    }

    private static Single[] GetSingleList(Vector3 position, float radius) {
        Single single = GetSingle(position);
        // Rounded up to whole cells; radius 0 returns only the containing cell (radius ring 0).
        int floatQuadrantRadius = Mathf.CeilToInt(radius / quadrantSize);
        return single.GetSingleRadiusList(floatQuadrantRadius);
    }


    // Gets all the Single within a certain radius of a Single
    private static List<Single> GetSingleRadiusList(Single single, int radiusQuadrant) {
        List<Single> singleList = new List<Single>();

        int x = single.GetX();
        int y = single.GetY();

        int lowerX = x - radiusQuadrant;
        int lowerY = y - radiusQuadrant;
        int upperX = x + radiusQuadrant;
        int upperY = y + radiusQuadrant;

        if(lowerX < 0) lowerX = 0;
        if(lowerY < 0) lowerY = 0;
        if(upperX >= singleArrGetLength0) upperX = singleArrGetLength0 - 1;
        if(upperY >= singleArrGetLength1) upperY = singleArrGetLength1 - 1;

        for(int i = lowerX; i <= upperX; i++) {
            for(int j = lowerY; j <= upperY; j++) {
                singleList.Add(singleArr[i, j]);
            }
        }

        return singleList;
    }



    private static List<List<MyUtils.PosXY_Int>> GetSinglePosXYRadiusListList(Single single, float maxRadius) {
        List<List<MyUtils.PosXY_Int>> posXYListList = new List<List<MyUtils.PosXY_Int>>();

        int floatQuadrantRadius = Mathf.CeilToInt(maxRadius / quadrantSize);
        for(int i = 0; i <= floatQuadrantRadius; i++) {
            List<MyUtils.PosXY_Int> posXYList = GetSinglePosXYRadiusList(single, i);
            posXYListList.Add(posXYList);
        }

        return posXYListList;
    }


    private static List<MyUtils.PosXY_Int> GetSinglePosXYRadiusList(Single single, int radiusQuadrant) {
        List<MyUtils.PosXY_Int> posXYList = new List<MyUtils.PosXY_Int>();

        int x = single.GetX();
        int y = single.GetY();

        int lowerX = x - radiusQuadrant;
        int lowerY = y - radiusQuadrant;
        int upperX = x + radiusQuadrant;
        int upperY = y + radiusQuadrant;

        if(lowerX < 0) lowerX = 0;
        if(lowerY < 0) lowerY = 0;
        if(upperX >= singleArrGetLength0) upperX = singleArrGetLength0 - 1;
        if(upperY >= singleArrGetLength1) upperY = singleArrGetLength1 - 1;

        for(int i = lowerX; i <= upperX; i++) {
            for(int j = lowerY; j <= upperY; j++) {
                posXYList.Add(new PosXY_Int() { x = i, y = j });
            }
        }

        return posXYList;
    }


    // Convert position into Quadrant values
    private static void ConvertVectorPosition(Vector3 position, out int x, out int y) {
        // Cast truncates toward zero, so positions just below minXY (e.g. -0.5 cells) map to 0
        // rather than -1; callers rely on the clamping that follows anyway.
        x = (int) ((position.x - minXY.x) / quadrantSize);
        y = (int) ((position.y - minXY.y) / quadrantSize);
    }

    private static void ConvertVectorPositionValidate(Vector3 position, out int x, out int y) {
        ConvertVectorPosition(position, out x, out y);

        if(x < 0) { x = 0; }
        if(y < 0) { y = 0; }
        if(x >= singleArrGetLength0) { x = singleArrGetLength0 - 1; }
        if(y >= singleArrGetLength1) { y = singleArrGetLength1 - 1; }
    }


    // Returns whether an Object is different quadrant at position
    public static bool IsDifferentQuadrant(Single single, Vector3 pos) {
        return single != GetSingle(pos);
    }

    // Returns whether an Object is different quadrant at position and returns new quadrant
    public static bool IsDifferentQuadrant(Single single, Vector3 pos, out Single newQuadrant) {
        newQuadrant = GetSingle(pos);
        return single != newQuadrant;
    }


    /// <summary>
    /// Removes before adding, so passing the same cell as both leaves the object listed once.
    /// </summary>
    public static Single ChangeObjectQuadrant(Single previousQuadrant, V_Object instanceObject, Single.Type[] typeArr, Single single) {
        previousQuadrant.RemoveObject(instanceObject, typeArr);
        single.AddObject(instanceObject, typeArr);

        return single;
    }

    public static Single ChangeObjectQuadrant(Single previousQuadrant, V_Object instanceObject, Single.Type[] typeArr, Vector3 newPosition) {
        previousQuadrant.RemoveObject(instanceObject, typeArr);
        Single single = GetSingle(newPosition);
        single.AddObject(instanceObject, typeArr);

        return single;
    }

    // Adds an isntanceObject to a quadrant at a position
    public static Single AddObjectToQuadrant(V_Object instanceObject, Single.Type[] typeArr, Vector3 position) {
        Single single = GetSingle(position);
        single.AddObject(instanceObject, typeArr);
        return single;
    }

    // Remove an isntanceObject to a quadrant at a position
    public static void RemoveObjectFromQuadrant(Single quadrantSingle, V_Object instanceObject, Single.Type[] typeArr) {
        quadrantSingle.RemoveObject(instanceObject, typeArr);
    }



    // Gets all the list at a given position and radius
    public static Single[] GetList(Vector3 position, float radius, Single.Type singleType) {
        // singleType does not filter here; the caller gets whole cells and picks a list from each.
        return GetSingleList(position, radius);
    }


    public static Single[] GetListRect(Vector3 posLowerLeft, Vector3 posUpperRight, Single.Type singleType) {
        return GetSingleListRect(posLowerLeft, posUpperRight);
    }



    /// <summary>
    /// Lists returned are the cells' live lists, not copies; adding or removing objects changes
    /// them.
    /// </summary>
    public static V_LinkedList[] GetLinkedListArr(Vector3 position, float radius, Single.Type singleType) {
        Single[] singleArr = GetSingleList(position, radius);
        V_LinkedList[] linkedListArr = new V_LinkedList[singleArr.Length];

        for(int i = 0; i < singleArr.Length; i++) {
            linkedListArr[i] = singleArr[i].GetList(singleType);
        }

        return linkedListArr;
    }


    // Highlights all Single inside position and radius
    public static void HighlightQuadrantRange(Vector3 position, float radius, Single.Type singleType) {
        Single[] singleArr = GetSingleList(position, radius);
        foreach(Single single in singleArr) {
            single.Debug_DrawQuadrant(0f);
        }
    }
}
