/*
 * Drives one location icon on the world map. Start waits for MapPanel to exist, finds the
 * MapDataHolder, and shows the enabled or disabled look depending on whether the location resolves
 * to a selectable night config. GoToSelectedLocation sets the map-loading flags, queues that night
 * as the next level, and calls PlayGameOver. It then invokes OnMapSelected and shows the speedrun
 * checkpoints.
 */
using UnityEngine;

public class MapSelectorModule : MonoBehaviour
{
    [SerializeField] private Sprite[] m_sprites;
    [SerializeField] private GameObject m_lockedSprite;
    [SerializeField] private GameObject m_namePanel;
    [SerializeField] private SpriteRenderer m_spriteRenderer;
    [SerializeField, Tooltip("Only updates on awake")] private Color disabledLocationColor = Color.gray;
    [SerializeField] private UnityEngine.Events.UnityEvent OnMapSelected;

    private enum SpriteTypes
    {
        Enabled,
        Disabled
    }

    public ZALRIVAN.PlayableLocation SelectedLocation;


    private bool IsDisabled;
    private MapDataHolder dataHolder;

    private System.Collections.IEnumerator Start()
    {
        // Wait until the sprite is initialized before disabling it
        yield return new WaitUntil(() => MapPanel.Instance);
        dataHolder = FindObjectOfType<MapDataHolder>();

        // The result is stored in IsDisabled. GetLocation runs here while IsDisabled is still
        // false, but once it is true GetLocation always returns null, so a disabled icon cannot
        // start a level.
        if (IsDisabled = dataHolder == null || GetLocation(SelectedLocation) == null)
        {
            // Sprite indices follow SpriteTypes, so m_sprites needs the Enabled sprite at 0 and
            // the Disabled sprite at 1.
            m_spriteRenderer.sprite = m_sprites[(int)SpriteTypes.Disabled];
            m_spriteRenderer.color = disabledLocationColor;
            m_lockedSprite.SetActive(true);
            m_namePanel.SetActive(false);
        }
        else
        {
            m_spriteRenderer.sprite = m_sprites[(int)SpriteTypes.Enabled];
        }
    }

    public void GoToSelectedLocation()
    {
        // Don't do anything if we don't have a reference to the game manager
        if (!GameManager.Instance || !GameManager.Instance.enabled || GetLocation(this.SelectedLocation) == null)
            return;

        MapPanel.IsLoadFromMap = true;
        MapPanel.IsMapLoading = true;

        // GetLocation is evaluated again here rather than cached; the same lookup also gates the
        // early return above.
        LocationManager.Instance?.SetNextLevel(GetLocation(this.SelectedLocation));
        GameManager.PlayGameOver();
        OnMapSelected?.Invoke();

        SpeedrunTimerMB.Instance.ChangeCheckpointsVisible(true);
    }

    private NightInfoDataScript GetLocation(ZALRIVAN.PlayableLocation location)
    {
        if (this.IsDisabled)
            return null;

        NightInfoDataScript dat = null;

        switch (location)
        {
            case ZALRIVAN.PlayableLocation.OswaldsHouse:
                dat = dataHolder.GetHouseScene();
                break;
            case ZALRIVAN.PlayableLocation.Pizzeria:
                dat = dataHolder.GetPizzeriaScene();
                break;
            case ZALRIVAN.PlayableLocation.School:
                dat = dataHolder.GetSchoolScene();
                break;
            case ZALRIVAN.PlayableLocation.ClosedMill:
                dat = dataHolder.GetClosedMill();
                break;
            case ZALRIVAN.PlayableLocation.Library:
                dat = dataHolder.GetLibraryScene();
                break;
            case ZALRIVAN.PlayableLocation.TownSquare:
                dat = dataHolder.GetTownSquareScene();
                break;
            default:
                return null;
        }

        // A config is returned only when it exists and has worldMapSelectable set. Otherwise the
        // location counts as unavailable, which disables the icon in Start and blocks
        // GoToSelectedLocation.
        if (dat != null && dat.worldMapSelectable)
            return dat;

        return null;
    }
}
