/*
 * Tests rival snakes and the pipe. Rival puts a stop sensor in front of a rival snake, so its head
 * halts where the player can meet it. Whether the rival is smaller than the player decides what
 * happens. A smaller rival is coloured good, and its parts are bitten and then its head is eaten.
 * A larger one is coloured bad and blocks the player like a wall. The pipe test checks that the
 * head rides a positioner with steering ignored until the SetPlayerFree event.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RivalAndPipeTests
{
    // A rival whose head stops at a stop sensor 1.8 ahead of where it spawns.
    static SnakeController Rival(float x, float z, int parts)
    {
        // The sensor sits 2.48 ahead of the spawn. With a spawn at z 3.02, the test below finds
        // the head stopped at z 4.77.
        Level.Sensor<TransparentSensorEnemyStop>("EnemyStop", null, new Vector3(x, 1, z + 2.48f), new Vector3(1, 3, 0.5f));
        return Level.Snake("SnakeEnemy", new Vector3(x, 0.6f, z), parts);
    }

    static List<GameObject> Parts(SnakeController snake) => Play.Field<List<GameObject>>(snake, "segments");

    [Fact]
    public void ThePlayerBitesASmallerRivalsPartThenEatsItWhole()
    {
        SnakeController rival = null;
        Play.Track(() =>
        {
            // A rival with 2 parts against a player with Length 3 (two segments) is the smaller
            // one.
            rival = Rival(0, 3.02f, 2);
            Level.Sensor<TutorialBoxSensor>("TutorialBoxSensor", rival.transform, Vector3.zero, new Vector3(3, 3, 4))
                .GetComponent<TutorialBoxSensor>().typeOfTutorialToShow = TutorialBox.TutorialType.EatSnake;
        }, ("Length", 3));
        Play.Wait(1);
        var rivalHead = rival.GetHeadTransform();
        // By the first frame the tutorial sensor has been moved under the rival's head.
        Assert.Equal(rivalHead, GameObject.Find("TutorialBoxSensor").transform.parent);
        Play.Run(60);
        Assert.Equal(4.77f, rivalHead.position.z, 2);
        Assert.Equal("EnemyGood", rivalHead.GetComponent<MeshRenderer>().material.name);
        Assert.Contains("[shown] Canvas/EatSnake", Play.lines);
        // The player's two segments become three once the rival's only segment is bitten, and the
        // rival's part list is left empty.
        Assert.Equal(3, Play.Segments.Count);
        Assert.Empty(Parts(rival));

        Play.Hold(30);
        // Eating the head adds a fourth segment and removes the rival, its head and its enemy
        // sensor.
        Assert.Equal(4, Play.Segments.Count);
        Assert.Single(Object.FindObjectsOfType<SnakeController>());
        Assert.Empty(Object.FindObjectsOfType<EnemySensor>());
        Assert.DoesNotContain(Object.FindObjectsOfType<HeadOfSnake>(), h => h.name.Contains("Enemy"));
    }

    [Fact]
    public void AGoodRivalsHeadMetOffItsCentreLineIsEatenWhole()
    {
        // The rival is offset 0.6 from the centre line and has only its head, so the player's
        // single segment becomes two.
        Play.Track(() => Rival(0.6f, 3.02f, 1), ("Length", 2));
        Play.Run(90);
        Assert.Equal(2, Play.Segments.Count);
        Assert.Single(Object.FindObjectsOfType<SnakeController>());
        Assert.Empty(Object.FindObjectsOfType<EnemySensor>());
    }

    [Fact]
    public void ALargerRivalIsColouredBadAndIsAWallWhosePartsAreNotBitten()
    {
        SnakeController rival = null;
        Play.Track(() => rival = Rival(0, 5.02f, 3));
        Play.Run(120);
        // The player has no segments, so the three-part rival is larger and the head is held short
        // of it, between z 3.5 and 3.7.
        Assert.InRange(Play.Head.position.z, 3.5f, 3.7f);
        Assert.Empty(Play.Segments);
        Assert.Equal(2, Parts(rival).Count);
        Assert.All(Parts(rival), p => Assert.True(p.CompareTag("CannotGoThrough")));
        Assert.Equal("EnemyBad", Parts(rival)[0].GetComponent<MeshRenderer>().material.name);
        Assert.Equal(rival.badColorDark, rival.GetHeadTransform().Find("Label/Arrow").GetComponent<Image>().color);
        Assert.Equal(rival.badColor, rival.GetHeadTransform().Find("Label/Bubble").GetComponent<Image>().color);
    }

    [Fact]
    public void ARivalOfEqualSizeTurnsGoodWhenThePlayerGrowsToIt()
    {
        SnakeController rival = null;
        Play.Track(() =>
        {
            rival = Rival(-2, 20, 3);
            Level.Pickup(new Vector3(0, 0.6f, 1));
            Level.Pickup(new Vector3(0, 0.6f, 2));
        });
        // Before the player grows, the equal three-part rival is still coloured bad.
        Play.Wait(40);
        Assert.Equal("EnemyBad", rival.GetHeadTransform().GetComponent<MeshRenderer>().material.name);
        Play.Run(60);
        // Two pickups give the player two segments. That matches the rival, whose head turns good
        // and whose segment loses its CannotGoThrough tag.
        Assert.Equal(2, Play.Segments.Count);
        Assert.Equal("EnemyGood", rival.GetHeadTransform().GetComponent<MeshRenderer>().material.name);
        Assert.Equal("Untagged", Parts(rival)[1].tag);
    }

    [Fact]
    public void ARivalDodgesOnlyWhatItsSensorMaskSeesAndStopsAfterItsSeconds()
    {
        SnakeController dodging = null, blind = null;
        Play.Track(() =>
        {
            dodging = Level.Snake("SnakeEnemyA", new Vector3(-1.5f, 0.6f, 10), 1);
            // Only the piece built by Level.Obstacle moves the first rival's sensor; the plain
            // crate with a BoxCollider leaves the second rival's sensor at x 1.5.
            Level.Obstacle("Obstacle", new Vector3(-1.5f, 0.75f, 14), Vector3.one);
            blind = Level.Snake("SnakeEnemyB", new Vector3(1.5f, 0.6f, 10), 1);
            blind.stopEnemyAfterSeconds = 1;
            Level.Obj("Crate", null, new Vector3(1.5f, 0.75f, 14)).AddComponent<BoxCollider>();
        });
        Play.Run(50);
        Assert.NotEqual(-1.5f, dodging.enemySensor.position.x);
        Assert.Equal(1.5f, blind.enemySensor.position.x);
        Play.Hold(30);
        float z = blind.GetHeadTransform().position.z;
        Play.Hold(30);
        // With stopEnemyAfterSeconds at 1, the blind rival's head has stopped by frame 110 and
        // does not move over the next 30 frames, while the dodging rival passes z 14.
        Assert.Equal(z, blind.GetHeadTransform().position.z);
        Assert.True(dodging.GetHeadTransform().position.z > 14);
    }

    [Fact]
    public void ThePipeCarriesTheHeadOverItWithSteeringLockedUntilItsEventFreesItAndItEasesDown()
    {
        Play.Track(() => Level.Pipe(3), ("Length", 3));
        Play.Run(60);
        var positioner = GameObject.Find("Positioner").transform;
        Assert.Equal(positioner, Play.Head.parent);
        Assert.Contains("[animation] Pipe: PipeRide", Play.lines);
        // Dragging while riding the pipe is ignored: the head stays on the positioner at x 0 while
        // being lifted and carried forward.
        Play.Drag(2, 10);
        Assert.True(Vector3.Distance(positioner.position, Play.Head.position) < 0.01f);
        Assert.Equal(0f, Play.Head.position.x);
        Assert.True(Play.Head.position.y > 2 && Play.Head.position.z > 4);

        Play.Wait(90);
        Assert.Contains("SetPlayerFree", Play.lines);
        // After the event the head is no longer parented, has eased back to y 0.6 and sits at z 9.
        Assert.Null(Play.Head.parent);
        Assert.Equal(0.6f, Play.Head.position.y, 1);
        Assert.Equal(9f, Play.Head.position.z, 1);
        Play.Drag(2, 10);
        Assert.True(Play.Head.position.x > 1);
        Assert.Null(GameObject.Find("EndOfPipe"));
        // Steering works again, EndOfPipe is gone, and SetPlayerFree has been traced twice in the
        // run.
        Assert.Equal(2, Play.lines.Count(l => l == "SetPlayerFree"));
    }
}
