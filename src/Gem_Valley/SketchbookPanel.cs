// The game's own type: the sketchbook opened from the inventory or the pause menu, one page shown at a time.
using UnityEngine;

public class SketchbookPanel : MonoBehaviour
{
    public static SketchbookPanel Instance { get; private set; }

    [SerializeField] private GameObject[] pages;
    [SerializeField] private int currentPage;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    private void OnEnable()
    {
        ShowPage();
    }

    // Left and right turn the page; the first and last pages stop it.
    public void TurnPage(Vector2 direction)
    {
        if (pages == null || pages.Length == 0 || Mathf.Abs(direction.x) < 0.5f)
            return;

        currentPage = Mathf.Clamp(currentPage + (direction.x > 0f ? 1 : -1), 0, pages.Length - 1);
        ShowPage();
    }

    public void DisableAfterClose()
    {
        gameObject.SetActive(false);
    }

    private void ShowPage()
    {
        if (pages == null)
            return;
        for (int i = 0; i < pages.Length; i++)
            if (pages[i] != null)
                pages[i].SetActive(i == currentPage);
    }
}
