/*
 * Drives ad behaviour through the host and reads the "ad:" lines it prints. The tests cover a
 * banner and an interstitial at start, one AdmobMan kept across scene loads, and loads retried
 * once MobileAds.NetworkOn is back. They also cover banner, interstitial and video taps counted in
 * PlayerPrefs with a daily cap, and the Gift button in scene 1 showing a video and storing the
 * shield reward.
 */
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class AdTests : Play
{
    [Fact]
    public void Ads_SetUpOnceAndInterstitialShownWhenTheGameSceneStarts()
    {
        Host.Start();
        Engine.Run(0.1f);
        var ads = AdmobMan.Intence;
        Assert.Single(Reported("ad: banner up at Top"));
        Assert.True(AdmobMan.InterstitialObj.IsLoaded());
        LoadScene(0);
        // Reloading scene 0 must keep the first AdmobMan as the only one.
        Assert.Same(ads, Assert.Single(Object.FindObjectsOfType<AdmobMan>()));
        // Reported only returns lines since its last call, so the banner line is not seen again
        // here.
        Assert.Equal(new[] { "ad: interstitial shown" }, Reported("ad:"));
        Engine.Run(1.1f);
        Assert.True(AdmobMan.InterstitialObj.IsLoaded());
    }

    [Fact]
    public void Ads_LoadAgainAfterAFailureOrAClose()
    {
        MobileAds.NetworkOn = false;
        Host.Start();
        Engine.Run(0.2f);
        Assert.Empty(Reported("ad:"));
        Assert.False(AdmobMan.InterstitialObj.IsLoaded());
        Do("network on", "wait 0.1");
        Assert.Single(Reported("ad: banner up at Top"));
        Assert.True(AdmobMan.InterstitialObj.IsLoaded());
        Do("tap banner", "wait 0.1");
        // Tapping the banner takes it down and puts a new one up.
        Assert.Equal(new[] { "ad: banner down", "ad: banner up at Top" }, Reported("ad: banner"));
    }

    [Fact]
    public void AdClicks_CountedAndCappedForTheDay()
    {
        Host.Start();
        Do("wait 0.1", "tap banner");
        Assert.Equal("1", PlayerPrefs.GetString("TotalAdClick"));
        Assert.Equal(System.DateTime.Now.ToString("yyyy/MM/dd"), PlayerPrefs.GetString("LastAdClick"));
        LoadScene(0);
        // The interstitial, the video and a second banner tap bring the count to 4, after which
        // the banner goes down and does not come back.
        Do("tap interstitial", "wait 1.1");
        LoadScene(1);
        Do("press Gift", "tap video", "wait 1.1", "tap banner", "wait 0.1");
        Assert.Equal("4", PlayerPrefs.GetString("TotalAdClick"));
        Assert.Equal("ad: banner down", Reported("ad:").Last());
        Engine.Run(1.1f);
        LoadScene(0);
        Engine.Run(0.1f);
        Assert.Empty(Reported("ad:"));
        // Moving the stored day into the past makes the next scene load clear the count.
        PlayerPrefs.SetString("LastAdClick", "2000/01/01");
        LoadScene(0);
        Assert.Equal("", PlayerPrefs.GetString("TotalAdClick"));
    }

    [Fact]
    public void Gift_ShowsALoadedVideoAtOnceAndGrantsTheShield()
    {
        Host.Start();
        Engine.Run(0.1f);
        LoadScene(1);
        // Every line starts with the empty string, so this drops all reports so far.
        Reported("");
        Assert.Contains("texts \"Loading....!\"", Do("press Gift"));
        Assert.Equal(new[] { "ad: video shown" }, Reported("ad:"));
        Engine.Run(1.1f);
        Assert.Equal("True", PlayerPrefs.GetString("RewardClientAShield"));
        Assert.Single(Reported("sound: Ninja"));
        Assert.StartsWith("scene 0", Host.Screen());
    }

    [Fact]
    public void Gift_WaitsForALateVideoAndTellsOfAFailedLoad()
    {
        MobileAds.NetworkOn = false;
        Host.Start();
        LoadScene(1);
        Do("press Gift", "wait 0.1");
        Assert.Equal("Loading....! , Need A Strong Network Connection !", RewardSceneMan.Intence.StatusText.text);
        Assert.Empty(Reported("ad:"));
        // The scene is still waiting, so the video shows as soon as it loads, with no second
        // press.
        Do("network on", "wait 0.1");
        Assert.Equal(new[] { "ad: video shown" }, Reported("ad: video"));
        Engine.Run(1.1f);
        Assert.Equal("True", PlayerPrefs.GetString("RewardClientAShield"));
    }
}
