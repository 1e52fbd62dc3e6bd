/*
 * Describes a room tokens can spawn in: matches scene names against shortName, picks a spawn zone
 * by weight, and collects child zones and their weights.
 */
using UnityEngine;

public class SpawnableTokenRoom : MonoBehaviour
{
    [Tooltip("Excluding prefixes, like PIZ_Episode1_. Matches room names in Nav Mesh scene.")]
    public string shortName; // Excluding episode and level prefixes.
    public TokenSpawnZone[] Spawns;

    public bool doesLongNameMatch(string longName)
    {
        // Drops everything up to the first underscore twice, so PIZ_Episode1_Kitchen becomes
        // Kitchen; a name with no underscore is unchanged.
        longName = longName[(longName.IndexOf('_') + 1)..];
        longName = longName[(longName.IndexOf('_') + 1)..];
        return longName == shortName;
    }

    public TokenSpawnZone getSpawnZone()
    {
        if (Spawns == null || Spawns.Length < 1)
        {
            Log.Warning("No spawn points set for room");
            return null;
        }
        // Walks a running total of weights until it passes the selector: weights 0.25 and 0.75
        // with selector 0.6 pick the second zone; the last zone is the fallback.
        float selector = UnityEngine.Random.Range(0f, 1f);
        float accounted = 0f;
        for (int i = 0; i < Spawns.Length; i++)
        {
            accounted += Spawns[i].weight;
            if (selector < accounted)
            {
                return Spawns[i];
            }
        }
        return Spawns[Spawns.Length - 1];
    }

    public void Initialize()
    {
        // Every child must carry a TokenSpawnZone; each zone then gets the total area of all
        // children.
        Spawns = new TokenSpawnZone[transform.childCount];

        float spawnAreaTotal = 0;

        for (int i = 0; i < Spawns.Length; i++)
        {
            Spawns[i] = transform.GetChild(i).GetComponent<TokenSpawnZone>();
            spawnAreaTotal += Spawns[i].GetArea();
        }

        for (int i = 0; i < Spawns.Length; i++)
        {
            Spawns[i].SetWeight(spawnAreaTotal);
        }
    }
}
