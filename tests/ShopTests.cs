/*
 * Checks the upgrade buttons, the heart and coin shops and the debug keys, all through saved data.
 * Purchases read and write Money, Life, Length, LengthLevel and Income, and the tests check both
 * the saved values and the texts shown. The last test also reads the saved-data file directly.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
    static Image Button(string name) => GameObject.Find(name).GetComponent<Image>();

    [Fact]
    public void AnUpgradeTakesItsRoundedPriceRaisesItsLevelAndGreysTheButtonsNowTooDear()
    {
        Play.Track(null, ("Money", 100));
        Play.Wait(1);
        var purchasable = Button("btn_length").color;
        // The Length upgrade costs 50, which Money 100 can pay. It then costs 153, more than the
        // 50 left, so its button turns gray. The income button keeps its purchasable colour.
        Assert.Equal("50", Play.Text("LengthPrice"));
        Play.Click("btn_length");
        Assert.Equal(50, PlayerPrefs.GetInt("Money"));
        Assert.Equal(2, PlayerPrefs.GetInt("LengthLevel"));
        Assert.Equal(2, PlayerPrefs.GetInt("Length"));
        Assert.Single(Play.Segments);
        Assert.Equal("153", Play.Text("LengthPrice"));
        Assert.Equal(Color.gray, Button("btn_length").color);
        Assert.Equal(purchasable, Button("btn_income").color);

        int vibrations = Handheld.vibrations;
        Play.Click("btn_length");
        // A purchase the player cannot afford takes no money, plays the failed animation and
        // vibrates once.
        Assert.Equal(50, PlayerPrefs.GetInt("Money"));
        Assert.Contains("[animation] Canvas/btn_length: FailedPurchaseButtonAnim", Play.lines);
        Assert.Equal(vibrations + 1, Handheld.vibrations);

        Play.Click("btn_income");
        // Income costs 30: Money drops from 50 to 20, Income becomes 10, and the button greys
        // because 20 no longer covers the next price.
        Assert.Equal(20, PlayerPrefs.GetInt("Money"));
        Assert.Equal(10, PlayerPrefs.GetInt("Income"));
        Assert.Equal(Color.gray, Button("btn_income").color);

        Play.Key(KeyCode.R);
        Play.Wait(1);
        // After the reload Length 2 gives a single segment, and the level label shows 2.
        Assert.Single(Play.Segments);
        Assert.Equal("2\nLV", Play.Text("LengthLevel"));
    }

    [Fact]
    public void AHeartPackWithEnoughCoinsAddsSavedLivesAndTheSnakeStaysWhileAShopIsOpen()
    {
        Play.Track(null, ("Money", 150));
        Play.Click("btn_openHeartShopMain");
        Assert.True(Play.Shown("ShopHeartDialog"));
        Play.Drag(1, 10);
        // While a shop dialog is open, a drag does not start the run.
        Assert.Equal(0, Play.Head.position.z);
        Play.Click("btn_hearts1");
        // The first heart pack costs 100 coins for one life: Money 150 becomes 50 and Life becomes
        // 4. A second click with only 50 left changes nothing.
        Assert.Equal(50, PlayerPrefs.GetInt("Money"));
        Assert.Equal(4, PlayerPrefs.GetInt("Life"));
        Assert.Equal("4", Play.Text("Lives"));
        Play.Click("btn_hearts1");
        Assert.Equal(50, PlayerPrefs.GetInt("Money"));
        Assert.Equal(4, PlayerPrefs.GetInt("Life"));
        Play.Click("btn_closeHeartShop");
        Play.Click("btn_openCoinShopMain");
        Assert.True(Play.Shown("ShopDialog"));
        Play.Click("btn_closeCoinShop");
        Assert.False(Play.Shown("ShopDialog"));

        Engine.mousePosition = GameObject.Find("btn_length").transform.position;
        // A drag that starts over an upgrade button does not start the run either.
        Play.Drag(1, 10);
        Assert.Equal(0, Play.Head.position.z);
    }

    [Fact]
    public void AShopOpensOverThePanelOrShopThatOpensIt()
    {
        Play.Track(() => Level.Obstacle("Obstacle", new Vector3(0, 0.75f, 2), Vector3.one * 1.5f), ("Money", 150));
        Play.Run(60);
        Play.Click("btn_openHeartShop");
        Play.Click("btn_hearts1");
        Assert.Equal(50, PlayerPrefs.GetInt("Money"));
        // Hitting the obstacle cost one of the 3 lives. Buying a pack from the heart shop opened
        // over the failed panel brings Life back to 3.
        Assert.Equal(3, PlayerPrefs.GetInt("Life"));
        Play.Click("btn_openCoinShop");
        Play.Click("btn_coinPack1");
        // The coin shop opened from the heart shop leads on to the pay panel and leaves Life
        // unchanged.
        Assert.True(Play.Shown("PayPanel"));
        Assert.Equal("$1", Play.Text("Deposit"));
        Assert.Equal(3, PlayerPrefs.GetInt("Life"));
    }

    [Fact]
    public void TheNoLivesDialogLeadsToTheHeartShop()
    {
        Play.Track(null, ("Life", 0));
        Play.Drag(1, 2);
        // With no lives the drag opens the NoLivesDialog; its button closes it and opens the heart
        // shop.
        Play.Click("btn_noLives");
        Assert.False(Play.Shown("NoLivesDialog"));
        Assert.True(Play.Shown("ShopHeartDialog"));
    }

    [Fact]
    public void MAddsAHundredSavedCoinsAndF1ClearsTheSavedData()
    {
        Play.Track(null, ("Level", 2));
        Play.Key(KeyCode.M);
        Assert.Equal("100", Play.Text("Money"));
        // M adds 100 to the unset Money and writes it straight to the saved-data file. F1 deletes
        // every key and leaves the file empty.
        Assert.Contains("Money=100", File.ReadAllLines(PlayerPrefs.path));
        Play.Key(KeyCode.F1);
        Assert.False(PlayerPrefs.HasKey("Money"));
        Assert.False(PlayerPrefs.HasKey("Level"));
        Assert.Empty(File.ReadAllLines(PlayerPrefs.path));
    }
}
