/*
 * Holds a weighted graph as node names and per-node distance lists, plus room names. Callers map
 * names to indices and read the distances as a square matrix.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Schema;
using UnityEngine;

[System.Serializable] 
public struct NodeData
{
	public string name;
	public DistanceToNode[] distances;
	
	public NodeData(string name)
	{
		this.name = name;
		this.distances = new DistanceToNode[0];
	}
}

[System.Serializable] 
public struct DistanceToNode
{
	public string name;
	public int value;

	public DistanceToNode(string name)
	{
		this.name = name;
		this.value = 0;
	}
}

[CreateAssetMenu(fileName = "MapPathfinder", menuName = "Scriptable Object/Shortest Path Data")]
public class MapPathfinderDataScript : ScriptableObject
{
    [SerializeField] private string[] m_nodes;
    [SerializeField] private NodeData[] m_levelGraphData;
	[SerializeField] private string[] m_roomNames;

    public string[] GetNodeNames => m_nodes;
    public string[] GetRoomNames => m_roomNames;
	public int NodeCount => m_nodes.Length;

	public int GrabIndex(string name)
	{
		for (int i = 0; i < m_nodes.Length; i++)
		{
			if(m_nodes[i].Equals(name, System.StringComparison.CurrentCultureIgnoreCase))
			{
				return i;
			}
		}

		// No match returns 0, the first node's index; the comparison ignores case.
		return 0;
	}

	public int[,] GrabGraph
	{
		get
		{
			// Row i copies node i's distance values in order, so rows [0,5] and [5,0] give
			// graph[0,1] = 5; missing entries stay 0, and a fresh matrix is built on every read.
			int[,] graph = new int[m_levelGraphData.Length, m_levelGraphData.Length];
			for (int i = 0; i < m_levelGraphData.Length; i++)
			{
				int[] values = m_levelGraphData[i].distances.Select(dat => dat.value).ToArray();
				for (int j = 0; j < values.Length; j++)
				{
					graph[i, j] = values[j];
				}
			}
			return graph;
		}
	}
}
