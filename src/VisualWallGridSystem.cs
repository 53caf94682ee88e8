/*
 * Builds and redraws wall meshes over a 2D grid of cell strings, where "1" marks a wall and any
 * other value, null included, means no wall. The constructor builds a fixed 7x5 layout and prints
 * it. The PrintWallGrid overloads replace the whole grid: they first destroy every mesh made so
 * far through the chained destroyAllAction, then print each cell. AddWallInGrid and
 * RemoveWallInGrid change one cell and reprint it with its neighbours. For a cell, GetWallType
 * maps the four neighbour flags to a WallType, GetWallMeshComplete picks front-face and top-face
 * rectangles for that type, and PrintWallMeshComplete turns them into World_Mesh quads with border
 * strips and records one destroy action for them.
 */
using BattleRoyaleTycoon;
using CodeMonkey.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class VisualWallGridSystem {

    /// <summary>
    /// One axis-aligned rectangle in world space, given by two corners, plus which border strips to
    /// draw on it. In borderPositions, each character at index 0 to 3 stands for the up, down, left
    /// and right edge, and '1' draws that strip. Top-face pieces may have eight characters, where
    /// indices 4 to 7 are the corner squares bottom-left, up-left, up-right and bottom-right.
    /// </summary>
    private class WallMeshSingle {
        public Vector3 lowerLeftCorner;
        public Vector3 upperRightCorner;
        public string borderPositions;
    }

    /// <summary>
    /// All the rectangles for one cell. Either array may be null, and PrintWallMeshComplete skips a
    /// null array.
    /// </summary>
    private class WallMeshComplete {
        public WallMeshSingle[] frontFaceMeshArray;
        public WallMeshSingle[] topFaceMeshArray;
    }

    /// <summary>
    /// The letters name which orthogonal neighbours are walls: U up, D down, L left, R right. Alone
    /// means none. GetWallType produces one value for each of the 16 neighbour combinations.
    /// </summary>
    public enum WallType {
        Alone, L, R, U, D, LR, UD, DL, DR, DLR, UL, UR, ULR, UDL, UDR, UDLR,
    }

    /// <summary>
    /// These initial values are overwritten by the constructor, which assigns size, height,
    /// borderSize and both paddings from its arguments. paddingLeft and paddingRight are the
    /// horizontal insets of an unattached wall inside its gridSize-wide cell.
    /// </summary>
    private float paddingLeft = 1.7f;
    private float paddingRight = 1.7f;
    private float size = 1.4f;
    private float height = 5f;
    private float borderSize = .22f;

    /// <summary>
    /// A multicast delegate that chains one destroy action per printed cell. Invoking it destroys
    /// every mesh created since the last reset. PrintWallGrid invokes it and then replaces it with
    /// an empty delegate.
    /// </summary>
    private System.Action destroyAllAction;
    private float gridSize;
    private Vector3 origin;
    private Vector3 grid00Position;
    private float paddingDown;

    /// <summary>
    /// These are per-instance copies. Changing them affects this system only, not the shared assets
    /// in Assets.i.
    /// </summary>
    private Material m_Wall_Border;
    private Material m_Wall_FrontFace;
    private Material m_Wall_TopFace;

    /// <summary>
    /// The grid is indexed [x, y]. GetLength(0) is the width and GetLength(1) is the height. Only
    /// the exact string "1" counts as a wall in HasWallAt.
    /// </summary>
    private string[,] wallGrid;
    /// <summary>
    /// Holds the destroy action for the meshes of each cell. It keeps the same dimensions as
    /// wallGrid through PrintWallGrid and ModifySize.
    /// </summary>
    private Action[,] destroyActionGrid;

    /// <summary>
    /// Private, so Create is the only way to build an instance. The constructor also prints its
    /// built-in layout at once, so meshes exist as soon as Create returns.
    /// </summary>
    private VisualWallGridSystem(float gridSize, Vector3 origin, float height, float size, float borderSize, float paddingDown) {
        this.gridSize = gridSize;
        this.origin = origin;
        this.size = size;
        this.height = height;
        this.borderSize = borderSize;
        this.paddingDown = paddingDown;
        // Centres an unattached wall in its cell. Example: gridSize 10 with the default size 1.8
        // gives 4.1 on each side, so the wall spans x 4.1 to 5.9 within the cell.
        this.paddingLeft = this.paddingRight = (gridSize - size) / 2f;

        // new Material(source) creates a copy, so the colour changes made later in
        // SetWallMaterials do not touch the shared asset.
        m_Wall_Border = new Material(Assets.i.m_Wall_Border);
        m_Wall_FrontFace = new Material(Assets.i.m_Wall_FrontFace);
        m_Wall_TopFace = new Material(Assets.i.m_Wall_TopFace);

        grid00Position = origin;

        destroyAllAction = () => { }; // Create in case PrintWallGrid is called afterwards

        // Each string is one row, and each character is one cell. All rows must be the same
        // length, because the loop below cuts the joined string into chunks of the first row's
        // length.
        string[] wallGridString = new string[] {
            "1111111",
            "1001011",
            "1110001",
            "1110001",
            "1111111",
        };
        string wallString = string.Empty;
        foreach (string wallRow in wallGridString) {
            wallString += wallRow;
        }
        string wallStringFull = wallString;

        // Despite the names, rows holds the characters per row (7), which becomes the x extent,
        // and columns holds the number of strings (5), which becomes the y extent.
        int rows = wallGridString[0].Length;
        int columns = wallGridString.Length;
        List<string> wallStringList = new List<string>();
        // Splits the 35-character joined string back into five 7-character rows. Substring would
        // throw if a chunk ran past the end, so the rows must be of equal length.
        for (int i = 0; i < wallStringFull.Length; i += rows) {
            wallStringList.Add(wallStringFull.Substring(i, rows));
        }

        // The array is [7, 5]. Row index y comes from the string order, so the first string
        // becomes y = 0.
        string[,] map = new string[rows, columns];
        for (int y = 0; y < wallStringList.Count; y++) {
            for (int x = 0; x < wallStringList[y].Length; x++) {
                // Example: the second string "1001011" at character 2 is '0', so map[2, 1] becomes
                // "0". Concatenating with string.Empty turns the char into a one-character string,
                // which is the format HasWallAt compares against.
                map[x, y] = string.Empty + wallStringList[y][x];
            }
        }
        // Because destroyAllAction was just set to an empty delegate, the first print has nothing
        // to destroy and cannot hit a null delegate.
        PrintWallGrid(map);
    }

    /// <summary>
    /// The defaults here (height 8.5, size 1.8, borderSize 0.28) are the values that take effect,
    /// not the field initializers.
    /// </summary>
    public static VisualWallGridSystem Create(float gridSize, Vector3 origin, float height = 8.5f, float size = 1.8f, float borderSize = .28f, float paddingDown = 0f) {
        return new VisualWallGridSystem(gridSize, origin, height, size, borderSize, paddingDown);
    }

    public int GetWidth() {
        return wallGrid.GetLength(0);
    }

    public int GetHeight() {
        return wallGrid.GetLength(1);
    }

    /// <summary>
    /// Resizes the grid in place, keeping the cell contents and destroy actions that still fit at
    /// the same [x, y]. New cells start as "0" with no action. Nothing is reprinted here. Example:
    /// a 7x5 grid with (2, -1) becomes 9x4; x 7 and 8 are filled with "0", and row y = 4 is
    /// dropped. Actions of dropped cells stay chained in destroyAllAction, so the next
    /// PrintWallGrid still destroys their meshes.
    /// </summary>
    public void ModifySize(int modifyX, int modifyY) {
        if (modifyX == 0 && modifyY == 0) return; // No need to modify

        int width = wallGrid.GetLength(0);
        int height = wallGrid.GetLength(1);

        int newWidth = width + modifyX;
        int newHeight = height + modifyY;

        string[,] newWallGrid = new string[newWidth, newHeight];

        for (int x = 0; x < newWidth; x++) {
            for (int y = 0; y < newHeight; y++) {
                // The old dimensions are read here because wallGrid is only replaced after this
                // copy loop finishes.
                if (x < wallGrid.GetLength(0) && y < wallGrid.GetLength(1)) {
                    newWallGrid[x, y] = wallGrid[x, y];
                } else {
                    newWallGrid[x, y] = "0";
                }
            }
        }

        wallGrid = newWallGrid;

        // This copy uses the old destroyActionGrid bounds, which match the old wallGrid, so both
        // grids end up the same new size.
        Action[,] newDestroyActionGrid = new Action[newWidth, newHeight];

        for (int x = 0; x < newWidth; x++) {
            for (int y = 0; y < newHeight; y++) {
                if (x < destroyActionGrid.GetLength(0) && y < destroyActionGrid.GetLength(1)) {
                    newDestroyActionGrid[x, y] = destroyActionGrid[x, y];
                } else {
                    newDestroyActionGrid[x, y] = null;
                }
            }
        }

        destroyActionGrid = newDestroyActionGrid;
    }

    /// <summary>
    /// Each argument is applied only when it has a value. Passing null for a face leaves its
    /// current material unchanged.
    /// </summary>
    public void SetWallMaterials(Color? wallBorderColor, Color? wallFrontFaceColor, Color? wallTopFaceColor) {
        // Border
        if (wallBorderColor.HasValue) {
            Debug.LogError("##### NOT IMPLEMENTED");
        }
        // Front Face
        if (wallFrontFaceColor.HasValue) {
            // Starts from the white variant of the asset so that setting color tints a neutral
            // base. The field is replaced with a new material object, and the previous object is
            // not modified.
            m_Wall_FrontFace = new Material(Assets.i.m_WallWhite_FrontFace);
            m_Wall_FrontFace.color = wallFrontFaceColor.Value;
        }
        // Top Face
        if (wallTopFaceColor.HasValue) {
            m_Wall_TopFace = new Material(Assets.i.m_WallWhite_TopFace);
            m_Wall_TopFace.color = wallTopFaceColor.Value;
        }
    }

    /// <summary>
    /// Null arguments keep the current material. Non-null ones are copied, so later changes to the
    /// caller's Material do not reach this system.
    /// </summary>
    public void SetWallMaterials(Material m_Wall_Border, Material m_Wall_FrontFace, Material m_Wall_TopFace) {
        if (m_Wall_Border != null) {
            this.m_Wall_Border = new Material(m_Wall_Border);
        }
        if (m_Wall_FrontFace != null) {
            this.m_Wall_FrontFace = new Material(m_Wall_FrontFace);
        }
        if (m_Wall_TopFace != null) {
            this.m_Wall_TopFace = new Material(m_Wall_TopFace);
        }
    }

    /// <summary>
    /// Overrides the centred (gridSize - size) / 2 padding from the constructor. The paddings are
    /// read whenever face rectangles are computed, so they shape only the meshes printed
    /// afterwards.
    /// </summary>
    public void SetPaddingLeftRight(float paddingLeft, float paddingRight) {
        this.paddingLeft = paddingLeft;
        this.paddingRight = paddingRight;
    }

    /// <summary>
    /// There is no bounds check, so x and y must be within GetWidth() and GetHeight(); otherwise
    /// the array access throws IndexOutOfRangeException.
    /// </summary>
    public bool HasWallAt(int x, int y) {
        return wallGrid[x, y] == "1";
    }

    public void AddWallInGrid(MyUtils.PosXY_Int posXY) {
        AddWallInGrid(posXY.x, posXY.y);
    }
    /// <summary>
    /// Out-of-range coordinates are ignored without an error. An in-range cell is set to "1" even
    /// if it already holds a wall, and is reprinted together with its neighbours.
    /// </summary>
    public void AddWallInGrid(int x, int y) {
        if (x >= 0 && y >= 0 && x < wallGrid.GetLength(0) && y < wallGrid.GetLength(1)) {
            wallGrid[x, y] = "1";
            RefreshWallNeighbours(x, y);
        }
    }

    public void RemoveWallInGrid(MyUtils.PosXY_Int posXY) {
        RemoveWallInGrid(posXY.x, posXY.y);
    }
    /// <summary>
    /// The mirror of AddWallInGrid: out-of-range coordinates are ignored, and an in-range cell
    /// becomes "0" and is reprinted with its neighbours.
    /// </summary>
    public void RemoveWallInGrid(int x, int y) {
        if (x >= 0 && y >= 0 && x < wallGrid.GetLength(0) && y < wallGrid.GetLength(1)) {
            wallGrid[x, y] = "0";
            RefreshWallNeighbours(x, y);
        }
    }

    /// <summary>
    /// The neighbours are reprinted too, because each neighbour's up/down/left/right attachment
    /// changes when this cell changes. Example: at (0, 0) in a 7x5 grid, only (0, 0), (1, 0) and
    /// (0, 1) are printed, since the other two lie outside the grid.
    /// </summary>
    private void RefreshWallNeighbours(int x, int y) {
        int rows = wallGrid.GetLength(0);
        int columns = wallGrid.GetLength(1);
        PrintWallInGrid(x, y);
        if (x > 0) PrintWallInGrid(x - 1, y);
        if (x < rows - 1) PrintWallInGrid(x + 1, y);
        if (y > 0) PrintWallInGrid(x, y - 1);
        if (y < columns - 1) PrintWallInGrid(x, y + 1);
    }

    /// <summary>
    /// Takes a grid indexed [row, column] and transposes it into the [x, y] string layout. Example:
    /// an int[2, 3] becomes string[3, 2], and wallGridInt[1, 2] ends up at wallGrid[2, 1]. Only the
    /// value 1 becomes "1"; any other integer, such as 2, becomes a string that HasWallAt treats as
    /// no wall.
    /// </summary>
    public void PrintWallGrid(int[,] wallGridInt) {
        string[,] wallGrid = new string[wallGridInt.GetLength(1), wallGridInt.GetLength(0)];
        int rows = wallGrid.GetLength(0);
        int columns = wallGrid.GetLength(1);
        for (int x = 0; x < rows; x++) {
            for (int y = 0; y < columns; y++) {
                wallGrid[x, y] = string.Empty + wallGridInt[y, x];
            }
        }
        PrintWallGrid(wallGrid);
    }

    /// <summary>
    /// Turns each wall cell into a 3x3 block. The centre is always solid. The middle cells of the
    /// edges are filled only when a wall lies on that side, so runs stay connected. Non-wall cells
    /// are left null, and HasWallAt treats null as empty.
    /// </summary>
    public void PrintWallGridMultiply3(string[,] tmpWallGrid) {
        int rows = tmpWallGrid.GetLength(0);
        int columns = tmpWallGrid.GetLength(1);

        // Each source cell maps to the 3x3 block whose lower-left cell is at (x * 3, y * 3).
        // Example: walls at (0, 0) and (1, 0) give centres at [1, 1] and [4, 1]. The right arm of
        // the first is at [2, 1] and the left arm of the second is at [3, 1], so x 1 to 4 at y = 1
        // form one unbroken run.
        string[,] wallGrid = new string[rows*3, columns*3];

        for (int x = 0; x < rows; x++) {
            for (int y = 0; y < columns; y++) {
                bool hasWall = tmpWallGrid[x,y] == "1";
                bool hasWallUp = y + 1 < columns && tmpWallGrid[x, y+1] == "1";
                bool hasWallDown = y - 1 >= 0 && tmpWallGrid[x, y - 1] == "1";
                bool hasWallLeft = x - 1 >= 0 && tmpWallGrid[x - 1, y] == "1";
                bool hasWallRight = x + 1 < rows && tmpWallGrid[x + 1, y] == "1";
                if (hasWall) {
                    int x3 = x * 3;
                    int y3 = y * 3;
                    // The corner cells of the block are always "0", so diagonal neighbours never
                    // join in the enlarged grid.
                    wallGrid[x3, y3] = "0";
                    wallGrid[x3 + 1, y3] = hasWallDown ? "1" : "0";
                    wallGrid[x3 + 2, y3] = "0";

                    wallGrid[x3, y3+1] = hasWallLeft ? "1" : "0";
                    wallGrid[x3 + 1, y3+1] = "1";
                    wallGrid[x3 + 2, y3+1] = hasWallRight ? "1" : "0";

                    wallGrid[x3, y3 + 2] = "0";
                    wallGrid[x3 + 1, y3 + 2] = hasWallUp ? "1" : "0";
                    wallGrid[x3 + 2, y3 + 2] = "0";
                }
            }
        }

        PrintWallGrid(wallGrid);
    }

    /// <summary>
    /// The array reference is stored, not copied, so later writes to the caller's array change what
    /// HasWallAt reports.
    /// </summary>
    public void PrintWallGrid(string[,] wallGrid) {
        this.wallGrid = wallGrid;

        // The old meshes must be destroyed before the delegate is reset. If the order were
        // swapped, the old meshes would lose their only destroy path and stay in the scene.
        destroyAllAction(); // Clear
        destroyAllAction = () => { }; // Create in case PrintWallGrid is called afterwards

        int rows = wallGrid.GetLength(0);
        int columns = wallGrid.GetLength(1);

        // A fresh per-cell action grid sized to the new wallGrid. The previous actions have
        // already run through destroyAllAction.
        destroyActionGrid = new Action[rows, columns];

        for (int x = 0; x < rows; x++) {
            for (int y = 0; y < columns; y++) {
                PrintWallInGrid(x, y);
            }
        }
    }

    /// <summary>
    /// Creates all quads for one cell and collects them in meshList. It builds one action that
    /// destroys them, chains that action onto destroyAllAction, and writes it to the caller's slot
    /// through the ref parameter.
    /// </summary>
    private void PrintWallMeshComplete(Vector3 position, WallMeshComplete wallMeshComplete, ref System.Action destroyActionGridIndex) {
        // With the default height 8.5, height / 2 is 4.25, so wallMiddle is 4 and minusWallMiddle
        // is -4.
        int wallMiddle = Mathf.RoundToInt(height/2f);
        int minusWallMiddle = -wallMiddle;
        // The base sorting order comes from UtilsClass.GetSortingOrder for this position with
        // offset minusWallMiddle + 2 and the constant 5000. Every SetSortingOrder call below is
        // relative to this value.
        int orderWallMiddle = UtilsClass.GetSortingOrder(position, minusWallMiddle + 2, 5000);

        List<World_Mesh> meshList = new List<World_Mesh>();

        // The front-face loop reads only border indices 0 to 3, so the corner characters of an
        // eight-character borderPositions take effect only on top faces.
        if (wallMeshComplete.frontFaceMeshArray != null) {
            foreach (WallMeshSingle wallMeshSingle in wallMeshComplete.frontFaceMeshArray) {
                // Front Face
                meshList.Add(World_Mesh.Create(
                    wallMeshSingle.lowerLeftCorner, 
                    wallMeshSingle.upperRightCorner, 
                    m_Wall_FrontFace,
                    uvCoords:null,
                    orderWallMiddle
                ));
                // The order passed to Create is immediately overridden by SetSortingOrder, so the
                // front face sits at orderWallMiddle and each of its border strips at
                // orderWallMiddle + 1, drawing over the face.
                int orderIndexFrontFace = orderWallMiddle;
                meshList[meshList.Count - 1].SetSortingOrder(orderIndexFrontFace);

                // Borders
                if (wallMeshSingle.borderPositions != null) {
                    // UP
                    if (wallMeshSingle.borderPositions[0] == '1') {
                        // Add border up
                        meshList.Add(World_Mesh.Create(
                            new Vector3(wallMeshSingle.lowerLeftCorner.x, wallMeshSingle.upperRightCorner.y - borderSize),
                            new Vector3(wallMeshSingle.upperRightCorner.x, wallMeshSingle.upperRightCorner.y),
                            m_Wall_Border,
                            uvCoords: null,
                            wallMiddle
                        ));
                        // The up strip spans the full rectangle width and is borderSize tall,
                        // aligned to the top edge. The down, left and right strips below are built
                        // the same way on their own edges.
                        meshList[meshList.Count - 1].SetSortingOrder(orderIndexFrontFace + 1);
                    }
                    // DOWN
                    if (wallMeshSingle.borderPositions[1] == '1') {
                        // Add border down
                        meshList.Add(World_Mesh.Create(
                            new Vector3(wallMeshSingle.lowerLeftCorner.x, wallMeshSingle.lowerLeftCorner.y),
                            new Vector3(wallMeshSingle.upperRightCorner.x, wallMeshSingle.lowerLeftCorner.y + borderSize),
                            m_Wall_Border,
                            uvCoords: null,
                            wallMiddle*2 + 5
                        ));
                        meshList[meshList.Count - 1].SetSortingOrder(orderIndexFrontFace + 1);
                    }
                    // LEFT
                    if (wallMeshSingle.borderPositions[2] == '1') {
                        // Add border left
                        meshList.Add(World_Mesh.Create(
                            new Vector3(wallMeshSingle.lowerLeftCorner.x, wallMeshSingle.lowerLeftCorner.y),
                            new Vector3(wallMeshSingle.lowerLeftCorner.x + borderSize, wallMeshSingle.upperRightCorner.y),
                            m_Wall_Border,
                            uvCoords: null,
                            minusWallMiddle+1
                        ));
                        meshList[meshList.Count - 1].SetSortingOrder(orderIndexFrontFace + 1);
                    }
                    // RIGHT
                    if (wallMeshSingle.borderPositions[3] == '1') {
                        // Add border right
                        meshList.Add(World_Mesh.Create(
                            new Vector3(wallMeshSingle.upperRightCorner.x - borderSize, wallMeshSingle.lowerLeftCorner.y),
                            new Vector3(wallMeshSingle.upperRightCorner.x, wallMeshSingle.upperRightCorner.y),
                            m_Wall_Border,
                            uvCoords: null,
                            minusWallMiddle+1
                        ));
                        meshList[meshList.Count - 1].SetSortingOrder(orderIndexFrontFace + 1);
                    }
                }
            }
        }

        // GetWallMeshSingleTopFace returns an array for each of the 16 WallType values, so for any
        // type GetWallType produces, this block runs and the destroy action inside it is
        // registered.
        if (wallMeshComplete.topFaceMeshArray != null) {
            foreach (WallMeshSingle wallMeshSingle in wallMeshComplete.topFaceMeshArray) {
                // Top Face
                meshList.Add(World_Mesh.Create(
                    wallMeshSingle.lowerLeftCorner,
                    wallMeshSingle.upperRightCorner,
                    m_Wall_TopFace,
                    uvCoords: null,
                    wallMiddle + 2
                ));
                // The top face is placed wallMiddle + 1 above the front face. With wallMiddle 4,
                // that puts the top face at orderWallMiddle + 5 and its borders at orderWallMiddle
                // + 6, so the top face and its outline draw over the front face.
                int orderIndexTopFace = orderWallMiddle + wallMiddle + 1;
                meshList[meshList.Count - 1].SetSortingOrder(orderIndexTopFace);

                // Borders
                if (wallMeshSingle.borderPositions != null) {
                    // UP
                    if (wallMeshSingle.borderPositions[0] == '1') {
                        // The top-face strips use the same edge geometry as the front-face ones,
                        // but their sort order is set to orderIndexTopFace + 1.
                        meshList.Add(World_Mesh.Create(
                            new Vector3(wallMeshSingle.lowerLeftCorner.x, wallMeshSingle.upperRightCorner.y - borderSize),
                            new Vector3(wallMeshSingle.upperRightCorner.x, wallMeshSingle.upperRightCorner.y),
                            m_Wall_Border,
                            uvCoords: null,
                            1020
                        ));
                        meshList[meshList.Count - 1].SetSortingOrder(orderIndexTopFace + 1);
                    }
                    // DOWN
                    if (wallMeshSingle.borderPositions[1] == '1') {
                        meshList.Add(World_Mesh.Create(
                            new Vector3(wallMeshSingle.lowerLeftCorner.x, wallMeshSingle.lowerLeftCorner.y),
                            new Vector3(wallMeshSingle.upperRightCorner.x, wallMeshSingle.lowerLeftCorner.y + borderSize),
                            m_Wall_Border,
                            uvCoords: null,
                            1020
                        ));
                        meshList[meshList.Count - 1].SetSortingOrder(orderIndexTopFace + 1);
                    }
                    // LEFT
                    if (wallMeshSingle.borderPositions[2] == '1') {
                        meshList.Add(World_Mesh.Create(
                            new Vector3(wallMeshSingle.lowerLeftCorner.x, wallMeshSingle.lowerLeftCorner.y),
                            new Vector3(wallMeshSingle.lowerLeftCorner.x + borderSize, wallMeshSingle.upperRightCorner.y),
                            m_Wall_Border,
                            uvCoords: null,
                            1020
                        ));
                        meshList[meshList.Count - 1].SetSortingOrder(orderIndexTopFace + 1);
                    }
                    // RIGHT
                    if (wallMeshSingle.borderPositions[3] == '1') {
                        meshList.Add(World_Mesh.Create(
                            new Vector3(wallMeshSingle.upperRightCorner.x - borderSize, wallMeshSingle.lowerLeftCorner.y),
                            new Vector3(wallMeshSingle.upperRightCorner.x, wallMeshSingle.upperRightCorner.y),
                            m_Wall_Border,
                            uvCoords: null,
                            1020
                        ));
                        meshList[meshList.Count - 1].SetSortingOrder(orderIndexTopFace + 1);
                    }
                    // The corner flags are read only when borderPositions has more than four
                    // characters. Each is a borderSize square, which closes the gap at an inner
                    // corner where two strip-free edges meet.
                    if (wallMeshSingle.borderPositions.Length > 4) {
                        // BOTTOM_LEFT
                        if (wallMeshSingle.borderPositions[4] == '1') {
                            meshList.Add(World_Mesh.Create(
                                new Vector3(wallMeshSingle.lowerLeftCorner.x, wallMeshSingle.lowerLeftCorner.y),
                                new Vector3(wallMeshSingle.lowerLeftCorner.x + borderSize, wallMeshSingle.lowerLeftCorner.y + borderSize),
                                m_Wall_Border,
                                uvCoords: null,
                                1020
                            ));
                            meshList[meshList.Count - 1].SetSortingOrder(orderIndexTopFace + 1);
                        }
                        // UP_LEFT
                        if (wallMeshSingle.borderPositions[5] == '1') {
                            meshList.Add(World_Mesh.Create(
                                new Vector3(wallMeshSingle.lowerLeftCorner.x, wallMeshSingle.upperRightCorner.y - borderSize),
                                new Vector3(wallMeshSingle.lowerLeftCorner.x + borderSize, wallMeshSingle.upperRightCorner.y),
                                m_Wall_Border,
                                uvCoords: null,
                                1020
                            ));
                            meshList[meshList.Count - 1].SetSortingOrder(orderIndexTopFace + 1);
                        }
                        // UP_RIGHT
                        if (wallMeshSingle.borderPositions[6] == '1') {
                            meshList.Add(World_Mesh.Create(
                                new Vector3(wallMeshSingle.upperRightCorner.x - borderSize, wallMeshSingle.upperRightCorner.y - borderSize),
                                new Vector3(wallMeshSingle.upperRightCorner.x, wallMeshSingle.upperRightCorner.y),
                                m_Wall_Border,
                                uvCoords: null,
                                1020
                            ));
                            meshList[meshList.Count - 1].SetSortingOrder(orderIndexTopFace + 1);
                        }
                        // BOTTOM_RIGHT
                        if (wallMeshSingle.borderPositions[7] == '1') {
                            meshList.Add(World_Mesh.Create(
                                new Vector3(wallMeshSingle.upperRightCorner.x - borderSize, wallMeshSingle.lowerLeftCorner.y),
                                new Vector3(wallMeshSingle.upperRightCorner.x, wallMeshSingle.lowerLeftCorner.y + borderSize),
                                m_Wall_Border,
                                uvCoords: null,
                                1020
                            ));
                            meshList[meshList.Count - 1].SetSortingOrder(orderIndexTopFace + 1);
                        }
                    }
                }
            }

            // The lambda captures meshList, so it destroys every quad made for this cell, both
            // front and top.
            Action destroyAction = () => {
                foreach (World_Mesh mesh in meshList) {
                    mesh.DestroySelf();
                }
            };
            // Chaining the action lets PrintWallGrid destroy the whole grid with a single call.
            destroyAllAction += destroyAction;
            // The ref parameter stores the same action in the caller's variable, so the caller can
            // destroy this cell's meshes on its own.
            destroyActionGridIndex = destroyAction;
        }
    }

    /// <summary>
    /// The front face spans from paddingDown to paddingDown + height. It is inset by paddingLeft
    /// and paddingRight, except that a side with a neighbour extends to 0 or gridSize so that
    /// adjacent faces meet. Neighbours above or below do not change the horizontal extent.
    /// </summary>
    private WallMeshSingle[] GetWallMeshSingleFrontFace(Vector3 position, WallType wallType) {
        switch (wallType) {
            // Example, with gridSize 10, size 1.8, height 8.5 and paddingDown 0: the face runs
            // from (4.1, 0) to (5.9, 8.5). Its "0111" border draws the down, left and right strips
            // but no up strip.
            case WallType.Alone: return new WallMeshSingle[] {
                    // Center Mesh for Half Side Attachments
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(paddingLeft, paddingDown),
                        upperRightCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height),
                        borderPositions = "0111"
                    },
                };
            case WallType.U: return new WallMeshSingle[] {
                    // Center Mesh for Half Side Attachments
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(paddingLeft, paddingDown),
                        upperRightCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height),
                        borderPositions = "0111"
                    },
                };
            // D and UD produce no front face, so only the top face is built for these two types.
            case WallType.D: return null;
            case WallType.UD: return null;
            // A left neighbour extends the face to x = 0, and the border drops its left strip
            // ("0101"), leaving down and right. R mirrors this with "0110".
            case WallType.L: return new WallMeshSingle[] {
                    // Center Mesh for Half Side Attachments
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(0, paddingDown),
                        upperRightCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height),
                        borderPositions = "0101"
                    },
                };
            case WallType.R: return new WallMeshSingle[] {
                    // Center Mesh for Half Side Attachments
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(paddingLeft, paddingDown),
                        upperRightCorner = position + new Vector3(gridSize, paddingDown + height),
                        borderPositions = "0110"
                    },
                };
            case WallType.UL: return new WallMeshSingle[] {
                    // Center Mesh for Half Side Attachments
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(0, paddingDown),
                        upperRightCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height),
                        borderPositions = "0101"
                    },
                };
            case WallType.DL: return new WallMeshSingle[] {
                    // Center Mesh for Half Side Attachments
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(0, paddingDown),
                        upperRightCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height),
                        borderPositions = "0101"
                    },
                };
            case WallType.UDL: return new WallMeshSingle[] {
                    // Center Mesh for Half Side Attachments
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(0, paddingDown),
                        upperRightCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height),
                        borderPositions = "0101"
                    },
                };
            case WallType.UR: return new WallMeshSingle[] {
                    // Center Mesh for Half Side Attachments
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(paddingLeft, paddingDown),
                        upperRightCorner = position + new Vector3(gridSize, paddingDown + height),
                        borderPositions = "0110"
                    },
                };
            case WallType.DR: return new WallMeshSingle[] {
                    // Center Mesh for Half Side Attachments
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(paddingLeft, paddingDown),
                        upperRightCorner = position + new Vector3(gridSize, paddingDown + height),
                        borderPositions = "0110"
                    },
                };
            case WallType.UDR: return new WallMeshSingle[] {
                    // Center Mesh for Half Side Attachments
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(paddingLeft, paddingDown),
                        upperRightCorner = position + new Vector3(gridSize, paddingDown + height),
                        borderPositions = "0110"
                    },
                };
            // Both sides are attached, so the face spans the full width 0 to gridSize and keeps
            // only the down strip ("0100").
            case WallType.LR: return new WallMeshSingle[] {
                    // Center Mesh for Half Side Attachments
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(0, paddingDown),
                        upperRightCorner = position + new Vector3(gridSize, paddingDown + height),
                        borderPositions = "0100"
                    },
                };
            case WallType.ULR: return new WallMeshSingle[] {
                    // Center Mesh for Half Side Attachments
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(0, paddingDown),
                        upperRightCorner = position + new Vector3(gridSize, paddingDown + height),
                        borderPositions = "0100"
                    },
                };
            case WallType.DLR: return new WallMeshSingle[] {
                    // Center Mesh for Half Side Attachments
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(0, paddingDown),
                        upperRightCorner = position + new Vector3(gridSize, paddingDown + height),
                        borderPositions = "0100"
                    },
                };
            case WallType.UDLR: return new WallMeshSingle[] {
                    // Center Mesh for Half Side Attachments
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(0, paddingDown),
                        upperRightCorner = position + new Vector3(gridSize, paddingDown + height),
                        borderPositions = "0100"
                    },
                };
            default: return null;
        }
    }

    /// <summary>
    /// The top face is the size-tall band on top of the front face, from paddingDown + height to
    /// paddingDown + height + size. Sides with a neighbour get extra pieces or extended edges, and
    /// border flags are set only on edges that are not joined.
    /// </summary>
    private WallMeshSingle[] GetWallMeshSingleTopFace(Vector3 position, WallType wallType) {
        switch (wallType) {
            case WallType.Alone: return new WallMeshSingle[] {
                    // Center Mesh for Half Side Attachments
                    new WallMeshSingle() {
                        // Unattached, the top face is a size x size square (1.8 x 1.8 with the
                        // defaults) outlined on all four edges ("1111").
                        lowerLeftCorner = position + new Vector3(paddingLeft, paddingDown + height),
                        upperRightCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height + size),
                        borderPositions = "1111"
                    },
                };
            case WallType.U: return new WallMeshSingle[] {
                    // Center Mesh for Half Side Attachments
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(paddingLeft, paddingDown + height),
                        upperRightCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height + size),
                        borderPositions = "0111"
                    },
                };
            case WallType.D: return new WallMeshSingle[] {
                    // Center Mesh for Half Side Attachments
                    new WallMeshSingle() {
                        // The lower edge is pulled down so that the piece is gridSize tall with
                        // its upper edge unchanged. Example: gridSize 10, height 8.5, size 1.8 and
                        // paddingDown 0 give y from 0.3 to 10.3. The up, left and right strips are
                        // drawn ("1011"), and the down strip is not.
                        lowerLeftCorner = position + new Vector3(paddingLeft, paddingDown + height + size - gridSize),
                        upperRightCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height + size),
                        borderPositions = "1011"
                    },
                }; 
            case WallType.L: return new WallMeshSingle[] {
                    // Center Mesh for Half Side Attachments
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(0, paddingDown + height),
                        upperRightCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height + size),
                        borderPositions = "1101"
                    },
                }; 
            case WallType.R: return new WallMeshSingle[] {
                    // Center Mesh for Half Side Attachments
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(paddingLeft, paddingDown + height),
                        upperRightCorner = position + new Vector3(gridSize, paddingDown + height + size),
                        borderPositions = "1110"
                    },
                }; 
            case WallType.LR: return new WallMeshSingle[] {
                    // Center Mesh for Half Side Attachments
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(0, paddingDown + height),
                        upperRightCorner = position + new Vector3(gridSize, paddingDown + height + size),
                        borderPositions = "1100"
                    },
                }; 
            case WallType.ULR: return new WallMeshSingle[] {
                    // Center Mesh for Half Side Attachments
                    new WallMeshSingle() {
                        // The top face is split into three pieces. The left strip runs from 0 to
                        // paddingLeft, another runs from gridSize - paddingRight to gridSize, and
                        // the middle fills between them. The side pieces outline only their up and
                        // down edges. The middle "01000110" draws the down strip plus the up-left
                        // and up-right corner squares where the upward connection meets the side
                        // pieces.
                        lowerLeftCorner = position + new Vector3(0, paddingDown + height),
                        upperRightCorner = position + new Vector3(paddingLeft, paddingDown + height + size),
                        borderPositions = "1100"
                    },
                    // Top
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height),
                        upperRightCorner = position + new Vector3(gridSize, paddingDown + height + size),
                        borderPositions = "1100"
                    },
                    // Mid
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(paddingLeft, paddingDown + height),
                        upperRightCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height + size),
                        borderPositions = "01000110"
                    },
                };
            // Two pieces: the left extension, and the centre square with right and down strips
            // ("0101") and an up-left corner square ("0100" in the corner flags).
            case WallType.UL: return new WallMeshSingle[] {
                    // Center Mesh for Half Side Attachments
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(0, paddingDown + height),
                        upperRightCorner = position + new Vector3(paddingLeft, paddingDown + height + size),
                        borderPositions = "1100"
                    },
                    // Top
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(paddingLeft, paddingDown + height),
                        upperRightCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height + size),
                        borderPositions = "01010100"
                    },
                };
            case WallType.UR: return new WallMeshSingle[] {
                    // Top
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(paddingLeft, paddingDown + height),
                        upperRightCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height + size),
                        borderPositions = "01100010"
                    },
                    // Center Mesh for Half Side Attachments
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height),
                        upperRightCorner = position + new Vector3(gridSize, paddingDown + height + size),
                        borderPositions = "1100"
                    },
                }; 
            // The centre gets a full-height column from paddingDown + height + size - gridSize up
            // to paddingDown + height, with left and right strips ("0011"). A left extension is
            // added, and the centre square above draws only its up strip and the bottom-left
            // corner square.
            case WallType.DL: return new WallMeshSingle[] {
                    // Center Mesh for Half Side Attachments
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(paddingLeft, paddingDown + height + size - gridSize),
                        upperRightCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height),
                        borderPositions = "0011"
                    },
                    // Mid
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(0, paddingDown + height),
                        upperRightCorner = position + new Vector3(paddingLeft, paddingDown + height + size),
                        borderPositions = "1100"
                    },
                    // Top
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(paddingLeft, paddingDown + height),
                        upperRightCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height + size),
                        borderPositions = "10011000"
                    },
                }; 
            case WallType.UDL: return new WallMeshSingle[] {
                    // Center Mesh for Half Side Attachments
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(paddingLeft, paddingDown + height + size - gridSize),
                        upperRightCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height),
                        borderPositions = "0011"
                    },
                    // Mid
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(0, paddingDown + height),
                        upperRightCorner = position + new Vector3(paddingLeft, paddingDown + height + size),
                        borderPositions = "1100"
                    },
                    // Top
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(paddingLeft, paddingDown + height),
                        upperRightCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height + size),
                        borderPositions = "00011100"
                    },
                }; 
            case WallType.DR: return new WallMeshSingle[] {
                    // Center Mesh for Half Side Attachments
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(paddingLeft, paddingDown + height + size - gridSize),
                        upperRightCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height),
                        borderPositions = "0011"
                    },
                    // Mid
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height),
                        upperRightCorner = position + new Vector3(gridSize, paddingDown + height + size),
                        borderPositions = "1100"
                    },
                    // Top
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(paddingLeft, paddingDown + height),
                        upperRightCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height + size),
                        borderPositions = "10100001"
                    },
                }; 
            case WallType.UDR: return new WallMeshSingle[] {
                    // Center Mesh for Half Side Attachments
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(paddingLeft, paddingDown + height + size - gridSize),
                        upperRightCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height),
                        borderPositions = "0011"
                    },
                    // Mid
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height),
                        upperRightCorner = position + new Vector3(gridSize, paddingDown + height + size),
                        borderPositions = "1100"
                    },
                    // Top
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(paddingLeft, paddingDown + height),
                        upperRightCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height + size),
                        borderPositions = "00100011"
                    },
                }; 
            // With all four neighbours there are no edge strips on the centre square. Its four
            // corner squares ("00001111") mark the inner corners where the four arms meet.
            case WallType.UDLR: return new WallMeshSingle[] {
                    // Center Mesh for Half Side Attachments
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(paddingLeft, paddingDown + height + size - gridSize),
                        upperRightCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height),
                        borderPositions = "0011"
                    },
                    // Left
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(0, paddingDown + height),
                        upperRightCorner = position + new Vector3(paddingLeft, paddingDown + height + size),
                        borderPositions = "1100"
                    },
                    // Right
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height),
                        upperRightCorner = position + new Vector3(gridSize, paddingDown + height + size),
                        borderPositions = "1100"
                    },
                // Top
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(paddingLeft, paddingDown + height),
                        upperRightCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height + size),
                        borderPositions = "00001111"
                    },
                }; 
            case WallType.DLR: return new WallMeshSingle[] {
                    // Center Mesh for Half Side Attachments
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(paddingLeft, paddingDown + height + size - gridSize),
                        upperRightCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height),
                        borderPositions = "0011"
                    },
                    // Mid Left
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(0, paddingDown + height),
                        upperRightCorner = position + new Vector3(paddingLeft, paddingDown + height + size),
                        borderPositions = "1100"
                    },
                    // Mid Right
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height),
                        upperRightCorner = position + new Vector3(gridSize, paddingDown + height + size),
                        borderPositions = "1100"
                    },
                    // Top
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(paddingLeft, paddingDown + height),
                        upperRightCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height + size),
                        borderPositions = "10001001"
                    },
                }; 
            // The single piece is both stretched down by gridSize - size and reaches up to the
            // full top, so it forms a vertical run with only left and right strips ("0011").
            case WallType.UD: return new WallMeshSingle[] {
                    // Center Mesh for Half Side Attachments
                    new WallMeshSingle() {
                        lowerLeftCorner = position + new Vector3(paddingLeft, paddingDown + height + size - gridSize),
                        upperRightCorner = position + new Vector3(gridSize - paddingRight, paddingDown + height + size),
                        borderPositions = "0011"
                    },
                };
            default: return null;
        }
    }

    /// <summary>
    /// Either array may be null. Front faces are null for D and UD.
    /// </summary>
    private WallMeshComplete GetWallMeshComplete(Vector3 position, WallType wallType) {
        return new WallMeshComplete() {
            frontFaceMeshArray = GetWallMeshSingleFrontFace(position, wallType),
            topFaceMeshArray = GetWallMeshSingleTopFace(position, wallType),
        };
    }

    /// <summary>
    /// Builds a four-character key in the fixed order up, down, left, right. Example: a wall above
    /// and a wall to the right give "1001", which maps to UR.
    /// </summary>
    private WallType GetWallType(bool hasWallUp, bool hasWallDown, bool hasWallLeft, bool hasWallRight) {
        string fourDigitAttachment = (hasWallUp ? "1" : "0") + (hasWallDown ? "1" : "0") + (hasWallLeft ? "1" : "0") + (hasWallRight ? "1" : "0");
        switch (fourDigitAttachment) {
            // All 16 keys are listed, so the shared default with "0000" only takes effect if the
            // key format changes; in that case the cell falls back to Alone.
            default:
            case "0000": return WallType.Alone;
            case "0001": return WallType.R;
            case "0010": return WallType.L;
            case "0011": return WallType.LR;
            case "0100": return WallType.D;
            case "0101": return WallType.DR;
            case "0110": return WallType.DL;
            case "0111": return WallType.DLR;
            case "1000": return WallType.U;
            case "1001": return WallType.UR;
            case "1010": return WallType.UL;
            case "1011": return WallType.ULR;
            case "1100": return WallType.UD;
            case "1101": return WallType.UDR;
            case "1110": return WallType.UDL;
            case "1111": return WallType.UDLR;
        }
    }
}
