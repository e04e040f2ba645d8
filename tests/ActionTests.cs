/*
 * Drives BaseAction lists by hand. RunFrames advances Engine one frame and then calls
 * UpdateActions or UpdateActionsPaused on the list, so each update sees that frame's time. The
 * tests check three things: a sequence of eased moves and scales ends exactly at its targets and
 * leaves the list, pausing DeltaTime halts only the normal update path, and ActionCallFunc
 * delivers its message once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ActionTests
{
    /// <summary>
    /// The list is updated in place, and actions that finish are removed from it, which is what the
    /// Assert.Empty checks rely on.
    /// </summary>
    private static List<BaseAction> RunFrames(List<BaseAction> actions, int frames, bool paused = false)
    {
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame();
            if (paused) BaseAction.UpdateActionsPaused(actions);
            else BaseAction.UpdateActions(actions);
        }
        return actions;
    }

    [Fact]
    public void SequenceOfEasedMovesAndScalesReachesItsEndValues()
    {
        TestGame.Start("introMain");
        var go = new GameObject("Target");
        var seq = new ActionSequence();
        // The three steps last 0.5, 0.5 and 0.25 seconds, 1.25 seconds in all, and the final move
        // goes from x 4 to x 5.
        seq.AddAction(new EaseOutAction(new ActionMoveTo(go, new Vector3(4, 2, 0), 0.5f), 2f));
        seq.AddAction(new EaseSineInOutAction(new ActionScaleTo(go, new Vector3(2, 2, 1), 0.5f)));
        seq.AddAction(new EaseAction(new ActionMoveTo(go, new Vector3(5, 2, 0), 0.25f)));
        var actions = new List<BaseAction> { seq };

        // After 20 frames the first move must be under way but not done, with x strictly between 0
        // and 4.
        RunFrames(actions, 20);
        Assert.True(go.transform.localPosition.x > 0 && go.transform.localPosition.x < 4);
        // A hundred frames in all must cover the whole 1.25 seconds so the sequence completes and
        // drops out of the list.
        RunFrames(actions, 80);

        Assert.Empty(actions);
        Assert.Equal(new Vector3(5, 2, 0), go.transform.localPosition);
        Assert.Equal(new Vector3(2, 2, 1), go.transform.localScale);
    }

    [Fact]
    public void PauseStopsUpdateActionsWhileUpdateActionsPausedGoesOn()
    {
        TestGame.Start("introMain");
        var a = new GameObject("A");
        var b = new GameObject("B");
        var normal = new List<BaseAction> { new ActionMoveTo(a, new Vector3(1, 0, 0), 0.25f) };
        var paused = new List<BaseAction> { new ActionMoveTo(b, new Vector3(1, 0, 0), 0.25f) };
        // The pause is global, so Resume sits in finally to keep a failing assert from leaving
        // later tests paused.
        DeltaTime.Pause();
        try
        {
            RunFrames(normal, 30);
            RunFrames(paused, 30, true);
        }
        finally
        {
            DeltaTime.Resume();
        }
        // A new GameObject starts at the origin, so A still being there shows the normal path made
        // no progress during the pause.
        Assert.Equal(Vector3.zero, a.transform.localPosition);
        Assert.Equal(new Vector3(1, 0, 0), b.transform.localPosition);
        Assert.Empty(paused);
    }

    /// <summary>
    /// calls counts every Ping, so running 30 frames, well past the 0.1 second delay, shows the
    /// message is sent only once.
    /// </summary>
    private class Receiver : MonoBehaviour
    {
        public int calls;

        private void Ping() { calls++; }
    }

    [Fact]
    public void CallFuncSendsItsMessageOnce()
    {
        TestGame.Start("introMain");
        var go = new GameObject("Receiver");
        Receiver r = go.AddComponent<Receiver>();
        var seq = new ActionSequence();
        // The delay makes the call happen on a later frame rather than on the sequence's first
        // update.
        seq.AddAction(new DelayTime(0.1f));
        seq.AddAction(new ActionCallFunc(go, "Ping"));
        RunFrames(new List<BaseAction> { seq }, 30);
        Assert.Equal(1, r.calls);
    }
}
