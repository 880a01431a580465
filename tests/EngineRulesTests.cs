/*
 * Checks engine rules that the game's scripts depend on, by building small levels with Play.Track
 * and asserting on the player's segments, object lifetimes and the trace lines. Each test loads a
 * fresh scene with its own saved data.
 */
using UnityEngine;
using Xunit;

// The engine's rules that the game's scripts rely on, seen through the level's pieces.
public class EngineRulesTests
{
    [Fact]
    public void ATriggerNeedsARigidbodyOnOneSideAndADestroyedObjectGoesAtTheEndOfTheFrame()
    {
        Play.Track(() =>
        {
            // The first pickup overlaps a head whose trigger capsule has no rigidbody. The single
            // segment at the end shows that only the pickup at z 2, on the player's path, was
            // collected, and that no PlusText2 ever floated.
            Level.Pickup(new Vector3(-2, 0.6f, 0));
            var bare = Level.Obj("Head", null, new Vector3(-2, 0.6f, 0));
            Level.Collider<CapsuleCollider>(bare, true).height = 1;
            bare.AddComponent<HeadOfSnake>();
            Level.Pickup(new Vector3(0, 0.6f, 2));
        });
        Object.FindObjectsOfType<HeadOfSnake>()[0].snakeController = SnakeController.Player;
        var gate = Level.Obj("Gate", null, Vector3.zero);
        // Destroy does not remove the object at once: the reference still compares non-null here,
        // and only after frames have run does it compare equal to null.
        Object.Destroy(gate);
        Assert.True(gate != null);
        Play.Run(60);
        Assert.True(gate == null);
        Assert.Single(Play.Segments);
        Assert.DoesNotContain("[animation] Canvas/PlusText2: PlusTextFloat", Play.lines);
    }

    [Fact]
    public void RoundTriggersTouchOnlyWhenTheirCentresAreNearerThanTheSumOfTheirRadii()
    {
        Play.Track(() =>
        {
            Level.Pickup(new Vector3(0.75f, 1.35f, 2));
            Level.Pickup(new Vector3(0.6f, 1.2f, 4));
        });
        Play.Run(120);
        Assert.Single(Play.Segments);
    }

    [Fact]
    public void StartRunsBeforeTheFirstUpdateNotAtSetActive()
    {
        Play.Track(null, ("Money", 7));
        Play.Wait(1);
        var panel = SnakeController.Player.completedPanel;
        // Activating the panel does not run Start, so the money text stays empty until a frame
        // passes. The multiplier set in between is therefore already in place when Start fills the
        // texts.
        panel.SetActive(true);
        var completed = panel.GetComponent<CompletedPanelManager>();
        Assert.Equal("", completed.tempMoneyText.text);
        completed.offerMoneyAmountMulitplierGround = 3;
        Play.Wait(1);
        Assert.Equal("7", completed.tempMoneyText.text);
        Assert.Equal("120", completed.offerMoneyText.text);
    }
}
