/*
 * Checks CustomAnimator by building an animator on an inactive object, setting its private action
 * list and start action by reflection, and then advancing the Host clock frame by frame. Every
 * action plays at 10 frames per second, so each 0.1-second Host frame moves the animation exactly
 * one frame. The tests then check the current action, the frame index, and which event listeners
 * have run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

// CustomAnimator steps through an action's frames at its frame rate, runs frame events, and plays the queue when an action ends.
public class CustomAnimatorTests : GameTest
{
    /// <summary>
    /// Gives each action a single "E" direction whose sprite slots are left null; only the number
    /// of slots, the frame rate and looping are set.
    /// </summary>
    static CustomAnimator.AnimationAction Action(string name, int frames, bool loop)
    {
        var action = new CustomAnimator.AnimationAction { name = name, framesPerSecond = 10f, loop = loop };
        action.directions.Add(new CustomAnimator.ActionDirection { direction = "E", frames = new Sprite[frames] });
        return action;
    }

    [Fact]
    public void ActionPlaysToItsEndThenTheQueue()
    {
        var go = new GameObject("Bonnie");
        // The animator is added while the object is inactive, so the reflected fields below are in
        // place before its enable-time code reads them.
        go.SetActive(false);
        var animator = go.AddComponent<CustomAnimator>();
        Set(animator, "actions", new List<CustomAnimator.AnimationAction> { Action("grab", 3, false), Action("struggle", 2, true) });
        Set(animator, "startAction", "grab");
        go.SetActive(true);

        var heard = new List<string>();
        animator.OnFrameExtend("grab", 2, () => heard.Add("frame 2"));
        animator.onSpecificActionOver.Add("grab", new UnityEvent());
        animator.onSpecificActionOver["grab"].AddListener(() => heard.Add("grab over"));
        animator.Enqueue("struggle");
        Assert.Equal("grab", animator.Action);

        // Two 0.1-second frames move grab from frame 0 to frame 2, and the frame-2 listener fires
        // once.
        Host.Frames(2, 0.1f);
        Assert.Equal(2, animator.Frame);
        Assert.Equal(new[] { "frame 2" }, heard);

        // A third frame runs past grab's last frame, index 2 of 3, so the over event fires and the
        // queued struggle starts.
        Host.Frame(0.1f);
        Assert.Equal(new[] { "frame 2", "grab over" }, heard);
        Assert.Equal("struggle", animator.Action);
        Assert.True(animator.IsPlaying);

        // Struggle loops over 2 frames, so five steps from frame 0 go 1, 0, 1, 0, 1 and end on
        // frame 1.
        Host.Frames(5, 0.1f);
        Assert.Equal("struggle", animator.Action);
        Assert.Equal(1, animator.Frame);

        var target = new GameObject("Oswald").transform;
        target.position = new Vector3(-5f, 0f, 0f);
        // A target at x = −5 from an animator at the origin lies to the west.
        animator.FaceTo(target);
        Assert.Equal(AbsoluteDirection.West, animator.FacingDirection);
        animator.SetDirection(animator.Direction == "West" ? "E" : "S");
        Assert.Equal(AbsoluteDirection.East, animator.FacingDirection);
    }

    // A begin event fires when its action begins; an action with no event begins without one.
    [Fact]
    public void ABeginEventFiresOnlyForTheActionKeyedToIt()
    {
        var errors = new List<string>();
        // Collects every exception a script logs while the begin event runs; the test fails at the
        // end if any were logged.
        Application.LogCallback onLog = (message, stack, type) => { if (type == LogType.Exception) errors.Add(message); };
        Application.logMessageReceived += onLog;
        var go = new GameObject("Door");
        go.SetActive(false);
        var animator = go.AddComponent<CustomAnimator>();
        Set(animator, "actions", new List<CustomAnimator.AnimationAction> { Action("open", 3, false), Action("shut", 2, false) });
        var onBegin = go.AddComponent<OnAnimationBeginEvent>();
        onBegin.animRef = animator;
        onBegin.KeyOnEvents = new SerializableDictionary<string, UnityEvent> { { "open", new UnityEvent() } };
        int opened = 0;
        onBegin.KeyOnEvents["open"].AddListener(() => opened++);
        go.SetActive(true);

        // "shut" has no key in KeyOnEvents, so beginning it must neither call the "open" listener
        // nor throw.
        animator.SetAction("shut");
        Assert.Equal(0, opened);
        animator.SetAction("open");
        Assert.Equal(1, opened);
        Application.logMessageReceived -= onLog;
        Assert.Empty(errors);
    }
}
