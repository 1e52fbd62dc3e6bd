/*
 * Runs a scripted mini-game scene. On Start it puts a copy of the child prefab under each child of
 * the spawn holder and adds the party-room cinematic to the startCinematics delegate. The
 * cinematic is a timed coroutine that walks the player with LeanTween, reveals the party-room
 * children one by one and removes itself from the delegate. It then cuts and zooms the camera
 * before showing the glitch and the game-over screen, and it needs at least two Vanessa positions
 * and three camera positions.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;




public class LeadThemMiniGameMamager : SingletonMB<LeadThemMiniGameMamager>
{

    [SerializeField] private GameObject child;
    [SerializeField] private GameObject childSpawnPositionHolder;
    [SerializeField] private GameObject PartyRoom_childSpawnPositionHolder;

    public GameObject GoldenFreddy;

    [SerializeField] private Vector2 RoomTransitionDisplacement;

    [SerializeField] private Transform[] VanessaCinematicPositions;
    [SerializeField] private Transform[] CameraCinematicPositions;

    [SerializeField] private GameObject gameOverGlitch = null;
    [SerializeField] private GameObject gameOverText = null;
    [SerializeField] private GameObject instructionText = null;
    [SerializeField] private GameObject gameOverScreen = null;
    public GameCinematicCalls startCinematics;
    

    public delegate IEnumerator GameCinematicCalls();

    [HideInInspector]
    public int childCounter;
    public TMP_Text childCounterText;
    public GameObject blockedDoor;
    public GameObject player;
    public GuardDutyMinigamePlayerBehaviour PlayerMinigameController;



    [SerializeField] UnityEvent onPartyRoomChildSpawn;
    [SerializeField] UnityEvent onMentalBreak;
    [SerializeField] UnityEvent onGameOver;

    private void Start()
    {
        startCinematics += StartPartyRoomCinematics;
        SpawnChildren();
    }

    private void SpawnChildren()
    {
        // The loop variable shadows the child field, so this.child names the prefab and
        // child.transform the spawn point; each copy is parented to its spawn point.
        foreach (Transform child in childSpawnPositionHolder.transform)
        {
            Instantiate(this.child, child.transform.position, Quaternion.identity, child.transform);
        }
    }

    public void DoZoneTransition(GameObject triggeredWall, Vector2 triggerdir)
    {
        // Moves the camera one room step along the trigger direction, e.g. direction (1, 0) with
        // displacement (18, 10) adds 18 to x. The added vector has z 0, so depth is unchanged.
        Camera.main.transform.position += new Vector3(triggerdir.x * RoomTransitionDisplacement.x, triggerdir.y * RoomTransitionDisplacement.y);
    }

    public IEnumerator StartPartyRoomCinematics()
    {

        childCounterText.transform.parent.gameObject.SetActive(false);


        SpriteRenderer sr = player.GetComponent<SpriteRenderer>();
        Animator anim = player.GetComponent<Animator>();

        sr.flipX = true;
        anim.Play("Walk");
        LeanTween.move(player, new Vector2(VanessaCinematicPositions[0].position.x, VanessaCinematicPositions[0].position.y), 0.5f);

        // This wait is slightly longer than the 0.5 s tween, so the walk finishes before the
        // switch to Idle.
        yield return new WaitForSeconds(0.55f);

        anim.Play("Idle");

        foreach (Transform child in PartyRoom_childSpawnPositionHolder.transform)
        {
            child.gameObject.GetComponent<SpriteRenderer>().enabled = true;
            // Fires once per revealed child, 0.5 s apart.
            onPartyRoomChildSpawn?.Invoke();
            yield return new WaitForSeconds(0.5f);
        }

        // After this removal, a later invocation of startCinematics no longer includes this
        // cinematic; the running coroutine carries on.
        startCinematics -= StartPartyRoomCinematics;

        sr.flipX = false;
        anim.Play("Walk");

        LeanTween.move(player, new Vector2(VanessaCinematicPositions[1].position.x, VanessaCinematicPositions[1].position.y), 1f);

        // The camera cuts halfway through the 1 s walk, and Idle starts as the walk ends.
        yield return new WaitForSeconds(0.5f);

        Camera.main.transform.position = CameraCinematicPositions[0].position;

        yield return new WaitForSeconds(0.5f);

        anim.Play("Idle");

        yield return new WaitForSeconds(1f);

        anim.Play("Creepy");
        onMentalBreak?.Invoke();

        yield return new WaitForSeconds(1);
        instructionText.SetActive(false);
        Camera.main.transform.position = CameraCinematicPositions[1].position;
        // Shows a close-up at size 0.6, then after 1 s a wide shot at 4.5.
        Camera.main.orthographicSize = 0.6f;

        yield return new WaitForSeconds(1f);

        Camera.main.transform.position = CameraCinematicPositions[2].position;
        Camera.main.orthographicSize = 4.5f;

        gameOverGlitch.SetActive(true);
        onGameOver?.Invoke();
        yield return new WaitForSeconds(5f);

        gameOverScreen.SetActive(true);
    }
}
