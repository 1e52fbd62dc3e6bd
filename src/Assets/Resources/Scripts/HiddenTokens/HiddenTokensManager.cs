/*
 * Places hidden tokens in level scenes and hands out free rooms to them. On each SceneFader load
 * it destroys itself on the title screen, goes inactive in episode scenes, skips arcade and
 * non-PIZ scenes, and otherwise calls hide on unspawned tokens until enough are out. Rooms are
 * tracked as indices into accessibleRooms so no two tokens share one; Start keeps a single
 * instance alive across loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class HiddenTokensManager : MonoBehaviour
{
    [SerializeField] private HiddenToken[] Tokens;
    public int maxHiddenTokens = 3; // Beginning of the game.
    public string tokenIdentifier = "Token";

    public List<HiddenToken> TokensSpawned = new List<HiddenToken>(); // Valid tokens.
    [SerializeField] private List<SpawnableTokenRoom> accessibleRooms; // Set in Inspector, List all rooms tokens can spawn in.
    /// <summary>
    /// Holds indices into accessibleRooms; getRandomRoom sorts it and relies on it holding no
    /// duplicates.
    /// </summary>
    [SerializeField] private List<int> roomsWithToken = new List<int>(); // Basically all rooms that have spawned tokens already. Can't spawn more than 1 in a room.

    /// <summary>
    /// Sentinel from getPositionInRoom when no point exists; callers compare against it before
    /// moving a token.
    /// </summary>
    public static Vector3 NO_POSITION = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);

    [SerializeField] [Tooltip("Should be close to the floor")] private float spawnHeight = -0.3494999f;

    public void Awake()
    {
        SceneFader.onSceneLoad += hideNecessary;
    }
    public void OnDestroy()
    {
        SceneFader.onSceneLoad -= hideNecessary;
    }

    private int getMaxTokens()
    {
        // On Night1 scenes owned items lower the count with integer division: 25 tickets and
        // nothing else give 3 - 2 = 1; adding a voucher gives -1, clamped to 0. maxHiddenTokens is
        // the upper bound.
        if (SceneFader.CurrentSceneName.StartsWith("PIZ_Night1", StringComparison.Ordinal))
        {
            return Mathf.Clamp(
                3 - (GameSave.Current.GetOwnedAmount("Ticket") / 10) - (GameSave.Current.GetOwnedAmount("Voucher") * 2) - (GameSave.Current.GetOwnedAmount("Game") * 2),
                0,
                maxHiddenTokens
            );
        }
        return maxHiddenTokens;
    }

    private void hideNecessary()
    {
        string sceneName = SceneFader.CurrentSceneName;

        if (SceneFader.CurrentSceneName == "ScreenTitle")
        {
            // Cannot self destruct on awake, but can when scene loads.
            Destroy(this.gameObject);
            return;
        }

        // Only OnDestroy unsubscribes, so while inactive this method still runs on later loads and
        // reactivates the object below.
        if (sceneName.StartsWith("PIZ_Episode", StringComparison.Ordinal))
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);

        // Characters 11 to 16 spelling Arcade mark an arcade room, for example a name beginning
        // PIZ_Night1_Arcade.
        if (sceneName.Length >= 18 && sceneName.Substring(11, 6) == "Arcade")
        {
            // Except Arcade rooms.
            return;
        }

        if (!sceneName.StartsWith("PIZ", StringComparison.Ordinal))
        {
            // Not a level scene, do not attempt to find token rooms.
            return;
        }

        int maxTokens = getMaxTokens();
        // Owned tokens reduce the target: a maximum of 3 with 1 owned leaves 2 to place.
        int amountToGenerate = maxTokens - GameSave.Current.GetOwnedAmount(tokenIdentifier);

        if (amountToGenerate > 0)
        {
            for (int i = 0; i < Tokens.Length; i++)
            {
                // TokensSpawned persists with this object, so tokens placed in earlier scenes
                // count toward the target, and only the first maxTokens entries of Tokens are
                // considered.
                if (TokensSpawned.Count >= amountToGenerate)
                {
                    return;
                }
                if (i >= maxTokens)
                {
                    return;
                }
                if (!Tokens[i].isSpawned)
                {
                    Tokens[i].hide();
                }
            }
        }
    }

    public void debugRespawnAll()
    {
        TokensSpawned = new List<HiddenToken>();
        roomsWithToken = new List<int>();

        for (int i = 0; i < Tokens.Length; i++)
        {
            Tokens[i].isSpawned = false;
        }
        hideNecessary();
    }

    private static GameObject CurrentTokenSpawner;
    private static string SceneSpawnedFrom;
    public void Start()
    {
        // Keep alive to ensure tokens persist throughout episode.
        // Destroy previous immortals, otherwise theyll continuously spawn.

        if (SceneSpawnedFrom != gameObject.scene.name || CurrentTokenSpawner == null)
        {
            if (CurrentTokenSpawner != null)
            {
                Destroy(CurrentTokenSpawner);
            }
            CurrentTokenSpawner = gameObject;
            SceneSpawnedFrom = gameObject.scene.name;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // There should never be more than 1 token manager active.
            Destroy(gameObject);
        }

    }

    public SpawnableTokenRoom getRandomRoom(SpawnableTokenRoom tokenOldRoom)
    {
        if (accessibleRooms == null || accessibleRooms.Count == 0)
        {
            Log.Warning("Hidden Token Manager has no accessible rooms. Set in Inspector.");
            return null;
        }

        if (SingletonMB<LocationManager>.Instance == null)
        {
            Log.Warning("Location Manager singleton is not set.");
            return null;
        }

        // Picks among free slots, then shifts past occupied indices in ascending order: with 5
        // rooms and {1, 3} occupied, Range(0, 3) gives 0, 1 or 2, mapping to rooms 0, 2 and 4.
        // With every room taken the index runs past the list and the indexer throws.
        int index = UnityEngine.Random.Range(0, accessibleRooms.Count - roomsWithToken.Count);
        roomsWithToken.Sort();
        foreach (int occupied in roomsWithToken)
        {
            if (index >= occupied)
            {
                index++;
            }
        }
        roomsWithToken.Add(index);
        return accessibleRooms[index];
    }

    public Vector3 getPositionInRoom(SpawnableTokenRoom Room)
    {
        if (Room == null)
        {
            Log.Warning("Given token room was null.");
            return NO_POSITION;
        }
        if (Room.Spawns == null || Room.Spawns.Length == 0)
        {
            Log.Warning("Given token room doesn't have spawn points set.");
            return NO_POSITION;
        }
        // The zone supplies x and z; y becomes spawnHeight.
        Vector3 randomPosition = Room.getSpawnZone().getPoint();
        return new Vector3(randomPosition.x, spawnHeight, randomPosition.z);
    }

    public void roomNoToken(SpawnableTokenRoom room)
    {
        // An unknown or null room gives -1, which Remove does not find, so nothing changes.
        int indexOfRoom = accessibleRooms.IndexOf(room);
        roomsWithToken.Remove(indexOfRoom);
    }

    public void removeTokenFromRoom(HiddenToken T, SpawnableTokenRoom R)
    {
        TokensSpawned.Remove(T);
        roomNoToken(R);
    }

    public void markTokenAsSpawned(HiddenToken token)
    {
        TokensSpawned.Add(token);
    }



}
