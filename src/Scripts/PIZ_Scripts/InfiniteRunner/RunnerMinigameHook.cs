/*
 * Links this object's child proximity triggers to the runner minigame's characters, and forwards
 * hits on Oswald to that minigame. Both methods read InfiniteRunnerMinigame from
 * BaseMinigame.ActiveMinigame, so a minigame must be active when they run.
 */
using UnityEngine;

public class RunnerMinigameHook : MonoBehaviour
{
    void Start()
    {
        var runnerMinigame = BaseMinigame.ActiveMinigame.GetComponent<InfiniteRunnerMinigame>();

        if (runnerMinigame is not null)
        {
            var triggers = this.GetComponentsInChildren<TargetBoxProximityTrigger>();
            if (triggers != null)
            {
                foreach (var trigger in triggers)
                {
                    // Triggers tagged Player track Oswald and triggers tagged Enemy track Bonnie;
                    // triggers with any other tag keep their current target.
                    if (trigger.tag == "Player")
                    {
                        trigger.SetTarget(runnerMinigame.GetOswald);
                    }
                    else if (trigger.tag == "Enemy")
                    {
                        trigger.SetTarget(runnerMinigame.GetBonnie);
                    }
                }
            }
        }
    }

    public void OswaldGetHit()
    {
        var runnerMinigame = BaseMinigame.ActiveMinigame.GetComponent<InfiniteRunnerMinigame>();

        if (runnerMinigame is not null)
        {
            runnerMinigame.OswaldIsHit(gameObject);
        }
    }
}
