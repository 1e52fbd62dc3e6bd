/*
 * Scrolls a row of panels to the left and recycles them: a panel passing the left limit jumps to
 * the right limit and takes new content chosen from what its predecessor allows. Each
 * ParallaxPanelInformation ties a sprite to the sprites allowed after it, an emission sprite and
 * light on/off settings; applying an entry sets the panel's sprite, emission object and lights.
 * Initialize fills the panels in array order, the first at random and each later one from its
 * predecessor's list, so array order decides the chain.
 */
using NoxLibrary;
using System.Linq;
using UnityEngine;

public class ParallaxScroll : MonoBehaviour
{
    [SerializeField]
    private float scrollSpeed = 1f;
    [SerializeField]
    private FloatRange panelLimits = new FloatRange(-2.56f, 5.12f);
    [SerializeField]
    private ParallaxPanel[] panels;

    public ParallaxPanelInformation[] PossibleInfo;

    public float MaxPanelDistance { get => panelLimits.Max; }
    public float MinPanelDistance { get => panelLimits.Min; }

    [System.Serializable]
    public struct Light2DStates
    {
        /// <summary>
        /// Index into a panel's Lights array; entries at or past its length are skipped.
        /// </summary>
        public int lightSourceIndex;
        public bool state;
    }

    [System.Serializable]
    public struct ParallaxPanelInformation
    {
        public Sprite sprite;
        /// <summary>
        /// Sprites that may follow this entry; each must match exactly one PossibleInfo sprite to
        /// be found.
        /// </summary>
        public Sprite[] possibleNextSprite;
        public Sprite complimentaryLightEmitterSprite;
        public Light2DStates[] complimentaryLightSources;
    }

    public float ParallaxSpeed
    {
        get => scrollSpeed;
        set => scrollSpeed = value;
    }

    public void Initialize()
    {
        for(int i = 0; i < panels.Length; i++)
        {
            if (i == 0)
            {
                // Picks an element through the library's Random extension, given a value in [0,
                // 1].
                panels[i].currentInfo = PossibleInfo.Random(UnityEngine.Random.value);

                SpriteRenderer sprenderer = panels[i].GetComponent<SpriteRenderer>();
                if (sprenderer != null)
                    sprenderer.sprite = panels[i].currentInfo.sprite;

                if (panels[i].Emission)
                {
                    panels[i].Emission.sprite = panels[i].currentInfo.complimentaryLightEmitterSprite;
                    // The emission object is hidden when the entry has no emitter sprite.
                    panels[i].Emission.gameObject?.SetActive(panels[i].Emission.sprite != null);
                }

                if (panels[i].Lights != null && panels[i].Lights.Length > 0)
                {
                    foreach (var light in panels[i].currentInfo.complimentaryLightSources)
                    {
                        if (light.lightSourceIndex < panels[i].Lights.Length)
                            panels[i].Lights[light.lightSourceIndex].gameObject?.SetActive(light.state);
                    }
                }
            }
            else
            {
                // Chains from the previous panel: picks one of its allowed next sprites and looks
                // up the matching entry.
                panels[i].currentInfo = GetNextRandomInfo(panels[i - 1].currentInfo.possibleNextSprite.Random(UnityEngine.Random.value));

                SpriteRenderer sprenderer = panels[i].GetComponent<SpriteRenderer>();
                if (sprenderer != null)
                    sprenderer.sprite = panels[i].currentInfo.sprite;

                if (panels[i].Emission)
                {
                    panels[i].Emission.sprite = panels[i].currentInfo.complimentaryLightEmitterSprite;
                    panels[i].Emission.gameObject?.SetActive(panels[i].Emission.sprite != null);
                }

                if (panels[i].Lights != null && panels[i].Lights.Length > 0 &&
                    panels[i].currentInfo.complimentaryLightSources != null && panels[i].currentInfo.complimentaryLightSources.Length > 0)
                {
                    foreach (var light in panels[i].currentInfo.complimentaryLightSources)
                    {
                        if (light.lightSourceIndex < panels[i].Lights.Length)
                            panels[i].Lights[light.lightSourceIndex].gameObject?.SetActive(light.state);
                    }
                }
            }
        }
    }

    protected ParallaxPanelInformation GetNextRandomInfo(Sprite sprite)
    {
        // Returns the single entry whose sprite matches. It returns default, with every field
        // null, when nothing matches, the sprite is null or PossibleInfo is empty. SingleOrDefault
        // throws if two entries share the sprite.
        if (PossibleInfo != null && PossibleInfo.Length > 0 && sprite != null)
            return PossibleInfo.Where((info) => info.sprite == sprite).SingleOrDefault();
        else return default;
    }

    protected void OnDisable()
    {
        // Logs an error naming this object each time it is disabled, including through
        // DisableParallax.
        Debug.LogError("disabled this shit " + name);
    }

    protected void Update()
    {
        for(int i = 0; i < panels.Length; i++)
        {
            // Moves left at scrollSpeed units per second in local space.
            panels[i].cachedTransform.localPosition += Vector3.left * scrollSpeed * Time.deltaTime;

            if (panels[i].cachedTransform.localPosition.x < panelLimits.Min)
            {
                // Wraps by the full range while keeping the overshoot: with limits -2.56 and 5.12,
                // x = -2.60 becomes 5.12 - 2.60 + 2.56 = 5.08.
                panels[i].cachedTransform.localPosition = new Vector3(panelLimits.Max + panels[i].cachedTransform.localPosition.x - panelLimits.Min, panels[i].cachedTransform.localPosition.y, panels[i].cachedTransform.localPosition.z);

                // The predecessor is the previous array entry, and panel 0 follows the last panel
                // so the loop closes.
                panels[i].currentInfo = GetNextRandomInfo(panels[i - 1 < 0 ? panels.Length - 1 : i - 1].currentInfo.possibleNextSprite.Random(UnityEngine.Random.value));

                SpriteRenderer sprenderer = panels[i].GetComponent<SpriteRenderer>();
                if (sprenderer != null)
                    sprenderer.sprite = panels[i].currentInfo.sprite;

                if (panels[i].Emission)
                {
                    panels[i].Emission.sprite = panels[i].currentInfo.complimentaryLightEmitterSprite;
                    panels[i].Emission.gameObject?.SetActive(panels[i].Emission.sprite != null);
                }

                if (panels[i].Lights != null && panels[i].Lights.Length > 0 && 
                    panels[i].currentInfo.complimentaryLightSources != null && panels[i].currentInfo.complimentaryLightSources.Length > 0)
                {
                    foreach (var light in panels[i].currentInfo.complimentaryLightSources)
                    {
                        if (light.lightSourceIndex < panels[i].Lights.Length)
                            panels[i].Lights[light.lightSourceIndex].gameObject?.SetActive(light.state);
                    }
                }
            }
        }
    }

    protected void Repopulate()
    {
        // Collects ParallaxPanel components on this object and its active children in hierarchy
        // order, which becomes the chaining order.
        panels = GetComponentsInChildren<ParallaxPanel>();
    }
}
