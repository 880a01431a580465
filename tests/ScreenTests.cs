/*
 * Checks the on-screen bars, the tutorial hint, the decision timer and the effects. Each test
 * builds a track, runs or waits a set number of frames, and reads texts, image fill amounts and
 * the trace. The saved Level picks the decision texts and how many Done marks are shown, and these
 * start over past the last entry.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreenTests
{
    [Fact]
    public void TheBarsAndChoicesShowTheSavedLevelAndTheProgressBarFillsTowardTheFinishLine()
    {
        // A finish line tagged FinishLine at z 10 gives the progress bar its target. With saved
        // Level 3, the next level reads 4 and both choices name 3.
        Play.Track(() => Level.Obj("Finish", null, new Vector3(0, 0.6f, 10)).tag = "FinishLine", ("Level", 3));
        Play.Wait(1);
        Assert.Equal("4", Play.Text("NextLevel"));
        Assert.Equal("Grow 3", Play.Text("Decision1"));
        Assert.Equal("Eat 3", Play.Text("Decision2"));
        Assert.Equal(3, Object.FindObjectsOfType<Image>().Count(i => i.name == "Done"));
        Play.Run(100);
        // A fill of 0.3 matches three done out of the level's ten entries.
        Assert.Equal(0.3f, GameObject.Find("Line").GetComponent<Image>().fillAmount, 2);
        // After 100 frames the head is about halfway to the finish at z 10.
        Assert.InRange(GameObject.Find("ProgressBar").GetComponent<Image>().fillAmount, 0.4f, 0.6f);

        // Past the last entry (the level has ten) the bar and the choices start over.
        Play.Track(null, ("Level", 11));
        Play.Wait(1);
        Assert.Equal("Grow 1", Play.Text("Decision1"));
        Assert.Equal(1, Object.FindObjectsOfType<Image>().Count(i => i.name == "Done"));
        Assert.Equal(0, Engine.errors);
    }

    [Fact]
    public void ATutorialSensorShowsItsHintOnceAndTheBoxHidesAfterItsTime()
    {
        Play.Track(() =>
        {
            var sensor = Level.Sensor<TutorialBoxSensor>("TutorialBoxSensor", null, new Vector3(0, 1, 2), new Vector3(7, 3, 1));
            // The sensor spans the whole ground, so the head is sure to cross it; the hint then
            // shows for 1 second.
            sensor.GetComponent<TutorialBoxSensor>().tutorialShowDuration = 1;
        });
        Play.Run(60);
        Assert.True(Play.Shown("EatSnake"));
        Assert.Single(Play.lines, "[animation] Canvas/TutorialBox: TutorialBoxIn");
        // The sensor is removed after it fires, so the hint box slides in only once. It has not
        // slid out after 60 frames but has after 120.
        Assert.False(Play.Shown("TutorialBoxSensor"));
        Assert.DoesNotContain("[animation] Canvas/TutorialBox: TutorialBoxOut", Play.lines);
        Play.Hold(60);
        Assert.Contains("[animation] Canvas/TutorialBox: TutorialBoxOut", Play.lines);
    }

    [Fact]
    public void TheDecisionTimerAppearsAfterItsDelayCountsDownRecoloursAndHides()
    {
        Play.Track(null);
        // The timer is still hidden at frame 170 and has appeared by frame 190.
        Play.Wait(170);
        Assert.False(Play.Shown("Timer"));
        Assert.Equal("Coach", Play.Text("Name"));
        Play.Wait(20);
        Assert.True(Play.Shown("Timer"));
        var timer = GameObject.Find("Timer").GetComponent<Image>();
        Play.Wait(240);
        Assert.True(Play.Shown("Timer"));
        // The count has reached 1 by frame 430. By frame 500 the timer is hidden, its fill is 0
        // and its colour has turned red.
        Assert.Equal("1", Play.Text("Count"));
        Play.Wait(70);
        Assert.False(Play.Shown("Timer"));
        Assert.Equal(0, timer.fillAmount);
        Assert.Equal(Color.red, timer.color);
    }

    [Fact]
    public void LabelsFaceTheCameraFlamesToggleEveryTwoSecondsAndSmokePlaysOnTheGround()
    {
        Play.Track(() =>
        {
            var flame = Level.Obstacle("FlameObstacle", new Vector3(2, 0.75f, 20), Vector3.one);
            flame.AddComponent<FlameControl>();
            Level.Obj("Flame", flame.transform, Vector3.zero).AddComponent<UnityEngine.VFX.VisualEffect>();
        });
        Play.Wait(1);
        // The head's smoke effect is switched on in the first frame.
        Assert.Contains("[effect on] Head(Clone)/Smoke", Play.lines);
        var label = Play.Head.Find("Label");
        var toCamera = (Camera.main.transform.position - label.position).normalized;
        // The label's forward points almost straight away from the camera, which is how a UI label
        // faces it.
        Assert.True(Vector3.Dot(label.forward, toCamera) < -0.99f);
        Play.Wait(65);
        // The flame has switched on by frame 66 and has switched off again within the next 120
        // frames.
        Assert.Contains("[effect on] FlameObstacle/Flame", Play.lines);
        Play.Wait(120);
        Assert.Contains("[effect off] FlameObstacle/Flame", Play.lines);
    }
}
