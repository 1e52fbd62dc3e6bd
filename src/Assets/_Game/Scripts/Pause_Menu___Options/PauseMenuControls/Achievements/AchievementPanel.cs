/*
 * Scrollable pause-menu list of achievements. Each enable fills Content with one item per database
 * entry, creating the items on the first enable and reusing them afterwards; a hidden achievement
 * the player doesn't have is shown as hidden. Move and mouse-scroll callbacks store a velocity and
 * a flag, and Update writes that velocity to the ScrollRect each frame while the flag is set.
 * Cancel invokes OnBackEvent.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class AchievementPanel : SingletonInputListener<AchievementPanel>
{
    [SerializeField] private RectTransform Content;
    [SerializeField] private ScrollRect ScrollRect;
    [SerializeField] private Selectable BackSelectable;

    [SerializeField] AchievementPanelItem achievementPrefab;
    [SerializeField] private float moveSpeed = 5f;
    [SerializeField] private float scrollSpeed = 5f;


    public UnityEngine.Events.UnityEvent OnBackEvent;

    private Vector2 moveInputVelocity = Vector2.zero;
    private Vector2 scrollInputVelocity = Vector2.zero;
    private bool scrollInputChanged = false;
    private bool moveInputChanged = false;

    /// <summary>
    /// Normalized positions at or below this value, or at or above 0.99, count as the ends of the
    /// scroll range.
    /// </summary>
    const float ScrollThreshold = 0.01f;

    private List<AchievementPanelItem> achievementList= new List<AchievementPanelItem>();

    public override int Priority => 300000;
    public override bool DefaultInputConsumption => true;

    protected override void OnEnable()
    {
        base.OnEnable();
        InitAchievementList();
    }

    private void InitAchievementList()
    {
        var acvtDatabase = SingletonSO<AchievementDatabaseScript>.Instance;
        if (acvtDatabase == null) { return; }
        if (acvtDatabase.Achievements == null || acvtDatabase.Achievements.Length <= 0) { return; }

        // Items are built once, and later enables refresh the same items by index, which relies on
        // the database keeping the same number of entries.
        if(achievementList.Count <= 0)
        {
            for (int i = 0; i < acvtDatabase.Achievements.Length; i++)
            {
                AchievementPanelItem item = Instantiate(achievementPrefab, Content);
                achievementList.Add(item);
            }
        }

        for (int i = 0; i < acvtDatabase.Achievements.Length; i++)
        {
            AchievementPanelItem item = achievementList[i];
            if(acvtDatabase.Achievements[i].hidden && !AchievementManager.HasAchievement(acvtDatabase.Achievements[i]))
            {
                item.InitializeAsHidden();
            }
            else
            {
                item.Initialize(acvtDatabase.Achievements[i]);
                item.name = "Achievement: " + item.RelatedAchievement.title;
            }
            achievementList[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// When both flags are set, the move velocity wins because it is written last. The scroll
    /// velocity then decays toward zero at 6000 units per second, while the move velocity holds
    /// until its input is canceled.
    /// </summary>
    void Update()
    {
        if (scrollInputChanged)
        {
            ScrollRect.velocity = scrollInputVelocity;
            CheckScrollPosition();
        }
        if (moveInputChanged)
        {
            ScrollRect.velocity = moveInputVelocity;
            CheckScrollPosition();
        }

        scrollInputVelocity = Vector2.MoveTowards(scrollInputVelocity, Vector2.zero, 6000f * Time.deltaTime);
    }

    private void CheckScrollPosition()
    {
        float value = ScrollRect.normalizedPosition.y;
        if (value <= ScrollThreshold)
        {
            Debug.LogError("Scroll bar reached top.");
            return;
        }
        if (value >= 0.99f)
        {
            Debug.LogError("Scroll bar reached bottom.");
        }
    }

    public override bool OnMoveInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started || ctx.performed)
        {
            Vector2 input = ctx.ReadValue<Vector2>();
            input.x = 0;
            // Only vertical input is kept, and its sign is flipped: an input of (0.5, 1) with
            // moveSpeed 5 gives (0, -5).
            moveInputVelocity = input * moveSpeed * -1f;
            moveInputChanged = true;
        }
        else if (ctx.canceled)
        {
            moveInputChanged = false;
            moveInputVelocity = Vector2.zero;
        }

        return true;
    }

    /// <summary>
    /// At either end the scaled input is clamped. Near the threshold it becomes at least 0.1, and
    /// near 0.99 it becomes at most -0.1. For example, at y = 0.005 an input of -10 becomes 0.1,
    /// and Vector2.down * 0.1 gives a velocity of (0, -0.1).
    /// </summary>
    public override bool OnMouseScrollInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            Vector2 value = ScrollRect.normalizedPosition;
            float input = ctx.ReadValue<float>() * scrollSpeed;
            if (value.y <= ScrollThreshold)
            {
                input = Mathf.Max(input, 0.1f);
            }
            else if (value.y >= 0.99f)
            {
                input = Mathf.Min(input, 0f - 0.1f);
            }
            scrollInputVelocity = Vector2.down * input;
            scrollInputChanged = true;
        }
        if (ctx.canceled)
        {
            scrollInputChanged = false;
            scrollInputVelocity = Vector2.zero;
        }

        return true;
    }

    public override bool OnCancelInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started) { HandleCancelInput(); }
        return true;
    }

    public void HandleCancelInput()
    {
        OnBackEvent?.Invoke();
    }
}
