/*
 * Answers whether one scene can be reached from another through a serialized map of scene
 * connections, using a depth-first search over each scene's list of neighbours.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu(fileName = "New SceneMap", menuName = "Scriptable Objects/SceneMap")]
public class SceneMap : SingletonSO<SceneMap>
{
    
    [Serializable]
    public class ConnectionsDictionary : SerializableDictionary<string, SceneList> {}

    [Serializable]
    public class SceneList : IEnumerable<string>
    {
        public List<string> List = new List<string>();

        public void Add(string s) => List?.Add(s);

        public IEnumerator<string> GetEnumerator() => ((IEnumerable<string>)List).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => ((IEnumerable)List).GetEnumerator();
    }

    [SerializeField] protected ConnectionsDictionary sceneConnections;

    public static bool ConnectsTo(string origin, string destination)
    {
        if (string.IsNullOrEmpty(origin) || string.IsNullOrEmpty(destination)) return false;

        string currentScene = SceneManager.GetActiveScene().name;
        // The active scene is never a valid destination, even from itself, and it is seeded as
        // visited so paths through it are not followed.
        if (destination == currentScene) return false;
        if (origin == destination) return true;

        if (!Instance || Instance.sceneConnections == null) return false;

        return ConnectsTo(origin, destination, new HashSet<string>{ origin, currentScene });
    }

    protected static bool ConnectsTo(string origin, string destination, HashSet<string> visitedScenes)
    {
        if (!Instance.sceneConnections.TryGetValue(origin, out SceneList first)) return false;

        if (first == null) return false;

        // HashSet.Add returns false for an already visited scene, which stops cycles. Example:
        // with A→[B] and B→[C], ConnectsTo(A, C) misses C in A's list, visits B and finds C there.
        return
            first.Contains(destination) ||
            first.Any(s => visitedScenes.Add(s) && ConnectsTo(s, destination, visitedScenes));
    }
}
