/*
 * These tests check two EasyUnityInternals helpers, driving frames with chosen deltas. One is
 * InvokeDelayed, whether it waits by scaled time, by unscaled time or on a condition. The other is
 * EasyPool, which hands out objects made from an inactive template and reuses those its
 * ReturnCriteria accepts.
 */
using EasyUnityInternals;
using UnityEngine;
using Xunit;

// EasyUnityInternals: delayed calls on the frame loop's clock, and the pool that reuses objects.
public class EasyUnityTests : GameTest
{
    class Box : MonoBehaviour { }

    [Fact]
    public void InvokeDelayedWaitsForScaledTimeOrForTheCondition()
    {
        var host = new GameObject("Host").AddComponent<Box>();
        int afterSeconds = 0, afterCondition = 0, afterRealTime = 0;
        bool ready = false;
        host.InvokeDelayed(1f, () => afterSeconds++);
        // The stopped delayed call never runs, so afterSeconds ends at 1, not 11.
        host.StopCoroutine(host.InvokeDelayed(0.5f, () => afterSeconds += 10));
        host.InvokeDelayed(new WaitUntil(() => ready), () => afterCondition++);
        EasySingleton.GetInstance.InvokeDelayedUnscaled(1f, () => afterRealTime++);

        Time.timeScale = 0.5f;
        // At a time scale of 0.5, five frames of 0.25 are 1.25 s of real time but only 0.625 s
        // scaled. The unscaled call has fired and the scaled one has not; four more frames bring
        // scaled time to 1.125.
        Host.Frames(5, 0.25f);
        Assert.Equal(0, afterSeconds);
        Assert.Equal(1, afterRealTime);
        Host.Frames(4, 0.25f);
        Assert.Equal(1, afterSeconds);

        Assert.Equal(0, afterCondition);
        ready = true;
        Host.Frame(0.1f);
        Assert.Equal(1, afterCondition);
    }

    [Fact]
    public void APoolReusesWhatItTookBack()
    {
        var parent = new GameObject("Parent").transform;
        var template = new GameObject("Template").AddComponent<Box>();
        template.gameObject.SetActive(false);
        var pool = new EasyPool<Box>(template, parent) { ReturnCriteria = box => !box.gameObject.activeSelf };

        var first = pool.Get();
        Assert.True(first.gameObject.activeSelf);
        Assert.NotSame(first, pool.Get());
        first.gameObject.SetActive(false);
        // ReturnCriteria counts an inactive box as free, so the deactivated first box is handed
        // out again instead of a third being made.
        Assert.Same(first, pool.Get());

        pool.ReturnAll();
        Assert.False(first.gameObject.activeSelf);
        // Only the two boxes ever created sit under the parent.
        Assert.Equal(2, parent.childCount);
    }
}
