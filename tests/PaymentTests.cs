/*
 * Runs the coin purchase against a local PaymentCenter. Paying creates an order at the center,
 * opens the web view on that order's pay page, and the game then polls the order until the test
 * sets it paid (3) or failed (2), or until the waiting gives up. A disposed center's url gives a
 * server that cannot be reached. The last test rebuilds the request signature by hand and compares
 * it with the one AddSignature writes.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using LitJson;
using UnityEngine;
using Xunit;

public class PaymentTests
{
    // Opens coin pack 1 ($1 for 100 coins) with 5 coins, pays, and returns the order the center recorded.
    static string Pay(PaymentCenter center, string url = null)
    {
        // The payment url falls back to the given center's own url; a test can pass another url to
        // point the game elsewhere.
        Level.paymentUrl = url ?? center.url;
        Play.Track(null, ("Money", 5));
        Play.Click("btn_openCoinShopMain");
        Play.Click("btn_coinPack1");
        Assert.Equal("$1", Play.Text("Deposit"));
        Assert.Equal("100", Play.Text("DepositCoins"));
        Assert.Equal("105", Play.Text("BalanceAfter"));
        Play.Click("btn_pay");
        Play.Wait(2);
        // SingleOrDefault returns null when no order reached the center, which the
        // unreachable-server test asserts.
        return center.orders.Keys.SingleOrDefault();
    }

    [Fact]
    public void APaidOrderAddsTheCoinsAndClosesTheDialogs()
    {
        using var center = new PaymentCenter();
        var order = Pay(center);
        Assert.Equal("1", center.orders[order].amount);
        Assert.Contains($"[web view] {center.url}/pay/{order}", Play.lines);
        Assert.True(Play.Shown("PaymentPanel"));
        Play.Wait(150);
        // Before any status is set, polling only warns and the saved Money stays at 5.
        Assert.Contains("[warning] wait for more time", Play.lines);
        Assert.Equal(5, PlayerPrefs.GetInt("Money"));
        // Status 3 is the paid case. Within 130 frames the 100 coins are added and every payment
        // dialog and the web view are closed.
        center.SetStatus(order, 3);
        Play.Wait(130);
        Assert.Equal(105, PlayerPrefs.GetInt("Money"));
        Assert.False(Play.Shown("PaymentPanel") || Play.Shown("PayPanel") || Play.Shown("ShopDialog") || Play.Shown("Waiting"));
        Assert.Contains("[web view closed]", Play.lines);
    }

    [Fact]
    public void AFailedOrderShowsTheDepositFailedDialog()
    {
        using var center = new PaymentCenter();
        center.SetStatus(Pay(center), 2);
        Play.Wait(130);
        Assert.True(Play.Shown("DepositFailed"));
        Assert.Equal(5, PlayerPrefs.GetInt("Money"));
    }

    [Fact]
    public void ClosingThePageAsksOnceMoreAndRetriesOnceThenStopsWaiting()
    {
        using var center = new PaymentCenter();
        Pay(center);
        // Closing the page keeps polling behind a Waiting sign. It warns twice over the next 120
        // frames and then hides the sign without paying.
        Play.Click("btn_close");
        Assert.True(Play.Shown("Waiting"));
        Assert.False(Play.Shown("PaymentPanel"));
        Play.Wait(60);
        Assert.True(Play.Shown("Waiting"));
        Play.Wait(60);
        Assert.False(Play.Shown("Waiting"));
        Assert.Equal(2, Play.lines.Count(l => l == "[warning] wait for more time"));
        Assert.Equal(5, PlayerPrefs.GetInt("Money"));
    }

    [Fact]
    public void AnUnreachableServerHidesTheWaitingSign()
    {
        using var center = new PaymentCenter();
        var gone = new PaymentCenter();
        gone.Dispose();
        Assert.Null(Pay(center, gone.url));
        Assert.False(Play.Shown("Waiting"));
        Assert.Contains(Play.lines, l => l.StartsWith("[error] web err"));
    }

    [Fact]
    public void TheSignatureIsTheMd5OfTheSortedBase64PairsAndTheSecret()
    {
        Play.Track(null);
        var data = new JsonData();
        data["nonce"] = "abc";
        data["amount"] = "1";
        data["callback_url"] = "";
        PaymentCtrl.instance.AddSignature(data);
        string B(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
        // Keys are taken in sorted order. Each key and its value is Base64 encoded and appended,
        // and the pairs are joined by '&'. The empty callback_url adds only its encoded key, since
        // an empty string encodes to nothing. A final '&' and the app secret end the string.
        var content = B("amount") + B("1") + "&" + B("callback_url") + "&" + B("nonce") + B("abc") + "&" + Play.Field<string>(PaymentCtrl.instance, "appSecret");
        // The expected signature is the lowercase hex of that string's MD5.
        var md5 = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(content))).ToLower();
        Assert.Equal(md5, data["signature"].ToString());
    }
}
