/*
 * Checks the player's movement and the way its length changes. A drag past the threshold starts
 * every head. The head steers within a clamp and rides the ground, while segments follow one unit
 * apart. Walls stop the head, and gates, pickups and obstacles add or cut parts. Obstacles and
 * sinking over water cost one saved life and open the failed panel, from which the level reloads.
 * Life is read with a default of 3.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SnakeTests
{
    [Fact]
    public void ADragPastTheThresholdStartsEveryHead_WithNoLifeItOpensTheNoLivesDialog()
    {
        Play.Track(() => Level.Snake("SnakeEnemy", new Vector3(0, 0.6f, 20), 1));
        Play.Wait(1);
        var rival = Object.FindObjectsOfType<HeadOfSnake>().Single(h => h.name.Contains("Enemy")).transform;
        // A drag of 0.1 over ten frames stays under the threshold, so the start panel remains and
        // the head does not move.
        Play.Drag(0.1f, 10);
        Assert.True(Play.Shown("StartPanel"));
        Assert.Equal(0, Play.Head.position.z);
        Play.Drag(1, 10);
        Assert.False(Play.Shown("StartPanel"));
        Assert.True(Play.Head.position.z > 0.4f);
        // A drag of 1 starts the player and the rival together.
        Assert.True(rival.position.z > 20.4f);

        Play.Track(null, ("Life", 0));
        Play.Drag(1, 10);
        // With Life 0, the same drag opens the no-lives dialog and the head stays at its spawn (0,
        // 0.6, 0).
        Assert.True(Play.Shown("NoLivesDialog"));
        Assert.True(Play.Shown("StartPanel"));
        Assert.Equal(Vector3.zero, Play.Head.position - new Vector3(0, 0.6f, 0));
    }

    [Fact]
    public void TheHeadSteersWithinTheClampRidesTheGroundAndTheBodyFollowsOneSegmentApart()
    {
        // The raised ground from z 2 to 4 has its top at 0.3 instead of 0, so a head that rides it
        // sits above 0.85 rather than at 0.6. Length 4 gives three segments.
        Play.Track(() => Level.Ground("Ground", new Vector3(0, -0.2f, 3), new Vector3(7, 1, 2)), ("Length", 4));
        Play.Drag(3, 60);
        var head = Play.Head.position;
        // Dragging 3 sideways for 60 frames leaves x clamped at 3 while z reaches 3.
        Assert.Equal(3f, head.x, 3);
        Assert.Equal(3f, head.z, 2);
        Assert.True(head.y > 0.85f);
        float z = head.z;
        Assert.Equal(3, Play.Segments.Count);
        foreach (var part in Play.Segments)
        {
            // Each segment trails the one ahead of it by exactly 1 in z.
            Assert.Equal(z - 1, part.transform.position.z, 3);
            z = part.transform.position.z;
        }
        Play.Wait(30);
        Assert.Equal(head.z, Play.Head.position.z, 3);
        // Once the pointer is released the head stops, and the camera rig has the head's z.
        Assert.Equal(head.z, GameObject.Find("CameraRig").transform.position.z, 3);
    }

    [Fact]
    public void AWallTaggedCannotGoThroughStopsTheHeadUntilItSteersAround()
    {
        Play.Track(() => Level.Obstacle("Wall", new Vector3(0, 1, 3), new Vector3(2, 2, 1)).tag = "CannotGoThrough");
        Play.Run(100);
        // The wall's front face is at z 2.5, and the head is held between z 1.7 and 1.9. Steering
        // 2 sideways clears the wall's width of 2 and lets it pass.
        Assert.InRange(Play.Head.position.z, 1.7f, 1.9f);
        Play.Drag(2, 60);
        Assert.True(Play.Head.position.z > 3);
    }

    [Fact]
    public void APlusGateAddsItsPartsAndAPickupAddsOneWithItsFloatingText()
    {
        Play.Track(() =>
        {
            Level.Gate(Level.Obj("GatePair", null, new Vector3(0, 0, 2)).transform, 0, 3);
            Level.Pickup(new Vector3(0, 0.6f, 4));
        });
        Play.Run(100);
        // The +3 gate and one pickup give four segments. The count text reads 5, counting the
        // head, and the gate pair is removed.
        Assert.Equal(4, Play.Segments.Count);
        Assert.Equal("5", Play.Field<BodyCountTextSnake>(SnakeController.Player, "bodyCountText").countText.text);
        Assert.False(Play.Shown("GatePair"));
        Assert.Contains("[animation] Canvas/PlusText1: PlusTextFloat", Play.lines);
    }

    [Fact]
    public void AMinusGateCutsItsPartsFromTheTailAndAnObstacleCutsThePartItTouchesWithAllBehind()
    {
        Play.Track(() => Level.Gate(Level.Obj("GatePair", null, new Vector3(0, 0, 2)).transform, 0, -2), ("Length", 6));
        Play.Wait(1);
        var tail = Play.Segments.Last();
        Play.Run(60);
        // The -2 gate cuts five segments down to three from the tail. The old tail loses its
        // BodyPart, and the count text reads 4.
        Assert.Equal(3, Play.Segments.Count);
        Assert.Null(tail.GetComponent<BodyPart>());
        Assert.Equal("4", Play.Field<BodyCountTextSnake>(SnakeController.Player, "bodyCountText").countText.text);

        Play.Track(() => Level.Obstacle("Obstacle", new Vector3(0, 0.6f, -2), Vector3.one * 0.5f), ("Length", 4));
        Play.Wait(1);
        // The obstacle at z -2 touches the second of three segments, so that segment and the one
        // behind it are cut and one is left. This does not fail the level.
        Assert.Single(Play.Segments);
        Assert.False(Play.Shown("FailedPanel"));
    }

    [Fact]
    public void HittingAnObstacleCostsOneSavedLifeOnceAndOpensTheFailedPanel_RetryAndRReload()
    {
        Play.Track(() =>
        {
            Level.Obstacle("Obstacle", new Vector3(-0.3f, 0.75f, 2), Vector3.one * 1.5f);
            Level.Obstacle("Obstacle", new Vector3(0.3f, 0.75f, 2), Vector3.one * 1.5f);
        });
        int vibrations = Handheld.vibrations;
        Play.Run(60);
        // Two overlapping obstacles cost only one life, 3 to 2, and show the failed panel once,
        // though they vibrate at least twice.
        Assert.Equal(2, PlayerPrefs.GetInt("Life", 3));
        Assert.Equal("2", Play.Text("Lives"));
        Assert.Single(Play.lines, "[shown] Canvas/FailedPanel");
        Assert.Contains("[particles] HitParticle(Clone)", Play.lines);
        Assert.True(Handheld.vibrations >= vibrations + 2);
        Assert.True(Play.Head.position.z < 1.2f);

        Play.Click("btn_retry");
        Assert.Contains("[scene] load 0", Play.lines);
        Assert.False(Play.Shown("FailedPanel"));
        // Retry reloads the scene and keeps the lowered lives.
        Assert.Equal("2", Play.Text("Lives"));

        Play.lines.Clear();
        Play.Key(KeyCode.R);
        Assert.Contains("[scene] load 0", Play.lines);
    }

    [Fact]
    public void SinkingBelowTheLimitOverWaterIsDeath()
    {
        Play.Scene(() =>
        {
            var screens = Level.Basics();
            Level.Ground("Ground", new Vector3(0, -0.5f, 0), new Vector3(7, 1, 4));
            // The main ground ends near z 2. A lower bank and then the water follow, so the head
            // drops as it runs.
            Level.Ground("GroundBank", new Vector3(0, -3, 3), new Vector3(7, 1, 2));
            Level.Obj("Water", null, new Vector3(0, -3.5f, 7), new Vector3(7, 1, 6)).AddComponent<BoxCollider>();
            Level.Player(screens);
        });
        Play.Run(80);
        // At frame 80 the head is already below -1.35 without failing, so the death limit lies
        // lower. By frame 100 the failed panel shows and a life is lost.
        Assert.True(Play.Head.position.y < -1.35f);
        Assert.False(Play.Shown("FailedPanel"));
        Play.Hold(20);
        Assert.True(Play.Shown("FailedPanel"));
        Assert.Equal(2, PlayerPrefs.GetInt("Life", 3));
    }
}
