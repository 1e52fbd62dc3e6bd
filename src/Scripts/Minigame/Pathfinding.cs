using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Finds single-source distances with Dijkstra over an adjacency matrix and paths with a
/// breadth-first search over an undirected graph built from that matrix. V must equal the matrix
/// size.
/// </summary>
[Serializable]
public class Pathfinding
 {
    // Number of vertices in the graph
    int V = 9;
    public PathfindingResult result;
    public Graph<int> bfs_graph;

    public Pathfinding(int size)
    {
        this.V = size;
    }

    [Serializable]
    public struct PathfindingResult
    {
        public bool initialized;
        public int src;
        public int[] distance;
        public int[][] path;

        public bool IsSrcIdentical(int src)
        {
            return this.src == src;
        }
    }

    // A utility function to find the vertex with minimum distance value, from the set of vertices not yet included in shortest path tree
    int minDistance(int[] dist, bool[] sptSet)
    {
        // Initialize min value
        int min = int.MaxValue, min_index = -1;

        // Because of <=, ties go to the highest index, and a vertex still at int.MaxValue can be
        // picked.
        for (int v = 0; v < V; v++)
            if (sptSet[v] == false && dist[v] <= min)
            {
                min = dist[v];
                min_index = v;
            }

        return min_index;
    }

    // A utility function to print the constructed distance array
    void printSolution(int[] dist, int n)
    {
        string str = "Vertex     Distance from Source\n";
        for (int i = 0; i < V; i++)
        {
            str += i + " \t\t " + dist[i] + "\n";
        }
        UnityEngine.Debug.Log(str);
    }

    public bool HasResult()
    {
        // A result counts only once DoDoPathfinding has run and stored a non-negative source.
        return result.initialized && result.src >= 0;
    }

    // Funtion that implements Dijkstra's single source shortest path algorithm for a graph represented using adjacency matrix representation
    public PathfindingResult DoPathfinding(int[,] graph, int src)
    {
        int[] dist = new int[V]; // The output array.  dist[i] will hold the shortest distance from src to i

        bool[] sptSet = new bool[V]; // sptSet[i] will be true if vertex i is included in shortest path tree or shortest distance from src to i is finalized
        int i;

        // Initialize all distances as INFINITE and stpSet[] as false
        for (i = 0; i < V; i++)
        {
            // int.MaxValue marks a vertex as not yet reached. Relaxation skips such vertices, so
            // dist[u] + weight never adds to int.MaxValue. A zero matrix entry means there is no
            // edge.
            dist[i] = int.MaxValue;
            sptSet[i] = false;
        }

        // Distance of source vertex from itself is always 0
        dist[src] = 0;

        // Find shortest path for all vertices
        for (int count = 0; count < V - 1; count++)
        {
            // Pick the minimum distance vertex from the set of vertices not yet processed. u is always equal to src in first iteration.
            int u = minDistance(dist, sptSet);

            // Mark the picked vertex as processed
            sptSet[u] = true;

            // Update dist value of the adjacent vertices of the picked vertex.
            for (int v = 0; v < V; v++)
                // Update dist[v] only if is not in sptSet, there is an edge from u to v, and total weight of path from src to v through u is smaller than current value of dist[v]
                if (!sptSet[v] && graph[u, v] != 0 && dist[u] != int.MaxValue && dist[u] + graph[u, v] < dist[v])
                    dist[v] = dist[u] + graph[u, v];
        }

        // The BFS graph is built only on the first call. Later calls reuse it even if they pass a
        // different matrix.
        if (!result.initialized)
        {
            result.initialized = true;
            // Only entries equal to 1 become BFS edges. Other positive weights affect distance but
            // not path.
            var input = GraphInput.CreateFromDijkstraGraph(graph);
            bfs_graph = new Graph<int>(input.vertices, input.edges);
        }

        result.src = src;
        result.distance = dist;
        // path[j] runs from src to j. path[src] is just [src], and a vertex the search never
        // reaches also gets just [src].
        result.path = new int[V][];

        // Shortest path function
        var sp = ShortestPathFunction(bfs_graph, src);
        for (int j = 0; j < result.path.Length; j++)
        {
            result.path[j] = sp(j).ToArray();
        }

        return result;
    }

    public struct GraphInput
    {
        public bool init;
        public int[] vertices;
        public Tuple<int, int>[] edges;

        public static GraphInput CreateFromDijkstraGraph(int[,] graph)
        {
            GraphInput inp = new GraphInput();
            inp.vertices = new int[graph.GetLength(0)];

            List<Tuple<int, int>> edges = new List<Tuple<int, int>>();

            for (int i = 0; i < graph.GetLength(0); i++)
            {
                inp.vertices[i] = i;
                for (int j = 0; j < graph.GetLength(1); j++)
                {
                    if (graph[i, j] == 1)
                    {
                        edges.Add(Tuple.Create(i, j));
                    }
                }
            }
            // init is true only when the matrix has at least one entry equal to 1.
            inp.init = edges.Count > 0;
            inp.edges = edges.ToArray();
            return inp;
        }
    }

    [Serializable]
    public class Graph<T>
    {
        // Using a dictionary to represent an adjacency list
        public Dictionary<T, HashSet<T>> AdjacencyList { get; } = new Dictionary<T, HashSet<T>>();

        public Graph() { }

        public Graph(IEnumerable<T> vertices, IEnumerable<Tuple<T, T>> edges)
        {
            foreach (var vertex in vertices)
            {
                AddVertex(vertex);
            }

            foreach (var edge in edges)
            {
                AddEdge(edge);
            }
        }

        public void AddVertex(T vertex)
        {
            // Re-adding a vertex replaces its neighbour set, which drops its edges. Other vertices
            // still list it.
            AdjacencyList[vertex] = new HashSet<T>();
        }

        public void AddEdge(Tuple<T, T> edge)
        {
            // An edge with an unknown endpoint is silently ignored.
            if (AdjacencyList.ContainsKey(edge.Item1) && AdjacencyList.ContainsKey(edge.Item2))
            {
                AdjacencyList[edge.Item1].Add(edge.Item2);
                AdjacencyList[edge.Item2].Add(edge.Item1); // Since it's an undirected graph
            }
        }
    }



    // The Shortest Path function uses a breadth-first search algorithm
    public Func<T, IEnumerable<T>> ShortestPathFunction<T>(Graph<T> graph, T start)
    {
        // previous will map each visited node to its previous node, so that we can trace our path later on
        var previous = new Dictionary<T, T>();

        // Queue for our breadth-first search
        var queue = new Queue<T>();
        // start is not pre-marked in previous, so it gets an entry through its first neighbour.
        // The path loop below stops on start explicitly for that reason.
        queue.Enqueue(start);

        // While there are nodes left to visit...
        while (queue.Count > 0)
        {
            // dequeue a node...
            var vertex = queue.Dequeue();

            // ... and for each neighbor of that node...
            foreach (var neighbor in graph.AdjacencyList[vertex])
            {
                // if the neighbor wasn't already visited...
                if (!previous.ContainsKey(neighbor))
                {
                    // add it to the dictionary and set node as the previous one
                    previous[neighbor] = vertex;
                    // add neighbor to the queue
                    queue.Enqueue(neighbor);
                }
            }
        }

        // Return a function that returns the shortest path from the given node
        // all the way back to the start node
        return (v) => {
            // With edges 0-1 and 1-2 and start 0, calling this for 2 walks 2, 1, then adds 0 and
            // reverses, giving [0, 1, 2].
            var path = new List<T>();
            // While there is a previous node...
            for (var u = v; !u.Equals(start) && previous.ContainsKey(u); u = previous[u])
            {
                // add the current node to our path...
                path.Add(u);
            }

            // Finally, we need to add the start node...
            path.Add(start);
            // ...and reverse the path to start at the start!
            path.Reverse();
            return path;
        };
    }
}
