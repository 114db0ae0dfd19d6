/*
 * A* search over road tiles. FindPath keeps an open list and a closed set of PathNode objects and
 * expands the lowest-F node each step. Neighbours are built fresh from the four orthogonal road
 * positions, so nodes are matched by Position rather than by reference. Costs are straight-line
 * distance times 100, so one tile step costs 100. When the end position is reached, CalculatePath
 * follows Parent links back to the start; if the open list empties or hits the size caps, null is
 * returned.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// A node/tile in the path that the pathfinding algorithm (A*) calculates
/// </summary>
public class PathNode
{
    public Vector3Int Position { get; private set; } // Position of this node in the world

    public int GCost { get; set; } // Distance cost to move from starting node to this node
    public int HCost { get; set; } // Distance cost to move from this node to ending node

    public int FCost { get; private set; } // Sum of G cost and H cost

    public PathNode Parent { get; set; } // Previous PathNode that the heuristic thought was best to get to this one

    public int CalculateFCost()
    {
        FCost = GCost + HCost;

        return FCost;
    }

    public PathNode(Vector3Int position)
    {
        Position = position;
        // int.MaxValue makes any real path cost compare lower in FindPath's relaxation check, so a
        // freshly created node always accepts its first parent.
        GCost = int.MaxValue; // Long distance obviously
        HCost = 0;
        
        CalculateFCost();

        Parent = null; // No parent
    }
}

public static class Pathfinder
{
    public static List<PathNode> FindPath(Vector3Int startPos, Vector3Int endPos)
    {
        PathNode startNode = new PathNode(startPos);
        PathNode endNode = new PathNode(endPos);
        
        List<PathNode> openList = new List<PathNode> { startNode };
        HashSet<PathNode> closedList = new HashSet<PathNode>();
        
        // GCost is seeded with the straight-line distance to the end rather than 0, and every
        // later G cost is built on top of this value.
        startNode.GCost = CalculateDistanceCost(startNode, endNode);
        startNode.HCost = CalculateDistanceCost(startNode, endNode);
        startNode.CalculateFCost();

        while (openList.Count > 0)
        {
            // Once the open list holds 50 nodes or the closed set holds 10000, the loop breaks and
            // falls through to return null.
            if (openList.Count >= 50 || closedList.Count >= 10000) // If the A* Pathfinding algorithm causes the lists to get too large, return error case so it doesn't freeze the game
            {
                Debug.LogWarning($"WARNING: Broke from A* FindPath due to excessively large lists. Start Node Position: {startNode.Position}, End Node Position: {endNode.Position}, Is there an implementation bug?");

                break;
            }

            PathNode currentNode = GetLowestFCostNode(openList);
            if (currentNode.Position == endNode.Position)
            {
                // Found final node
                return CalculatePath(currentNode);
            }

            openList.Remove(currentNode);
            closedList.Add(currentNode);

            foreach (PathNode neighbourNode in GetNeighbouringNodes(currentNode))
            {
                // Neighbour nodes are new objects each time, so membership is tested by Position
                // with a linear scan; a reference-based HashSet lookup would never match.
                if (closedList.Any(x => x.Position == neighbourNode.Position)) continue;

                int tempGCost = currentNode.GCost + CalculateDistanceCost(currentNode, neighbourNode);
                // With no open node at this position, the comparison uses the neighbour's own
                // GCost of int.MaxValue, so new positions always pass. Example: current G 300 plus
                // a 100 step gives 400, which is less than int.MaxValue.
                if (tempGCost < (openList.Find(x => x.Position == neighbourNode.Position)?.GCost ?? neighbourNode.GCost))
                {
                    neighbourNode.Parent = currentNode;
                    neighbourNode.GCost = tempGCost;
                    neighbourNode.HCost = CalculateDistanceCost(neighbourNode, endNode);
                    neighbourNode.CalculateFCost();

                    // An existing open entry is overwritten so the open list keeps one node per
                    // position.
                    int neighbourIndexInOpenList = openList.FindIndex(x => x.Position == neighbourNode.Position);
                    if (neighbourIndexInOpenList == -1)
                    {
                        // Couldn't find index
                        openList.Add(neighbourNode);
                    }
                    else
                    {
                        // Found index
                        openList[neighbourIndexInOpenList] = neighbourNode;
                    }
                }
            }
        }

        return null; // No path found
    }

    /// <summary>
    /// Parent links run from the end back to the start node, whose Parent is null; reversing the
    /// list puts the start first and the end last.
    /// </summary>
    private static List<PathNode> CalculatePath(PathNode endNode)
    {
        List<PathNode> path = new List<PathNode>() { endNode };
        PathNode currentNode = endNode;
        while (currentNode.Parent != null)
        {
            path.Add(currentNode.Parent);
            currentNode = currentNode.Parent;
        }

        path.Reverse();

        return path;
    }

    private static List<PathNode> GetNeighbouringNodes(PathNode parentNode)
    {
        Vector3Int leftPos = new Vector3Int(parentNode.Position.x - 1, parentNode.Position.y, parentNode.Position.z);
        Vector3Int rightPos = new Vector3Int(parentNode.Position.x + 1, parentNode.Position.y, parentNode.Position.z);
        Vector3Int upPos = new Vector3Int(parentNode.Position.x, parentNode.Position.y + 1, parentNode.Position.z);
        Vector3Int downPos = new Vector3Int(parentNode.Position.x, parentNode.Position.y - 1, parentNode.Position.z);

        List<Vector3Int> possibleNeighbours = new List<Vector3Int> { leftPos, rightPos, upPos, downPos };

        List<PathNode> neighbourNodes = new List<PathNode>();

        foreach (Vector3Int position in possibleNeighbours)
        {
            // Only tiles in the road positions collection become neighbours; z is carried over
            // unchanged.
            if (GameController.Instance.LSystem.Drawer.RoadPositions.Contains(position))
            {
                neighbourNodes.Add(new PathNode(position));
            }
        }

        return neighbourNodes;
    }

    private static int CalculateDistanceCost(PathNode startNode, PathNode endNode)
    {
        // Example: (0,0) to (1,1) has magnitude about 1.414, giving 141; an orthogonal step gives
        // 100.
        return System.Convert.ToInt32((startNode.Position - endNode.Position).magnitude * 100);
    }

    private static PathNode GetLowestFCostNode(List<PathNode> nodes)
    {
        // nodes[0] requires a non-empty list, which FindPath's loop condition guarantees; on equal
        // F costs the earliest node is kept.
        PathNode bestNode = nodes[0];

        for (int i = 1; i < nodes.Count; i++)
        {
            if (nodes[i].FCost < bestNode.FCost)
            {
                bestNode = nodes[i];
            }
        }

        return bestNode;
    }
}
