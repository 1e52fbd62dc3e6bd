/*
 * Makes a fake Bonnie sprite chase Oswald on the NavMesh: Awake takes Oswald from
 * BaseInsanitySystem, Start sets the running look and aims the agent, and Update re-targets it
 * every frame. Once Oswald is hiding or hidden, the sprite fades out and the agent's GameObject is
 * destroyed. Any navigation exception, or a failed first SetDestination, destroys it at once. The
 * isFadingOut flag stops re-targeting and keeps the proximity trigger from re-enabling the alpha
 * tween during the fade.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;

public class FakeBonnieOswaldChaser : MonoBehaviour
{
    #region Serialized Fields
    [SerializeField] private SpriteRenderer fBonnieSprite;
    [SerializeField] private NavMeshAgent fakeBonnieNavAgent;
    [SerializeField] private Transform oswaldTransform;
    [SerializeField] private CustomAnimator fake_customAnimator;
    [SerializeField] private ProximityTrigger fake_ProxTrigger;
    [SerializeField] private AutoAlphaTween fBonnie_AutoAlphaTween;
    #endregion

    #region Private Variables
    private const string runningaction = "default_running";
    private bool overlappingColliders = false;
    private Oswald oswaldScript;
    private bool isDestinationSet;
    private bool isFadingOut;
    #endregion

    #region Monobehaviours
    void Awake()
    {
        // BaseInsanitySystem.SetOswaldRef must have run before this object is created; the
        // serialized oswaldTransform is replaced here.
        oswaldTransform = BaseInsanitySystem.Instance.pub_OswaldRef.transform;
        oswaldScript = BaseInsanitySystem.Instance.pub_OswaldRef.GetComponent<Oswald>();
    }
    void Start()
    {
        TriggerFakeChase();
    }

    // Update is called once per frame
    void Update()
    {
        KeepChasingOswald();
    }
    #endregion

    /// <summary>
    /// INTIAL TRIAL FAKE LOGIC FOR KEEPING CHASING OSWALD WHERE EVER HE TRIES TO GO ---- this will also need frame animations, sprite color modification
    /// THIS IS POSSIBLE WITH THIS NAV MESH LOGIC BELOW. APARENTLY WE NEED TO MANIPULATE NavMeshAgent TO MAKE THIS TO WORK
    /// </summary>
    public void TriggerFakeChase()
    {
        try
        {
            fBonnieSprite.color = Color.white;
            fake_customAnimator.SetAction(runningaction);

            // SetDestination returns false when the request fails, for example when the agent is
            // not on a NavMesh.
            isDestinationSet = fakeBonnieNavAgent.SetDestination(oswaldTransform.position);

            if (!isDestinationSet)
            {
                Debug.LogError("SetDestination failed due to spawning error. Destroying object.");

                DestroyFakeBonnie();
            }
        }
        catch(System.Exception)
        {
            Debug.LogError("NavMesh error with destination. Destroying Fake Bonnie.");

            DestroyFakeBonnie();
        }
    }

    public void AddFadeEffectBeforeDestroy()
    {
        StartCoroutine(ProcessFadeOut());
    }

    /// <summary>
    /// Destroys the GameObject that holds the NavMeshAgent, which may be this object or one set in
    /// the inspector.
    /// </summary>
    public void DestroyFakeBonnie()
    {
        Destroy(fakeBonnieNavAgent.gameObject);
    }

    /// <summary>
    /// Ignored once fading has started, so the tween is not re-enabled during the fade-out.
    /// </summary>
    public void ProcessOnProximityTriggerEnter()
    {
        if(!isFadingOut)
        {
            fBonnie_AutoAlphaTween.enabled = true;
        }
    }

    private void KeepChasingOswald()
    {
        if (isFadingOut) return;

        try
        {
            // StartCoroutine runs the fade up to its first yield at once, setting isFadingOut, so
            // later frames return at the top instead of starting it again.
            if (oswaldScript.HideState == HideState.Hidden || oswaldScript.HideState == HideState.Hiding)
            {
                Debug.LogError("Fade Out sequence was prematurely triggered. Destroying object.");
                this.StartCoroutine(ProcessFadeOut());
            }
            else
            {
                fakeBonnieNavAgent.SetDestination(oswaldTransform.position);
            }
        }
        catch (System.Exception)
        {
            Debug.LogError("NavMesh error with destination. Destroying Fake Bonnie.");
            DestroyFakeBonnie();
        }
    }

    private void HandleSpawnWithinOswaldProximity()
    {
        // Only the x distance is compared: 2.5 against an Oswald x of 3.0 sets the flag, and
        // nothing here clears it.
        if (transform.position.x >= (oswaldTransform.position.x + (-0.75f)) && transform.position.x <= (oswaldTransform.position.x + 0.75f))
        {
            overlappingColliders = true;
        }

        Debug.LogError(overlappingColliders);
    }

    /// <summary>
    /// Lowers alpha by 0.02 per frame from its current value, so an opaque sprite takes about 50
    /// frames; RGB is reset to white on each step.
    /// </summary>
    private IEnumerator ProcessFadeOut()
    {
        isFadingOut = true;
        var alpha = fBonnieSprite.color.a;

        while(fBonnieSprite.color.a > 0f)
        {
            alpha -= 0.02f;
            fBonnieSprite.color = new Color(1f, 1f, 1f, alpha);
            yield return null;
        }

        DestroyFakeBonnie();
    }

    /// <summary>
    /// Raises alpha from 0 by 0.02 per frame, about 50 frames to opaque.
    /// </summary>
    private IEnumerator ProcessFadeIn() // <-- UNUSED FOR NOW
    {
        var alpha = 0f;
        fBonnieSprite.color = new Color(1f, 1f, 1f, alpha);

        while(fBonnieSprite.color.a < 1f)
        {
            alpha += 0.02f;
            fBonnieSprite.color = new Color(1f, 1f, 1f, alpha);
            yield return null;
        }
    }
}
