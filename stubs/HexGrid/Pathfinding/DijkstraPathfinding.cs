// Stand-in for the hex-grid framework's pathfinding (the game's copy is absent; IGraphNode and IPriorityQueue are in
// src): Dijkstra over a graph given as node -> (neighbour -> cost of entering the neighbour).
// A path is the list of nodes entered, in walking order, ending with the destination (the origin is not in it).
using System.Collections.Generic;

public class DijkstraPathfinding
{
    /// <summary>
    /// The cheapest path from originNode to every node it can reach (the origin itself excluded).
    /// </summary>
    public Dictionary<T, List<T>> FindAllPaths<T>(Dictionary<T, Dictionary<T, int>> edges, T originNode) where T : IGraphNode
    {
        Dictionary<T, T> cameFrom = Search(edges, originNode, default(T), false);
        var paths = new Dictionary<T, List<T>>();
        foreach (T node in cameFrom.Keys)
        {
            paths[node] = BuildPath(cameFrom, originNode, node);
        }
        return paths;
    }

    /// <summary>
    /// The cheapest path from originNode to destinationNode; empty when there is none.
    /// </summary>
    public List<T> FindPath<T>(Dictionary<T, Dictionary<T, int>> edges, T originNode, T destinationNode) where T : IGraphNode
    {
        Dictionary<T, T> cameFrom = Search(edges, originNode, destinationNode, true);
        if (!cameFrom.ContainsKey(destinationNode))
        {
            return new List<T>();
        }
        return BuildPath(cameFrom, originNode, destinationNode);
    }

    private Dictionary<T, T> Search<T>(Dictionary<T, Dictionary<T, int>> edges, T originNode, T destinationNode, bool stopAtDestination) where T : IGraphNode
    {
        IPriorityQueue<T> frontier = new HeapPriorityQueue<T>();
        var cameFrom = new Dictionary<T, T>();
        var costSoFar = new Dictionary<T, int>();
        var done = new HashSet<T>();

        frontier.Enqueue(originNode, 0);
        costSoFar[originNode] = 0;

        while (frontier.Count > 0)
        {
            T current = frontier.Dequeue();
            if (!done.Add(current))
            {
                continue;
            }
            if (stopAtDestination && current.Equals(destinationNode))
            {
                break;
            }
            if (!edges.TryGetValue(current, out Dictionary<T, int> neighbours))
            {
                continue;
            }
            foreach (KeyValuePair<T, int> neighbour in neighbours)
            {
                int newCost = costSoFar[current] + neighbour.Value;
                if (!costSoFar.TryGetValue(neighbour.Key, out int oldCost) || newCost < oldCost)
                {
                    costSoFar[neighbour.Key] = newCost;
                    cameFrom[neighbour.Key] = current;
                    frontier.Enqueue(neighbour.Key, newCost);
                }
            }
        }

        cameFrom.Remove(originNode);
        return cameFrom;
    }

    private static List<T> BuildPath<T>(Dictionary<T, T> cameFrom, T originNode, T node)
    {
        var path = new List<T>();
        T current = node;
        while (!current.Equals(originNode))
        {
            path.Add(current);
            current = cameFrom[current];
        }
        path.Reverse();
        return path;
    }
}
