/*
 * Keeps the chains of waiting-queue tiles that lead away from park entrances, and defines the grid
 * building objects the park places. Each WaitingQueueConnectionGroup pairs a WaitingQueue with a
 * starting connection. That connection is a 2x2 block of quadrants computed from an entrance's
 * quadrant and direction. The group also holds an ordered list of queue tiles. Adding or removing
 * a tile recomputes the candidate connections around the last tile, refreshes every tile's
 * neighbours, and rebuilds the queue's standing positions as a nearest-neighbour chain from the
 * queue front. WaitingQueueConnectionVisuals redraws yellow markers at connections whose four
 * quadrants are valid and empty. The park, wall and entrance objects register themselves on a
 * BuildingQuadrantSystem, set pathfinding walkability on their quadrants and serialise through
 * JsonUtility.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BattleRoyaleTycoon
{
    public static partial class Park
    {
        public partial class WaitingQueueManager
        {
            /// <summary>
            /// Turns an entrance's quadrant and building direction into a starting connection, then
            /// forwards to the position overload. The entrance is laid out here as a 2x2 footprint
            /// at x..x+1, y..y+1. The connection block is the two rows or columns just beyond the
            /// side the queue leaves from, and the entrance positions are the footprint's edge
            /// cells on that side.
            /// </summary>
            public void AddWaitingQueue(
                WaitingQueue waitingQueue,
                MyUtils.PosXY_Int parkQuadrantXY,
                Park.BuildingObject.Dir buildingDir
            )
            {
                // The building direction is first mapped to a queue direction, so the switch below
                // branches on WaitingQueue.Dir and not on the building's own Dir.
                WaitingQueue.Dir waitingQueueDir = Park.EntranceBuildingObject.GetWaitingQueueDir(buildingDir);

                // All six start at parkQuadrantXY so the compiler sees them as assigned. Every
                // case of the switch overwrites all six.
                MyUtils.PosXY_Int position_1 = parkQuadrantXY,
                    position_2 = parkQuadrantXY,
                    position_3 = parkQuadrantXY,
                    position_4 = parkQuadrantXY,
                    entrancePosition_1 = parkQuadrantXY,
                    entrancePosition_2 = parkQuadrantXY;
                switch (waitingQueueDir)
                {
                    // The default label shares the Down case, so any direction value without its
                    // own case gets the Down layout and not an unset block.
                    default:
                    case WaitingQueue.Dir.Down:
                        // Down example with parkQuadrantXY (10,10): the block is (10,9),(11,9)
                        // next to the entrance and (10,8),(11,8) beyond it. The entrance cells are
                        // the bottom row, (10,10) and (11,10).
                        position_1 = new MyUtils.PosXY_Int(parkQuadrantXY.x + 0, parkQuadrantXY.y - 1);
                        position_2 = new MyUtils.PosXY_Int(parkQuadrantXY.x + 1, parkQuadrantXY.y - 1);
                        position_3 = new MyUtils.PosXY_Int(parkQuadrantXY.x + 0, parkQuadrantXY.y - 2);
                        position_4 = new MyUtils.PosXY_Int(parkQuadrantXY.x + 1, parkQuadrantXY.y - 2);
                        entrancePosition_1 = new MyUtils.PosXY_Int(parkQuadrantXY.x + 0, parkQuadrantXY.y + 0);
                        entrancePosition_2 = new MyUtils.PosXY_Int(parkQuadrantXY.x + 1, parkQuadrantXY.y + 0);
                        break;
                    case WaitingQueue.Dir.Up:
                        // Up starts at y+2 because the footprint covers rows y and y+1. With
                        // (10,10) the block is (10,12),(11,12),(10,13),(11,13), and the entrance
                        // cells are the top row, (10,11),(11,11).
                        position_1 = new MyUtils.PosXY_Int(parkQuadrantXY.x + 0, parkQuadrantXY.y + 2);
                        position_2 = new MyUtils.PosXY_Int(parkQuadrantXY.x + 1, parkQuadrantXY.y + 2);
                        position_3 = new MyUtils.PosXY_Int(parkQuadrantXY.x + 0, parkQuadrantXY.y + 3);
                        position_4 = new MyUtils.PosXY_Int(parkQuadrantXY.x + 1, parkQuadrantXY.y + 3);
                        entrancePosition_1 = new MyUtils.PosXY_Int(parkQuadrantXY.x + 0, parkQuadrantXY.y + 1);
                        entrancePosition_2 = new MyUtils.PosXY_Int(parkQuadrantXY.x + 1, parkQuadrantXY.y + 1);
                        break;
                    case WaitingQueue.Dir.Left:
                        // Left uses columns x-1 then x-2 over rows y and y+1, and its entrance
                        // cells are the left column x.
                        position_1 = new MyUtils.PosXY_Int(parkQuadrantXY.x - 1, parkQuadrantXY.y + 0);
                        position_2 = new MyUtils.PosXY_Int(parkQuadrantXY.x - 1, parkQuadrantXY.y + 1);
                        position_3 = new MyUtils.PosXY_Int(parkQuadrantXY.x - 2, parkQuadrantXY.y + 0);
                        position_4 = new MyUtils.PosXY_Int(parkQuadrantXY.x - 2, parkQuadrantXY.y + 1);
                        entrancePosition_1 = new MyUtils.PosXY_Int(parkQuadrantXY.x + 0, parkQuadrantXY.y + 0);
                        entrancePosition_2 = new MyUtils.PosXY_Int(parkQuadrantXY.x + 0, parkQuadrantXY.y + 1);
                        break;
                    case WaitingQueue.Dir.Right:
                        // Right starts at x+2 because the footprint covers columns x and x+1. With
                        // (10,10) the block is (12,10),(12,11),(13,10),(13,11), and the entrance
                        // cells are (11,10),(11,11).
                        position_1 = new MyUtils.PosXY_Int(parkQuadrantXY.x + 2, parkQuadrantXY.y + 0);
                        position_2 = new MyUtils.PosXY_Int(parkQuadrantXY.x + 2, parkQuadrantXY.y + 1);
                        position_3 = new MyUtils.PosXY_Int(parkQuadrantXY.x + 3, parkQuadrantXY.y + 0);
                        position_4 = new MyUtils.PosXY_Int(parkQuadrantXY.x + 3, parkQuadrantXY.y + 1);
                        entrancePosition_1 = new MyUtils.PosXY_Int(parkQuadrantXY.x + 1, parkQuadrantXY.y + 0);
                        entrancePosition_2 = new MyUtils.PosXY_Int(parkQuadrantXY.x + 1, parkQuadrantXY.y + 1);
                        break;
                }

                // Position_1 and position_2 are always the pair touching the entrance, and 3 and 4
                // the pair one step further out. The other methods rely on that order.
                AddWaitingQueue(waitingQueue, position_1, position_2, position_3, position_4, entrancePosition_1, entrancePosition_2);
            }

            /// <summary>
            /// Wraps the six positions in a connection, wraps that in a new group with no tiles
            /// yet, and appends the group. Nothing checks for an existing group for the same queue,
            /// so a second call for one queue adds a second group.
            /// </summary>
            public void AddWaitingQueue(
                WaitingQueue waitingQueue,
                MyUtils.PosXY_Int position_1,
                MyUtils.PosXY_Int position_2,
                MyUtils.PosXY_Int position_3,
                MyUtils.PosXY_Int position_4,
                MyUtils.PosXY_Int entrancePosition_1,
                MyUtils.PosXY_Int entrancePosition_2
            )
            {
                Park.WaitingQueueManager.WaitingQueueConnection waitingQueueConnection
                    = new Park.WaitingQueueManager.WaitingQueueConnection(position_1, position_2,
                                                                        position_3, position_4,
                                                                        entrancePosition_1, entrancePosition_2);
                Park.WaitingQueueManager.WaitingQueueConnectionGroup waitingQueueConnectionGroup
                    = new Park.WaitingQueueManager.WaitingQueueConnectionGroup(
                                                        waitingQueue, waitingQueueConnection
                                                    );

                // Groups live only in this list, and the visuals read them back through
                // GetWaitingQueueConnectionGroupList, so a group appears in the markers once it is
                // added here.
                this.waitingQueueConnectionGroupList.Add(waitingQueueConnectionGroup);
            }

            private SaveObject GetSaveObject()
            {
                return new SaveObject
                {

                };
            }

            /// <summary>
            /// JsonUtility writes only the public fields of types marked Serializable, which is why
            /// the attribute sits on this private struct.
            /// </summary>
            [Serializable]
            private struct SaveObject
            {
                public string itemSlotContainerSave;
            }

            public string Save()
            {
                // JsonUtility.ToJson turns the struct's public fields into a JSON string, so every
                // value that must persist has to be a public field of SaveObject.
                return JsonUtility.ToJson(GetSaveObject());
            }

            public void Load(string saveJson)
            {
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
            }

            /// <summary>
            /// One candidate spot for the next queue tile: a 2x2 block of quadrants plus the two
            /// quadrants it attaches to. Position_1 and position_2 form the row or column nearest
            /// the attachment, and position_3 and position_4 the one beyond.
            /// </summary>
            public class WaitingQueueConnection
            {
                public MyUtils.PosXY_Int position_1;
                public MyUtils.PosXY_Int position_2;
                public MyUtils.PosXY_Int position_3;
                public MyUtils.PosXY_Int position_4;
                public MyUtils.PosXY_Int entrancePosition_1;
                public MyUtils.PosXY_Int entrancePosition_2;

                /// <summary>
                /// The entrance positions are nullable so that callers can omit them.
                /// CalculateConnections does this for every candidate it builds.
                /// </summary>
                public WaitingQueueConnection(
                    MyUtils.PosXY_Int position_1, MyUtils.PosXY_Int position_2,
                    MyUtils.PosXY_Int position_3, MyUtils.PosXY_Int position_4,
                    MyUtils.PosXY_Int? entrancePosition_1 = null,
                    MyUtils.PosXY_Int? entrancePosition_2 = null
                )
                {
                    this.position_1 = position_1;
                    this.position_2 = position_2;
                    this.position_3 = position_3;
                    this.position_4 = position_4;

                    // When an entrance position is omitted it falls back to the matching near
                    // position. Entrance_1 takes position_1 and entrance_2 takes position_2, so
                    // .Value below never reads an empty nullable.
                    if (!entrancePosition_1.HasValue) entrancePosition_1 = position_1;
                    if (!entrancePosition_2.HasValue) entrancePosition_2 = position_2;
                    this.entrancePosition_1 = entrancePosition_1.Value;
                    this.entrancePosition_2 = entrancePosition_2.Value;
                }

                /// <summary>
                /// Returns only the near pair, position_1 and position_2, in a new list, so changes
                /// to the list do not touch the connection.
                /// </summary>
                public List<MyUtils.PosXY_Int> GetPositionList()
                {
                    List<MyUtils.PosXY_Int> positionList = new List<MyUtils.PosXY_Int>();
                    positionList.Add(position_1);
                    positionList.Add(position_2);
                    return positionList;
                }

                /// <summary>
                /// Returns all four quadrants of the block in order 1 to 4. The visuals check every
                /// one for free space before drawing a marker.
                /// </summary>
                public List<MyUtils.PosXY_Int> GetDoubleSizePositionList()
                {
                    List<MyUtils.PosXY_Int> positionList = new List<MyUtils.PosXY_Int>();
                    positionList.Add(position_1);
                    positionList.Add(position_2);
                    positionList.Add(position_3);
                    positionList.Add(position_4);
                    return positionList;
                }
            }

            /// <summary>
            /// One queue's chain. It holds the queue, the connection at its entrance, the candidate
            /// connections around the current last tile, and the placed tiles in placement order.
            /// The first tile is the one next to the entrance.
            /// </summary>
            public class WaitingQueueConnectionGroup
            {
                public WaitingQueue waitingQueue;
                public Park.WaitingQueueManager.WaitingQueueConnection startingWaitingQueueConnection;
                public List<Park.WaitingQueueManager.WaitingQueueConnection> waitingQueueConnectionList;
                /// <summary>
                /// Order matters here: the neighbour lookups take index-1 as the tile toward the
                /// entrance and index+1 as the tile away from it.
                /// </summary>
                public List<ParkBuildingInfo.WaitingQueue> waitingQueueBuildingInfoList;

                public WaitingQueueConnectionGroup(WaitingQueue waitingQueue, WaitingQueueConnection startingWaitingQueueConnection)
                {
                    this.waitingQueue = waitingQueue;
                    this.startingWaitingQueueConnection = startingWaitingQueueConnection;

                    this.waitingQueueConnectionList = new List<WaitingQueueConnection>();
                    this.waitingQueueBuildingInfoList = new List<ParkBuildingInfo.WaitingQueue>();
                }

                public bool CanRemove()
                {
                    // A group can be removed only once its tile list is empty. The <= form also
                    // returns true when Count is 0.
                    return this.waitingQueueBuildingInfoList.Count <= 0;
                }

                /// <summary>
                /// While no tile is placed, the only place to build is the entrance's own
                /// connection, so that connection is returned alone in a new list.
                /// </summary>
                public List<WaitingQueueConnection> GetWaitingQueueConnectionList()
                {
                    if (this.waitingQueueConnectionList.Count == 0)
                    {
                        List<WaitingQueueConnection> waitingQueueConnectionList = new List<WaitingQueueConnection>();
                        waitingQueueConnectionList.Add(this.startingWaitingQueueConnection);
                        return waitingQueueConnectionList;
                    }
                    // Once tiles exist, this returns the live internal list of candidates around
                    // the last tile, not a copy, so a caller that changes it changes the group.
                    return this.waitingQueueConnectionList;
                }

                /// <summary>
                /// Called only from CalculateConnections, which clears the list before adding to it
                /// again.
                /// </summary>
                private void AddWaitingQueueConnection(WaitingQueueConnection waitingQueueConnection)
                {
                    this.waitingQueueConnectionList.Add(waitingQueueConnection);
                }

                /// <summary>
                /// Compares the given tile with the last entry, the most recently placed one. On an
                /// empty list the index is -1, and List's indexer throws
                /// ArgumentOutOfRangeException.
                /// </summary>
                public bool IsWaitingQueueBuildingInfoFirstEntrance(Park.ParkBuildingInfo.WaitingQueue waitingQueueBuildingInfo)
                {
                    return this.waitingQueueBuildingInfoList[this.waitingQueueBuildingInfoList.Count - 1] == waitingQueueBuildingInfo;
                }

                /// <summary>
                /// Contains scans the list from the start each time, so the cost grows with the
                /// number of placed tiles.
                /// </summary>
                public bool DoesGroupContainBuildingInfo(Park.ParkBuildingInfo.WaitingQueue waitingQueueBuildingInfo)
                {
                    return this.waitingQueueBuildingInfoList.Contains(waitingQueueBuildingInfo);
                }

                /// <summary>
                /// Gives, as directions from the given tile, where its predecessor and its
                /// successor lie. Both are null when the tile is not in this group. IndexOf returns
                /// the first match, so if one tile appeared twice, the first copy's neighbours
                /// would be used.
                /// </summary>
                public void TryGetNeighbourDirections(Park.ParkBuildingInfo.WaitingQueue waitingQueueBuildingInfo, out BuildingObject.Dir? previousNeighbour, out BuildingObject.Dir? nextNeighbour)
                {
                    if (DoesGroupContainBuildingInfo(waitingQueueBuildingInfo))
                    {
                        // Contains
                        int index = this.waitingQueueBuildingInfoList.IndexOf(waitingQueueBuildingInfo);

                        // Get Previous
                        MyUtils.PosXY_Int lastQuadrantPosition;
                        // The first tile has no earlier tile, so its predecessor is the entrance
                        // cell the chain starts from.
                        if (index == 0)
                        {
                            lastQuadrantPosition = this.startingWaitingQueueConnection.entrancePosition_1;
                        }
                        else
                        {
                            var lastWaitingQueueBuildingInfo = this.waitingQueueBuildingInfoList[index - 1];
                            lastQuadrantPosition = lastWaitingQueueBuildingInfo.GetQuadrantPosition();
                        }
                        // Example: a tile at (10,8) whose predecessor is entrance cell (10,10).
                        // The x values are equal and the last y is larger, so
                        // GetBuildingDirToQuadrantPosition gives Up.
                        previousNeighbour = GetBuildingDirToQuadrantPosition(waitingQueueBuildingInfo.GetQuadrantPosition(), lastQuadrantPosition);

                        // Get Next
                        if (index == this.waitingQueueBuildingInfoList.Count - 1)
                        {
                            // The last tile has nothing after it, which leaves nextNeighbour null
                            // while previousNeighbour is still set.
                            nextNeighbour = null;
                        }
                        else
                        {
                            var nextWaitingQueueBuildingInfo = this.waitingQueueBuildingInfoList[index + 1];
                            var nextQuadrantPosition = nextWaitingQueueBuildingInfo.GetQuadrantPosition();
                            // The arguments are the tile, then its successor, so the result names
                            // the side where the next tile lies. The same helper gives the
                            // predecessor's side above.
                            nextNeighbour = GetBuildingDirToQuadrantPosition(waitingQueueBuildingInfo.GetQuadrantPosition(), nextQuadrantPosition);
                        }
                    }
                    else
                    {
                        // Not Contains
                        previousNeighbour = null;
                        // Out parameters must be assigned on every path, so the not-found branch
                        // sets both to null.
                        nextNeighbour = null;
                    }
                }

                /// <summary>
                /// Gives the direction from the tile toward its predecessor, or toward the entrance
                /// cell for the first tile. This is the same result as previousNeighbour in
                /// TryGetNeighbourDirections. A tile not in the group yields Right.
                /// </summary>
                public BuildingObject.Dir GetBuildingDirForBuildingInfo(Park.ParkBuildingInfo.WaitingQueue waitingQueueBuildingInfo)
                {
                    if (DoesGroupContainBuildingInfo(waitingQueueBuildingInfo))
                    {
                        // Contains
                        int index = this.waitingQueueBuildingInfoList.IndexOf(waitingQueueBuildingInfo);

                        // Get Previous
                        MyUtils.PosXY_Int lastQuadrantPosition;
                        if (index == 0)
                        {
                            lastQuadrantPosition = this.startingWaitingQueueConnection.entrancePosition_1;
                        }
                        else
                        {
                            var lastWaitingQueueBuildingInfo = this.waitingQueueBuildingInfoList[index - 1];
                            lastQuadrantPosition = lastWaitingQueueBuildingInfo.GetQuadrantPosition();
                        }
                        return GetBuildingDirToQuadrantPosition(waitingQueueBuildingInfo.GetQuadrantPosition(), lastQuadrantPosition);
                    }

                    // Not found
                    return BuildingObject.Dir.Right;
                }

                /// <summary>
                /// Returns the side of quadrantPosition on which lastQuadrantPosition lies. X is
                /// compared first, so a diagonal offset always resolves horizontally. For example,
                /// tile (5,5) with last (4,7) gives Left, even though y differs too. Smaller y
                /// means Down and larger y means Up.
                /// </summary>
                public BuildingObject.Dir GetBuildingDirToQuadrantPosition(MyUtils.PosXY_Int quadrantPosition, MyUtils.PosXY_Int lastQuadrantPosition)
                {
                    if (lastQuadrantPosition.x < quadrantPosition.x)
                    {
                        // Left
                        return BuildingObject.Dir.Left;
                    }
                    else
                    {
                        // This branch is reached only when the last x is not smaller. If it is
                        // larger as well, the neighbour is to the right; otherwise the x values
                        // are equal and y decides.
                        if (lastQuadrantPosition.x > quadrantPosition.x)
                        {
                            // Right
                            return BuildingObject.Dir.Right;
                        }
                        else
                        {
                            // Same X, now check Y
                            if (lastQuadrantPosition.y < quadrantPosition.y)
                            {
                                // Down
                                return BuildingObject.Dir.Down;
                            }
                            else
                            {
                                // Reached only with equal x. A larger last y means the neighbour
                                // is above.
                                if (lastQuadrantPosition.y > quadrantPosition.y)
                                {
                                    // Up
                                    return BuildingObject.Dir.Up;
                                }
                                else
                                {
                                    // Same Y
                                    Debug.LogError("Calculating Waiting Queue Dir: Same X, Same Y, Error!");
                                    // Identical positions have no direction. The error is logged
                                    // and Right is returned so callers still get a value.
                                    return BuildingObject.Dir.Right;
                                }
                            }
                        }
                    }
                }

                /// <summary>
                /// Appends the tile, then recomputes candidates, refreshes neighbours and rebuilds
                /// the queue path, in that order. Each step reads the updated list. The tile that
                /// was previously last now has a successor, so every tile, and not only the new
                /// one, gets RefreshNeighbours.
                /// </summary>
                public void AddWaitingQueueBuildingInfo(Park.ParkBuildingInfo.WaitingQueue waitingQueueBuildingInfo)
                {
                    this.waitingQueueBuildingInfoList.Add(waitingQueueBuildingInfo);
                    // Must run after the Add, because the candidates are built around the new last
                    // tile.
                    CalculateConnections();

                    // Refresh Neighbours
                    foreach (Park.ParkBuildingInfo.WaitingQueue individualWaitingQueueBuildingInfo in this.waitingQueueBuildingInfoList)
                    {
                        individualWaitingQueueBuildingInfo.RefreshNeighbours();
                    }

                    // Refresh WaitingQueue Positions
                    List<Vector3> socketPositionList = new List<Vector3>();
                    foreach (Park.ParkBuildingInfo.WaitingQueue individualWaitingQueueBuildingInfo in this.waitingQueueBuildingInfoList)
                    {
                        socketPositionList.AddRange(individualWaitingQueueBuildingInfo.GetWaitingQueuePositionList());
                    }
                    List<Vector3> socketPositionList2 = new List<Vector3>();
                    // Builds the path greedily, starting at the queue's front: each pass moves the
                    // remaining position closest to the previous pick into the output. Example
                    // with the front at (0,0,0) and a pool of (3,0,0),(1,0,0),(2,0,0): the output
                    // is (1,0,0),(2,0,0),(3,0,0).
                    Vector3 lastPosition = waitingQueue.GetFrontPosition();
                    while (socketPositionList.Count > 0)
                    {
                        int shortestDistanceIndex = 0;
                        for (int i = 0; i < socketPositionList.Count; i++)
                        {
                            // The comparison is strict, so on equal distances the lowest index in
                            // the pool wins. The nested loops make the cost grow with the square
                            // of the number of positions.
                            if (Vector3.Distance(socketPositionList[i], lastPosition) < Vector3.Distance(socketPositionList[shortestDistanceIndex], lastPosition))
                            {
                                shortestDistanceIndex = i;
                            }
                        }
                        socketPositionList2.Add(socketPositionList[shortestDistanceIndex]);
                        lastPosition = socketPositionList[shortestDistanceIndex];
                        // Removing the pick shrinks the pool, so the while loop ends after exactly
                        // one pass per gathered position.
                        socketPositionList.RemoveAt(shortestDistanceIndex);
                    }
                    // The queue receives the ordered path, nearest to its front first, replacing
                    // the positions it had before.
                    waitingQueue.SetPositionList(socketPositionList2);
                }

                /// <summary>
                /// Mirrors AddWaitingQueueBuildingInfo after removing the tile. List.Remove drops
                /// only the first match and does nothing when the tile is absent. The recompute and
                /// refresh still run in that case.
                /// </summary>
                public void RemoveWaitingQueueBuildingInfo(Park.ParkBuildingInfo.WaitingQueue waitingQueueBuildingInfo)
                {
                    this.waitingQueueBuildingInfoList.Remove(waitingQueueBuildingInfo);
                    // When this leaves the list empty, the connection list stays empty, so
                    // GetWaitingQueueConnectionList falls back to the entrance's starting
                    // connection.
                    CalculateConnections();

                    // Refresh Neighbours
                    foreach (Park.ParkBuildingInfo.WaitingQueue individualWaitingQueueBuildingInfo in this.waitingQueueBuildingInfoList)
                    {
                        individualWaitingQueueBuildingInfo.RefreshNeighbours();
                    }

                    // Refresh WaitingQueue Positions
                    List<Vector3> positionList = new List<Vector3>();
                    foreach (Park.ParkBuildingInfo.WaitingQueue individualWaitingQueueBuildingInfo in this.waitingQueueBuildingInfoList)
                    {
                        positionList.AddRange(individualWaitingQueueBuildingInfo.GetWaitingQueuePositionList());
                    }
                    List<Vector3> positionList2 = new List<Vector3>();
                    // Same greedy nearest-first ordering as in the add path. With no tiles left,
                    // the pool is empty and SetPositionList receives an empty list.
                    Vector3 lastPosition = waitingQueue.GetFrontPosition();
                    while (positionList.Count > 0)
                    {
                        int shortestDistanceIndex = 0;
                        for (int i = 0; i < positionList.Count; i++)
                        {
                            if (Vector3.Distance(positionList[i], lastPosition) < Vector3.Distance(positionList[shortestDistanceIndex], lastPosition))
                            {
                                shortestDistanceIndex = i;
                            }
                        }
                        positionList2.Add(positionList[shortestDistanceIndex]);
                        lastPosition = positionList[shortestDistanceIndex];
                        positionList.RemoveAt(shortestDistanceIndex);
                    }
                    // The queue's positions are replaced with the rebuilt path, which no longer
                    // holds the removed tile's positions.
                    waitingQueue.SetPositionList(positionList2);
                }

                /// <summary>
                /// Replaces the candidates with the four blocks around the last tile, which is
                /// treated as a 2x2 footprint at x..x+1, y..y+1. The offsets match the entrance
                /// layout in AddWaitingQueue. Earlier tiles get no candidates, so the chain can
                /// only grow from its end.
                /// </summary>
                private void CalculateConnections()
                {
                    this.waitingQueueConnectionList.Clear();
                    if (this.waitingQueueBuildingInfoList.Count >= 1)
                    {
                        // Only the newest tile is used, which is why AddWaitingQueueBuildingInfo
                        // appends before calling here.
                        Park.ParkBuildingInfo.WaitingQueue lastWaitingQueueBuildingInfo = this.waitingQueueBuildingInfoList[this.waitingQueueBuildingInfoList.Count - 1];

                        // Neigbhbour Check : Left
                        MyUtils.PosXY_Int left_1 = lastWaitingQueueBuildingInfo.GetQuadrantPosition() + new MyUtils.PosXY_Int(-1, +0);
                        // Example with the last tile at (4,4): the left block is (3,4),(3,5) next
                        // to the tile and (2,4),(2,5) beyond it.
                        MyUtils.PosXY_Int left_2 = lastWaitingQueueBuildingInfo.GetQuadrantPosition() + new MyUtils.PosXY_Int(-1, +1);
                        MyUtils.PosXY_Int left_3 = lastWaitingQueueBuildingInfo.GetQuadrantPosition() + new MyUtils.PosXY_Int(-2, +0);
                        MyUtils.PosXY_Int left_4 = lastWaitingQueueBuildingInfo.GetQuadrantPosition() + new MyUtils.PosXY_Int(-2, +1);
                        // Neighbour Check : Right
                        MyUtils.PosXY_Int right_1 = lastWaitingQueueBuildingInfo.GetQuadrantPosition() + new MyUtils.PosXY_Int(+2, +0);
                        // Right begins two columns over because the tile covers columns x and x+1.
                        // With (4,4) the block is (6,4),(6,5),(7,4),(7,5).
                        MyUtils.PosXY_Int right_2 = lastWaitingQueueBuildingInfo.GetQuadrantPosition() + new MyUtils.PosXY_Int(+2, +1);
                        MyUtils.PosXY_Int right_3 = lastWaitingQueueBuildingInfo.GetQuadrantPosition() + new MyUtils.PosXY_Int(+3, +0);
                        MyUtils.PosXY_Int right_4 = lastWaitingQueueBuildingInfo.GetQuadrantPosition() + new MyUtils.PosXY_Int(+3, +1);
                        // Neigbhbour Check : Up
                        MyUtils.PosXY_Int up_1 = lastWaitingQueueBuildingInfo.GetQuadrantPosition() + new MyUtils.PosXY_Int(+0, +2);
                        // Up begins two rows over because the tile covers rows y and y+1. With
                        // (4,4) the block is (4,6),(5,6),(4,7),(5,7).
                        MyUtils.PosXY_Int up_2 = lastWaitingQueueBuildingInfo.GetQuadrantPosition() + new MyUtils.PosXY_Int(+1, +2);
                        MyUtils.PosXY_Int up_3 = lastWaitingQueueBuildingInfo.GetQuadrantPosition() + new MyUtils.PosXY_Int(+0, +3);
                        MyUtils.PosXY_Int up_4 = lastWaitingQueueBuildingInfo.GetQuadrantPosition() + new MyUtils.PosXY_Int(+1, +3);
                        // Neigbhbour Check : Down
                        MyUtils.PosXY_Int down_1 = lastWaitingQueueBuildingInfo.GetQuadrantPosition() + new MyUtils.PosXY_Int(+0, -1);
                        MyUtils.PosXY_Int down_2 = lastWaitingQueueBuildingInfo.GetQuadrantPosition() + new MyUtils.PosXY_Int(+1, -1);
                        MyUtils.PosXY_Int down_3 = lastWaitingQueueBuildingInfo.GetQuadrantPosition() + new MyUtils.PosXY_Int(+0, -2);
                        MyUtils.PosXY_Int down_4 = lastWaitingQueueBuildingInfo.GetQuadrantPosition() + new MyUtils.PosXY_Int(+1, -2);

                        // These flags start true and are not changed in this method. All four
                        // candidates are therefore added whether or not their quadrants are free.
                        // The visuals check free space when drawing.
                        bool leftValid = true,
                            rightValid = true,
                            upValid = true,
                            downValid = true;

                        if (upValid)
                        {
                            // The constructor gets no entrance positions, so each candidate's
                            // entrance positions become its own position_1 and position_2.
                            AddWaitingQueueConnection(new WaitingQueueConnection(up_1, up_2, up_3, up_4));
                        }
                        if (downValid)
                        {
                            AddWaitingQueueConnection(new WaitingQueueConnection(down_1, down_2, down_3, down_4));
                        }
                        if (leftValid)
                        {
                            AddWaitingQueueConnection(new WaitingQueueConnection(left_1, left_2, left_3, left_4));
                        }
                        if (rightValid)
                        {
                            AddWaitingQueueConnection(new WaitingQueueConnection(right_1, right_2, right_3, right_4));
                        }
                    }
                }

                private SaveObject GetSaveObject()
                {
                    return new SaveObject
                    {

                    };
                }

                [Serializable]
                private struct SaveObject
                {
                    /// <summary>
                    /// Like the manager's SaveObject, these public fields are what JsonUtility
                    /// writes and reads for a group.
                    /// </summary>
                    public Vector3 entrancePosition;
                    public Vector3 exitPosition;
                    public string itemSlotContainerSave;
                }

                public string Save()
                {
                    // JsonUtility.ToJson serialises the struct that GetSaveObject builds, using
                    // only its public fields.
                    return JsonUtility.ToJson(GetSaveObject());
                }

                public void Load(string saveJson)
                {
                    SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                }
            }
        }

        /// <summary>
        /// Draws markers at the places where a queue tile could go next. It keeps the sprites it
        /// created, so each refresh can destroy them before drawing new ones.
        /// </summary>
        public class WaitingQueueConnectionVisuals
        {
            private List<CodeMonkey.Utils.World_Sprite> worldSpriteList;
            private bool visible;

            /// <summary>
            /// The handler is attached to the given manager's event, while the refresh reads the
            /// static Park.waitingQueueManager. The two should be the same instance for the event
            /// to match the data drawn.
            /// </summary>
            public WaitingQueueConnectionVisuals(Park.WaitingQueueManager waitingQueueManager)
            {
                this.worldSpriteList = new List<CodeMonkey.Utils.World_Sprite>();
                this.visible = false;
                waitingQueueManager.OnWaitingQueueBuildingInfoAdded += WaitingQueueManager_OnWaitingQueueBuildingInfoAdded;
            }

            /// <summary>
            /// Every tile addition the manager reports triggers a redraw. When hidden, this only
            /// clears the sprites.
            /// </summary>
            private void WaitingQueueManager_OnWaitingQueueBuildingInfoAdded(object sender, EventArgs e)
            {
                RefreshConnectionVisuals();
            }

            /// <summary>
            /// Show and Hide set the flag before refreshing, because RefreshConnectionVisuals reads
            /// the flag to decide whether to draw.
            /// </summary>
            public void Show()
            {
                this.visible = true;
                RefreshConnectionVisuals();
            }

            public void Hide()
            {
                this.visible = false;
                RefreshConnectionVisuals();
            }

            /// <summary>
            /// Always destroys and forgets every existing sprite first. Calling it while hidden
            /// therefore leaves nothing drawn, and calling it while shown never draws a marker
            /// twice.
            /// </summary>
            private void RefreshConnectionVisuals()
            {
                foreach (CodeMonkey.Utils.World_Sprite worldSprite in this.worldSpriteList)
                {
                    worldSprite.DestroySelf();
                }
                this.worldSpriteList.Clear();

                if (this.visible)
                {
                    List<Park.WaitingQueueManager.WaitingQueueConnectionGroup> waitingQueueConnectionGroupList = Park.waitingQueueManager.GetWaitingQueueConnectionGroupList();
                    foreach (Park.WaitingQueueManager.WaitingQueueConnectionGroup waitingQueueConnectionGroup in waitingQueueConnectionGroupList)
                    {
                        // For a group with no tiles this yields the entrance's starting
                        // connection, so a fresh queue shows where its first tile can go.
                        List<Park.WaitingQueueManager.WaitingQueueConnection> waitingQueueConnectionList = waitingQueueConnectionGroup.GetWaitingQueueConnectionList();
                        foreach (Park.WaitingQueueManager.WaitingQueueConnection waitingQueueConnection in waitingQueueConnectionList)
                        {
                            // The space check covers all four quadrants of the block, even though
                            // the marker is drawn on the near pair only.
                            List<MyUtils.PosXY_Int> spaceCheckPositionList = waitingQueueConnection.GetDoubleSizePositionList();

                            // All valid and empty
                            bool canSpawn = true;
                            foreach (MyUtils.PosXY_Int position in spaceCheckPositionList)
                            {
                                // Each quadrant is tested alone, with size 1x1. The first quadrant
                                // that fails stops the check and skips this connection.
                                if (!Park.buildingManager.IsValidAndEmptyWithSize(position, new MyUtils.PosXY_Int(1, 1)))
                                {
                                    canSpawn = false;
                                    break;
                                }
                            }

                            if (canSpawn)
                            {
                                // One 2.5-unit yellow sprite is placed at the world position of
                                // each near-pair quadrant. The other arguments are fixed values
                                // shared by both sprites.
                                this.worldSpriteList.Add(
                                    CodeMonkey.Utils.World_Sprite.Create(
                                        Park.buildingManager.GetBaseBuildingQuadrantSystem().GetWorldPositionFromQuadrant(waitingQueueConnection.position_1),
                                        Vector3.one * 2.5f, Color.yellow,
                                        1000
                                    )
                                );
                                this.worldSpriteList.Add(
                                    CodeMonkey.Utils.World_Sprite.Create(
                                        Park.buildingManager.GetBaseBuildingQuadrantSystem().GetWorldPositionFromQuadrant(waitingQueueConnection.position_2),
                                        Vector3.one * 2.5f, Color.yellow,
                                        1000
                                    )
                                );
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A generic park building that fills a rectangle of quadrantSize on the grid. Its
        /// walkability comes from its ParkBuildingInfo. It is always set up facing Right.
        /// </summary>
        public class ParkBuildingObject : BuildingObject
        {
            [Serializable]
            private struct SaveObject
            {
                public string type;
                public BaseSaveObject baseSaveObject;
            }

            private ParkBuildingInfo parkBuildingInfo;
            private MyUtils.PosXY_Int quadrantSize;

            public ParkBuildingObject(
                BuildingQuadrantSystem buildingQuadrantSystem,
                V_IPathfinding pathfinding,
                Vector3 worldPosition,
                ParkBuildingInfo parkBuildingInfo,
                MyUtils.PosXY_Int quadrantSize
            )
            {
                // Setup receives the quadrant computed from the world position. AddObjectWithSize
                // and the walkability loop below read quadrantPosition, so Setup has to run before
                // them.
                Setup(buildingQuadrantSystem, buildingQuadrantSystem.GetQuadrantPositionFromWorld(worldPosition), worldPosition, BuildingObject.Dir.Right);
                this.parkBuildingInfo = parkBuildingInfo;
                this.quadrantSize = quadrantSize;

                // The building fills its full quadrantSize on the grid, and walkability is set
                // on every quadrant it covers.
                buildingQuadrantSystem.AddObjectWithSize(quadrantPosition, this, quadrantSize);
                // Walkability is set on every covered quadrant. Example: size (2,3) at quadrant
                // (5,5) sets cells x 5..6, y 5..7, six in total, each to the building info's
                // walkable value.
                for (int x = 0; x < quadrantSize.x; x++)
                {
                    for (int y = 0; y < quadrantSize.y; y++)
                    {
                        pathfinding.SetWalkable(quadrantPosition.x + x, quadrantPosition.y + y, parkBuildingInfo.GetIsWalkable());
                    }
                }
            }

            public override BuildingObject.Type GetBuildingObjectType()
            {
                // The type reported is None, and not one of the specific kinds the wall and
                // entrance report.
                return BuildingObject.Type.None;
            }

            public ParkBuildingInfo GetParkBuildingInfo()
            {
                return this.parkBuildingInfo;
            }

            /// <summary>
            /// The size comes from the constructor argument, not from the grid info. The grid info
            /// below is always a single cell.
            /// </summary>
            public override MyUtils.PosXY_Int GetSize()
            {
                return this.quadrantSize;
            }

            public override int[,] GetGridInfo()
            {
                return GetGridInfo_Static(this.dir);
            }

            public override int[,] GetGridInfo(BuildingObject.Dir dir)
            {
                return GetGridInfo_Static(dir);
            }

            public static int[,] GetGridInfo_Static(BuildingObject.Dir dir)
            {
                // The base grid is one occupied cell. It is Y-inverted, then rotated by dir, the
                // same steps the wall uses.
                int[,] baseArray = InvertGridY(new int[,] { { 1 } });
                return RotateGrid(baseArray, dir);
            }

            private SaveObject GetSaveObject()
            {
                // The type field stores the runtime class name next to the base data, so a loader
                // can tell what kind of object the JSON describes.
                return new SaveObject
                {
                    type = GetType().Name,
                    baseSaveObject = GetBaseSaveObject()
                };
            }

            public override string Save()
            {
                return JsonUtility.ToJson(GetSaveObject());
            }

            /// <summary>
            /// Rebuilds from the saved world position alone, with a null building info and a fixed
            /// 1x1 size. The saved type string and objectReferences are not read here.
            /// </summary>
            public static ParkBuildingObject Load(string saveJson, BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, ObjectReferences objectReferences)
            {
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);

                ParkBuildingObject parkBuildingObject = new ParkBuildingObject(
                    buildingQuadrantSystem, pathfinding, saveObject.baseSaveObject.worldPosition, null,
                    new MyUtils.PosXY_Int(1, 1)
                );

                return parkBuildingObject;
            }
        }

        /// <summary>
        /// A quadrant grid of BuildingSingle cells holding BuildingObjects, with helpers for
        /// placing walls. Each wall registers itself on construction, and the callback hands it to
        /// the caller.
        /// </summary>
        public class BuildingQuadrantSystem : QuadrantSystem<BuildingSingle, BuildingObject>
        {
            public BuildingQuadrantSystem(float quadrantSize, Vector3 minXY, Vector3 maxXY) : base(quadrantSize, minXY, maxXY) { }

            /// <summary>
            /// The quadrant overload converts to a world position and defers to the world-position
            /// overload, so both overloads build walls the same way.
            /// </summary>
            public void AddWall(int x, int y, V_IPathfinding pathfinding, Action<WallBuildingObject> AddWallBuildingObject)
            {
                AddWall(GetWorldPositionFromQuadrant(x, y), pathfinding, AddWallBuildingObject);
            }

            public void AddWall(Vector3 worldPosition, V_IPathfinding pathfinding, Action<WallBuildingObject> AddWallBuildingObject)
            {
                // Creating the wall already adds it to the grid and blocks pathfinding. The
                // callback only lets the caller track the new object.
                AddWallBuildingObject(new WallBuildingObject(this, pathfinding, worldPosition));
            }

            public void AddWallMultiple(int x, int y, int width, int height, V_IPathfinding pathfinding, Action<WallBuildingObject> AddWallBuildingObject)
            {
                AddWallMultiple(GetWorldPositionFromQuadrant(x, y), width, height, pathfinding, AddWallBuildingObject);
            }

            /// <summary>
            /// Places width x height walls on a grid of steps, one quadrant size apart, starting at
            /// worldPosition, with z left at 0. Example: quadrant size 5, width 2, height 1 places
            /// walls at worldPosition and worldPosition + (5,0,0). A width or height of 0 places
            /// none.
            /// </summary>
            public void AddWallMultiple(Vector3 worldPosition, int width, int height, V_IPathfinding pathfinding, Action<WallBuildingObject> AddWallBuildingObject)
            {
                for (int x = 0; x < width; x++)
                {
                    for (int y = 0; y < height; y++)
                    {
                        AddWall(worldPosition + new Vector3(x * GetQuadrantSize(), y * GetQuadrantSize()), pathfinding, AddWallBuildingObject);
                    }
                }
            }
        }

        /// <summary>
        /// One quadrant cell of the building grid, adding debug drawing and cleanup of its held
        /// object.
        /// </summary>
        public class BuildingSingle : QuadrantSystemSingle<BuildingObject>
        {
            public void DebugPrintNotEmptyQuadrant()
            {
                // Registers an updater callback that draws this quadrant in cyan on each call
                // while it holds an object. The emptiness check happens inside the callback, so
                // the drawing follows later changes.
                V_Object.CreateDebugUpdater((float deltaTime) =>
                {
                    if (!IsEmpty()) Debug_DrawQuadrant(Color.cyan);
                });
            }

            public void DebugPrintNotValidQuadrant()
            {
                // Same pattern as above, drawing in red whenever the quadrant reports itself
                // invalid at the time of the call.
                V_Object.CreateDebugUpdater((float deltaTime) =>
                {
                    if (!IsValid()) Debug_DrawQuadrant(Color.red);
                });
            }

            /// <summary>
            /// Lets the held object clean itself up before the base class clears the cell. The null
            /// check makes removal from an empty quadrant skip straight to the base call.
            /// </summary>
            public override void RemoveObject()
            {
                if (GetObject() != null)
                {
                    GetObject().RemoveObject();
                }
                base.RemoveObject();
            }
        }

        /// <summary>
        /// A one-quadrant obstacle: it occupies its cell on the grid and marks that cell
        /// unwalkable. It always faces Right.
        /// </summary>
        public class WallBuildingObject : BuildingObject
        {
            public WallBuildingObject(BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, Vector3 worldPosition)
            {
                // WorldPosition is assigned directly and is also passed to Setup along with the
                // quadrant computed from it.
                this.worldPosition = worldPosition;
                Setup(buildingQuadrantSystem, buildingQuadrantSystem.GetQuadrantPositionFromWorld(worldPosition), worldPosition, BuildingObject.Dir.Right);

                // AddObject places only this single quadrant, unlike the park building, which uses
                // AddObjectWithSize.
                buildingQuadrantSystem.AddObject(quadrantPosition, this);
                // The wall's one quadrant is made unwalkable, so paths route around it.
                pathfinding.SetWalkable(quadrantPosition.x, quadrantPosition.y, false);
            }

            public override BuildingObject.Type GetBuildingObjectType()
            {
                return BuildingObject.Type.Wall;
            }

            public override int[,] GetGridInfo()
            {
                return GetGridInfo_Static(this.dir);
            }

            public override int[,] GetGridInfo(BuildingObject.Dir dir)
            {
                return GetGridInfo_Static(dir);
            }

            public static int[,] GetGridInfo_Static(BuildingObject.Dir dir)
            {
                // Same single-cell grid as ParkBuildingObject: Y-inverted, then rotated by dir.
                int[,] baseArray = InvertGridY(new int[,] { { 1 } });
                return RotateGrid(baseArray, dir);
            }

            private SaveObject GetSaveObject()
            {
                // Stores the runtime class name alongside the base data, the same layout
                // ParkBuildingObject uses.
                return new SaveObject
                {
                    type = GetType().Name,
                    baseSaveObject = GetBaseSaveObject()
                };
            }

            [Serializable]
            private struct SaveObject
            {
                public string type;
                public BaseSaveObject baseSaveObject;
            }

            public override string Save()
            {
                // JsonUtility.ToJson writes the type name and base data that GetSaveObject
                // collects.
                return JsonUtility.ToJson(GetSaveObject());
            }

            public static WallBuildingObject Load(string saveJson, BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding)
            {
                // Only the saved world position is used. Rebuilding through the constructor
                // registers the wall on the grid and blocks its cell again.
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);

                return new WallBuildingObject(
                    buildingQuadrantSystem, pathfinding, saveObject.baseSaveObject.worldPosition
                );
            }
        }

        public partial class EntranceBuildingObject : BuildingObject
        {
            /// <summary>
            /// An entrance whose footprint comes from its rotated grid info, so the occupied size
            /// follows dir.
            /// </summary>
            public EntranceBuildingObject(BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, Vector3 worldPosition, BuildingObject.Dir dir)
            {
                // Setup runs first because the lines after it read quadrantPosition.
                Setup(buildingQuadrantSystem, buildingQuadrantSystem.GetQuadrantPositionFromWorld(worldPosition), worldPosition, dir);

                int[,] gridInfo = GetGridInfo(dir);
                // The grid size is derived from the rotated grid, so a rotated entrance can cover
                // a different width and height.
                buildingQuadrantSystem.AddObjectWithSize(quadrantPosition, this, BuildingObject.GetSize(gridInfo));
                // ApplyPathfindingWalls gets a freshly allocated array with the grid's dimensions,
                // in which every cell is the int default, and not gridInfo itself.
                BuildingObject.ApplyPathfindingWalls(pathfinding, quadrantPosition, new int[gridInfo.GetLength(0), gridInfo.GetLength(1)]);
            }

            public override BuildingObject.Type GetBuildingObjectType()
            {
                // The type reported is Entrance, which lets callers tell entrances from walls and
                // plain park buildings.
                return BuildingObject.Type.Entrance;
            }

            public Vector3 GetEntrancePosition()
            {
                // The average position is taken over the entrance grid rotated by the current dir,
                // so the result moves with the entrance's facing. It is then scaled by 5 and added
                // to worldPosition.
                Vector3 avgGridPosition = BuildingObject.GetAverageGridPositionWithInt(GetGridInfo_Static(this.dir), 2);
                return this.worldPosition + 5f * avgGridPosition;
            }
        }
    }
}
