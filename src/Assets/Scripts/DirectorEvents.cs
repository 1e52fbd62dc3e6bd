/*
 * Relays the played, paused and stopped callbacks of the PlayableDirector on this GameObject into
 * inspector UnityEvents, logging each one. Handlers are attached in OnEnable and removed in
 * OnDisable, so they only fire while the component is enabled.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Events;

public class DirectorEvents : MonoBehaviour {

    public UnityEvent OnTimelineStart;
    public UnityEvent OnTimelineEnd;
    public UnityEvent OnTimelinePause;

    private PlayableDirector director;

    private void OnEnable() {
        // Looked up again on each enable. Without a PlayableDirector on this object the
        // subscriptions below fail.
        director = GetComponent<PlayableDirector>();

        director.played += OnPlayableDirectorPlayed;
        director.paused += OnPlayableDirectorPaused;
        director.stopped += OnPlayableDirectorStopped;
    }

    private void OnPlayableDirectorPlayed(PlayableDirector aDirector) {
        // Ignores notifications raised by any other director.
        if (director == aDirector) {
            Debug.Log("PlayableDirector named " + aDirector.name + " is now playing.");
            OnPlayed();
        }
    }

    private void OnPlayableDirectorPaused(PlayableDirector aDirector) {
        if (director == aDirector) {
            Debug.Log("PlayableDirector named " + aDirector.name + " is now paused.");
            OnPaused();
        }
    }

    private void OnPlayableDirectorStopped(PlayableDirector aDirector) {
        if (director == aDirector) {
            Debug.Log("PlayableDirector named " + aDirector.name + " is now stopped.");
            OnEnd();
        }
    }

    private void OnPlayed() {
        OnTimelineStart?.Invoke();
    }

    private void OnPaused() {
        OnTimelinePause?.Invoke();
    }

    private void OnEnd() {
        OnTimelineEnd?.Invoke();
    }

    private void OnDisable() {
        director.played -= OnPlayableDirectorPlayed;
        director.paused -= OnPlayableDirectorPaused;
        director.stopped -= OnPlayableDirectorStopped;
    }
}
