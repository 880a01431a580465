/*
 * Drives the level's finish and the completed panel that follows it. Finish builds a short ground
 * with a confetti sensor at z 8 and a level end, and the saved Length sets how many parts reach
 * the holes. Completed opens the panel directly with saved Income 10 and Money 5, sets the ground
 * multiplier before Start can run, and waits for the multiplier swing to move. The payout tests
 * then check that Continue and Get X5 each pay once and lead on to the next level.
 */
using UnityEngine;
using Xunit;

public class FinishTests
{
    static void Finish(int length) => Play.Scene(() =>
    {
        var screens = Level.Basics();
        Level.Ground("Ground", new Vector3(0, -0.5f, 4), new Vector3(7, 1, 12));
        Level.Sensor<ConfettiSensor>("ConfettiSensor", null, new Vector3(0, 1, 8), new Vector3(7, 3, 0.5f))
            .AddComponent<ParticleSystem>().playOnAwake = false;
        Level.LevelEnd(25);
        Level.Player(screens);
    }, ("Length", length));

    [Fact]
    public void EachFinishLineShootsTheHeadIntoItsHolesAndTheLastPartWinsTheZonesMultiplier()
    {
        Finish(3);
        Play.Run(240);
        Assert.Contains("[particles] ConfettiSensor", Play.lines);
        // The head is pulled onto the centre line, x 0, as it is shot toward the holes.
        Assert.Equal(0f, Play.Head.position.x, 2);
        Play.Wait(120);
        // With three parts, the last part lands in the zone whose multiplier trace reads 2.
        Assert.Contains("WON__2", Play.lines);
        Assert.Contains("[particles] Confetti(Clone)", Play.lines);
        Assert.Contains("[animation] Head(Clone): ScaleUpDown", Play.lines);
        Assert.True(Play.Shown("CompletedPanel"));
        Play.Wait(1);
        Assert.Equal("80", SnakeController.Player.completedPanel.GetComponent<CompletedPanelManager>().offerMoneyText.text);
    }

    [Fact]
    public void ATwoDigitZoneLabelGivesItsWholeMultiplier()
    {
        // Nineteen parts reach a zone with a two-digit label, and the trace shows the whole 10
        // being used.
        Finish(19);
        Play.Run(240);
        Play.Wait(800);
        Assert.Contains("WON__10", Play.lines);
    }

    static CompletedPanelManager Completed()
    {
        Play.Track(null, ("Income", 10), ("Money", 5));
        Play.Wait(1);
        var panel = SnakeController.Player.completedPanel;
        panel.SetActive(true);
        // Set while Start has not run yet (see EngineRulesTests), so the panel's first frame
        // already uses multiplier 2.
        panel.GetComponent<CompletedPanelManager>().offerMoneyAmountMulitplierGround = 2;
        Play.Wait(125);
        return panel.GetComponent<CompletedPanelManager>();
    }

    [Fact]
    public void ContinuePaysTheMultiplierTheSwingHasReachedOnceAndTheLandedCoinsLoadTheNextLevel()
    {
        Completed();
        Play.Wait(30);
        Assert.Equal("100", Play.Text("Offer"));
        Assert.Equal("Level 1\nCompleted!", Play.Text("LevelCompleted"));
        Assert.Equal("GET X5", Play.Text("btn_getX5Label"));
        // The second click must not pay again, so Money still reads the saved 5 until the coins
        // land.
        Play.Click("btn_continue");
        Play.Click("btn_continue");
        Assert.Equal(5, PlayerPrefs.GetInt("Money"));
        Play.Wait(60);
        // The coins add 400 to the saved 5. The single MultiplierX4 trace ties this to the swing
        // reaching 4, and 4 times the 100 offer is 400.
        Assert.Equal(405, PlayerPrefs.GetInt("Money"));
        Assert.Equal(2, PlayerPrefs.GetInt("Level"));
        Assert.Single(Play.lines, "[animation] Canvas/MultiplierBar: MultiplierX4");
        Assert.Contains("[scene] load 0", Play.lines);
        Assert.Equal("405", Play.Text("Money"));
    }

    [Fact]
    public void GetX5PaysFiveTimesTheOfferAfterTheAdOnce()
    {
        var completed = Completed();
        // Clicking Get X5 twice and then Continue still plays the ad only once.
        Play.Click("btn_getX5");
        Play.Click("btn_getX5");
        Play.Click("btn_continue");
        Assert.Single(Play.lines, "[ad] rewarded ad watched");
        // The ad service reporting the reward a second time pays and advances nothing more.
        completed.HandleReward();
        Play.Wait(60);
        // The payout is 5 times the 100 offer on top of the saved 5, and it is paid only once even
        // though the reward was reported twice.
        Assert.Equal(505, PlayerPrefs.GetInt("Money"));
        Assert.Equal(2, PlayerPrefs.GetInt("Level"));
    }

    [Fact]
    public void TheFreeUpgradeShowsOnSomeLoadsAndGrantsItsUpgradeWithoutChargeAfterTheAd()
    {
        Play.Track(null, ("Money", 0));
        Play.Wait(1);
        int loads = 1;
        // The loop has no bound of its own. The assert after it expects the button to appear
        // before the tenth load.
        while (!Play.Shown("btn_freeUpgrade"))
        {
            Play.Key(KeyCode.R);
            Play.Wait(1);
            loads++;
        }
        Assert.True(loads < 10);
        Play.Click("btn_freeUpgrade");
        Assert.Contains("[ad] rewarded ad watched", Play.lines);
        // The upgrade raises LengthLevel and Length to 2 and leaves Money at 0. The segment list
        // stays at one, so the new length is not applied to the snake already in play.
        Assert.Equal(2, PlayerPrefs.GetInt("LengthLevel"));
        Assert.Equal(2, PlayerPrefs.GetInt("Length"));
        Assert.Equal(0, PlayerPrefs.GetInt("Money"));
        Assert.Single(Play.Segments);
        Assert.False(Play.Shown("btn_freeUpgrade"));
    }
}
