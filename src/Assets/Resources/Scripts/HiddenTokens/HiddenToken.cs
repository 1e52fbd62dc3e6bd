/*
 * A token whose Interactable child is shown only while it is spawned and the active scene matches
 * its room. hide asks the manager for a free room and a point in it, registers itself and
 * refreshes visibility; find hides it and gives the room back.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class HiddenToken : MonoBehaviour
{
    [SerializeField] private HiddenTokensManager Manager;
    [SerializeField] public SpawnableTokenRoom Room; // The place this token can be spawned.
    public GameObject Interactable;
    public bool isSpawned;

    public void Awake()
    {
        Interactable.SetActive(false);
        // Visibility is rechecked on every scene load; OnDestroy removes this handler so a
        // destroyed token is not called.
        SceneManager.sceneLoaded += CheckActiveSelf;
    }
    public void OnDestroy()
    {
        SceneManager.sceneLoaded -= CheckActiveSelf;
    }

    public void CheckActiveSelf(Scene newScene, LoadSceneMode mode)
    {
        if (!isSpawned || !Room.doesLongNameMatch(newScene.name))
        {
            if (Interactable.activeSelf)
            {
                Interactable.SetActive(false);
            }
        }
        else if (!Interactable.activeSelf)
        {
            Interactable.SetActive(true);
        }
    }

    public void CheckActiveSelf()
    {
        // The handler never reads the load mode, only the scene name.
        CheckActiveSelf(SceneManager.GetActiveScene(), LoadSceneMode.Additive);
    }

    public void hide()
    {
        hideAt(Manager.getRandomRoom(Room));
    }

    public void hideAt(SpawnableTokenRoom room)
    {
        Room = room;
        if (Room == null)
        {
            Log.Warning("No room found for Hidden Token. Not hiding.");
            isSpawned = false;
        }
        else
        {
            isSpawned = true;
        }

        // A null room yields NO_POSITION, so the token is neither moved nor registered, though
        // visibility is still refreshed.
        Vector3 spawnOffset = Manager.getPositionInRoom(Room);
        if (spawnOffset != HiddenTokensManager.NO_POSITION)
        {
            transform.position = spawnOffset;
            Manager.markTokenAsSpawned(this);
        }

        CheckActiveSelf();
    }

    public void find()
    {
        isSpawned = false;
        Interactable.SetActive(false); // This is really just debug and redundancy I think, it gets set in Check Active Self
        Manager.removeTokenFromRoom(this, Room);
        Room = null;
    }


}
