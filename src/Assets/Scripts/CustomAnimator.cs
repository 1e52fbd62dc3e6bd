// The game's sprite animator: named actions, each drawn for one or more facing directions as a row of sprite frames,
// played at a frame rate on the SpriteRenderer, with a queue of actions to follow and events on frames and at an action's end.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class CustomAnimator : MonoBehaviour
{
    [Serializable]
    public class ActionDirection
    {
        public string direction = "S";
        public Sprite[] frames = new Sprite[0];
    }

    [Serializable]
    public class AnimationAction
    {
        public string name;
        public float framesPerSecond = 12f;
        public bool loop = true;
        public List<ActionDirection> directions = new List<ActionDirection>();
    }

    [SerializeField] protected List<AnimationAction> actions = new List<AnimationAction>();
    [SerializeField] protected string startAction;
    [SerializeField] protected string startDirection = "S";
    [SerializeField] protected SpriteRenderer spriteRenderer;

    public UnityEvent<string> onActionChanged = new UnityEvent<string>();
    public UnityEvent<string> onAnyActionBegin = new UnityEvent<string>();
    public UnityEvent<string> onAnyActionOver = new UnityEvent<string>();

    // Fired once when the named action has played to its end.
    public Dictionary<string, UnityEvent> onSpecificActionOver = new Dictionary<string, UnityEvent>();

    // Callbacks by action, the action's first direction, and frame; they run when that frame of the action is shown.
    public Dictionary<(string, AbsoluteDirection, int), Action> FrameEvents = new Dictionary<(string, AbsoluteDirection, int), Action>();

    // Actions to play next, each with the facing it is played in (null: the current one).
    public Queue<(string action, AbsoluteDirection? direction)> ActionQueue { get; } = new Queue<(string, AbsoluteDirection?)>();

    string action;
    int frame;
    float elapsed;
    bool? loopOverride;
    AbsoluteDirection facing;
    bool initialized;
    int actionsSet;

    public float Speed { get; set; } = 1f;
    public bool IsPlaying { get; set; } = true;
    public bool PlayInReverse { get; set; }

    public SpriteRenderer GetSpriteRenderer => spriteRenderer ? spriteRenderer : spriteRenderer = GetComponent<SpriteRenderer>();

    public string Action
    {
        get { Initialize(); return action; }
        set => SetAction(value);
    }

    // The action being shown.
    public string PlayingAction => Action;

    public int Frame
    {
        get { Initialize(); return frame; }
        set { Initialize(); frame = value; }
    }

    public string Direction
    {
        get { Initialize(); return facing.ToString(); }
        set => SetDirection(value);
    }

    public AbsoluteDirection FacingDirection
    {
        get { Initialize(); return facing; }
    }

    protected bool Loops => loopOverride ?? (FindAction(Action)?.loop ?? false);

    void Initialize()
    {
        if (initialized) return;
        initialized = true;
        facing = new AbsoluteDirection(startDirection);
        action = !string.IsNullOrEmpty(startAction) ? startAction : actions.FirstOrDefault()?.name;
    }

    protected virtual void Awake() => Initialize();

    AnimationAction FindAction(string name) => name == null ? null : actions.FirstOrDefault(a => a.name == name);

    // The frames for the facing: the action's own row for that direction, else its first row.
    ActionDirection FindRow(AnimationAction animation, AbsoluteDirection direction)
    {
        if (animation == null || animation.directions.Count == 0) return null;
        return animation.directions.FirstOrDefault(d => new AbsoluteDirection(d.direction) == direction) ?? animation.directions[0];
    }

    public bool HasAction(string name) => FindAction(name) != null;

    public IEnumerable<string> GetActionNames() => actions.Select(a => a.name);

    public IEnumerable<AbsoluteDirection> GetActionDirections(string name)
        => FindAction(name)?.directions.Select(d => new AbsoluteDirection(d.direction)) ?? Enumerable.Empty<AbsoluteDirection>();

    public int GetActionFrameCount(string name, AbsoluteDirection direction) => FindRow(FindAction(name), direction)?.frames.Length ?? 0;

    int CurrentFrameCount => GetActionFrameCount(Action, facing);

    public void SetAction(string newAction)
    {
        Initialize();
        action = newAction;
        actionsSet++;
        loopOverride = null;
        elapsed = 0f;
        frame = PlayInReverse ? Mathf.Max(CurrentFrameCount - 1, 0) : 0;
        IsPlaying = true;
        onActionChanged?.Invoke(newAction);
        onAnyActionBegin?.Invoke(newAction);
        UpdateSprite();
    }

    // Turns to the facing, then plays the action.
    public void SetAction(string newAction, AbsoluteDirection direction)
    {
        Initialize();
        facing = direction;
        SetAction(newAction);
    }

    // Plays the action, in the given facing if any, after the ones queued before it; at once when nothing is playing.
    public void Enqueue(string next, AbsoluteDirection? direction = null)
    {
        if (IsPlaying && !string.IsNullOrEmpty(Action)) ActionQueue.Enqueue((next, direction));
        else if (direction.HasValue) SetAction(next, direction.Value);
        else SetAction(next);
    }

    public void EnqueueMultiple(string[] next)
    {
        foreach (string a in next) Enqueue(a);
    }

    public void SetDirection(string direction, bool updateSprite = false)
    {
        Initialize();
        facing = new AbsoluteDirection(direction);
        if (updateSprite) UpdateSprite(false);
    }

    // Faces east or west, toward the target.
    public void FaceTo(Transform target)
    {
        if (!target) return;
        SetDirection(target.position.x >= transform.position.x ? "E" : "W", true);
    }

    public void ResetElapsedTime() => elapsed = 0f;

    // Adds a callback to the ones run when the action shows the frame.
    public void OnFrameExtend(string actionName, int atFrame, Action callback)
    {
        var key = (actionName, GetActionDirections(actionName).FirstOrDefault(), atFrame);
        FrameEvents[key] = FrameEvents.TryGetValue(key, out Action existing) ? existing + callback : callback;
    }

    // Shows the current frame's sprite, and runs the frame's callbacks unless told not to.
    public void UpdateSprite(bool invokeFrameEvents = true)
    {
        ActionDirection row = FindRow(FindAction(Action), facing);
        if (row != null && row.frames.Length > 0 && GetSpriteRenderer)
            GetSpriteRenderer.sprite = row.frames[Mathf.Clamp(frame, 0, row.frames.Length - 1)];
        if (invokeFrameEvents && FrameEvents.TryGetValue((Action, GetActionDirections(Action).FirstOrDefault(), frame), out Action callback))
            callback?.Invoke();
    }

    protected void SetLoopOverride(bool loop) => loopOverride = loop;

    protected virtual void Update()
    {
        if (!IsPlaying || string.IsNullOrEmpty(Action)) return;
        AnimationAction animation = FindAction(Action);
        int count = CurrentFrameCount;
        if (animation == null || count == 0 || animation.framesPerSecond <= 0f) return;

        elapsed += Time.deltaTime * Speed;
        float frameTime = 1f / animation.framesPerSecond;
        while (elapsed >= frameTime && IsPlaying && Action == animation.name)
        {
            elapsed -= frameTime;
            int next = frame + (PlayInReverse ? -1 : 1);
            if (next >= 0 && next < count)
            {
                frame = next;
                UpdateSprite();
            }
            else
            {
                ActionOver(animation.name, count);
            }
        }
    }

    // The action has shown its last frame (a looping one, each time round): its end events run; unless a listener
    // played another action or held this one (IsPlaying off), the next queued action plays, or a looping one starts
    // again, or the animator stops.
    void ActionOver(string finished, int count)
    {
        int set = actionsSet;
        onAnyActionOver?.Invoke(finished);
        if (onSpecificActionOver.TryGetValue(finished, out UnityEvent over))
            over?.Invoke();
        if (actionsSet != set || !IsPlaying)
            return;
        if (ActionQueue.Count > 0)
        {
            (string next, AbsoluteDirection? direction) = ActionQueue.Dequeue();
            if (direction.HasValue) SetAction(next, direction.Value);
            else SetAction(next);
        }
        else if (Loops)
        {
            frame = PlayInReverse ? count - 1 : 0;
            UpdateSprite();
        }
        else
            IsPlaying = false;
    }
}
