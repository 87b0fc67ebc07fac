/*
 * Plays the game scene (0) and the reward scene (1) through the host. The tests cover the score
 * board read from PlayerPrefs, the Play button, and lane moves by buttons, touches and arrow keys.
 * They also cover drop timing and its speed-up with the score, pickup and reward shields, a hit
 * ending the round, going back from the reward scene, the Android calls and the decorations. Tests
 * that need exact drops call Round to clear the random ones, then place obstacles with Drop.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class GameTests : Play
{
    /// <summary>
    /// Read on each access, so these follow the instances of whichever scene is loaded.
    /// </summary>
    private static ObstacleDropper Dropper => ObstacleDropper.Intence;
    private static NinjaMan Ninja => NinjaMan.Intence;

    /// <summary>
    /// In the rows, a last score of 7 under 12 keeps 12, and 20 over 12 becomes the stored highest.
    /// With no stored highest the last score 5 is taken, and with no last score both texts show 0
    /// while the stored 9 is left alone.
    /// </summary>
    [Theory]
    [InlineData("7", "12", "7 M", "Highest 12 M", "12")]
    [InlineData("20", "12", "20 M", "Highest 20 M", "20")]
    [InlineData("5", "", "5 M", "Highest 5 M", "5")]
    [InlineData("", "9", "0 M", "Highest 0 M", "9")]
    public void ScoreBoard_ShowsLastScoreAndKeepsTheHighest(string last, string highest, string lastText, string highestText, string stored)
    {
        // An empty column leaves the key unset.
        if (last != "") PlayerPrefs.SetString("LastScore", last);
        if (highest != "") PlayerPrefs.SetString("HighestScore", highest);
        Host.Start();
        Assert.Equal(lastText, ScoreBoardMan.Intence.UILastScore.text);
        Assert.Equal(highestText, ScoreBoardMan.Intence.UIHighestScore.text);
        Assert.Equal(stored, PlayerPrefs.GetString("HighestScore"));
    }

    [Fact]
    public void Play_HidesTheBoardAndUsesUpAStoredReward()
    {
        PlayerPrefs.SetString("RewardClientAShield", "True");
        Host.Start();
        // Set so the test can see Play clear it.
        NinjaMan.GameOver = true;
        Reported("sound:");
        var screen = Do("press Play");
        // Play gives a Pop, and putting on the stored reward shield gives a Ninja sound.
        Assert.Equal(new[] { "sound: Pop", "sound: Ninja" }, Reported("sound:"));
        Assert.Contains("buttons Left Right |", screen);
        Assert.False(ScoreBoardMan.Intence.gameObject.activeSelf);
        Assert.False(NinjaMan.GameOver);
        Assert.True(Dropper.BigShield.activeSelf);
        // The reward is used up, so the key reads back empty.
        Assert.Equal("", PlayerPrefs.GetString("RewardClientAShield"));
    }

    [Fact]
    public void StartButton_MovesOnceAndStartsTheDrops()
    {
        Host.Start();
        // Only the first lane press moves the ninja, because after it the Left and Right buttons
        // are gone.
        Assert.Contains("ninja right", Do("press Play", "press Right"));
        Assert.Equal("no button Right is up", Do("press Right"));
        Assert.Equal("no button Left is up", Do("press Left"));
        Assert.True(Dropper.StartTheGame);
        Assert.NotEmpty(Object.FindObjectsOfType<ObstacleMan>());
        Assert.Contains("ninja right", Do("wait 0.5"));
    }

    [Fact]
    public void Drops_ComeEveryHalfSecondFromTheThreeLanesAndFallAtThreeUnits()
    {
        Host.Start();
        Do("press Play", "press Left");
        var lanes = new[] { -2f, 0f, 2f };
        var spawned = new Dictionary<GameObject, int>();
        // Each obstacle is recorded with the frame in which it is first seen at the spawn height
        // 6.
        for (var frame = 0; frame < 100; frame++)
        {
            Engine.Frame();
            foreach (var o in Object.FindObjectsOfType<ObstacleMan>().Where(o => !spawned.ContainsKey(o.gameObject) && o.transform.position.y == 6))
                spawned[o.gameObject] = frame;
        }
        // Drops are 25 frames apart and fall 0.06 a frame, so the one first seen in frame 24 is at
        // 6 - 0.06 × 75 = 1.5 by frame 99.
        Assert.Equal(new[] { 24, 49, 74, 99 }, spawned.Values.OrderBy(f => f));
        foreach (var (o, frame) in spawned)
        {
            Assert.Contains(o.transform.position.x, lanes);
            Assert.Contains(o.GetComponent<SpriteRenderer>().sprite.name, new[] { "Bomb", "Ninja_Star", "Shield" });
            Assert.Equal(6 - 0.06f * (99 - frame), o.transform.position.y, 3);
        }
    }

    /// <summary>
    /// The rate falls from 0.5 to 0.4 between scores 15 and 16, and to 0.3 somewhere between 50 and
    /// 59. The shield range grows from 18 to 45 somewhere between 16 and 50.
    /// </summary>
    [Theory]
    [InlineData(15, 0.5f, 18)]
    [InlineData(16, 0.4f, 18)]
    [InlineData(50, 0.4f, 45)]
    [InlineData(59, 0.3f, 45)]
    public void Drops_SpeedUpAndShieldsGetRarerWithTheScore(int score, float rate, int shieldRange)
    {
        Host.Start();
        Dropper.Score = score;
        Do("press Play", "press Left", "wait 1.1");
        Assert.Equal(rate, Dropper.ObstacleDeployRate);
        Assert.Equal(shieldRange, Dropper.ShieldRange);
    }

    [Fact]
    public void Touches_AndArrows_MoveOneLaneWithinTheEdges()
    {
        Host.Start();
        Reported("sound:");
        // Before Play a touch does not move the ninja, but it still gives a Pop.
        Assert.Contains("ninja middle", Do("touch 200 500"));
        Assert.Single(Reported("sound: Pop"));
        // Already at the left edge, a left-half touch keeps the ninja there.
        Assert.Contains("ninja left", Do("press Play", "press Left", "touch 200 500"));
        // A right-half touch moves one lane, and the touch at y 1500 leaves the ninja where it is.
        Assert.Contains("ninja middle", Do("touch 900 500"));
        Assert.Contains("ninja middle", Do("touch 900 1500"));
        Assert.Equal(4, Reported("sound: Pop").Length);
        // The second RightArrow finds the ninja already at the right edge.
        Assert.Contains("ninja right", Do("key RightArrow", "key RightArrow"));
        Assert.Contains("ninja middle", Do("key LeftArrow"));
        // After game over neither keys nor touches move the ninja.
        NinjaMan.GameOver = true;
        Assert.Contains("ninja middle", Do("key LeftArrow", "touch 200 500"));
    }

    [Fact]
    public void Detector_CountsADodgeUntilGameOver()
    {
        Host.Start();
        // Before Play the ninja is in the middle, so a right-lane bomb falls past it, and once the
        // bomb is gone the score reads 1 M.
        var dodged = Drop(Dropper.ObstacleDropperRight);
        Until(() => dodged == null);
        Assert.Equal("1 M", Dropper.ScoreText.text);
        // After game over a drop is not counted and stays in the scene.
        NinjaMan.GameOver = true;
        var late = Drop(Dropper.ObstacleDropperRight);
        Engine.Run(5);
        Assert.NotNull(late);
        Assert.Equal(1, Dropper.Score);
    }

    [Fact]
    public void ShieldPickup_GuardsForSixSeconds()
    {
        Host.Start();
        Round("Left");
        Drop(Dropper.ObstacleDropperLeft, shield: true);
        // The shield in the ninja's lane is picked up, with a Ninja sound and a yellow shield.
        Until(() => Ninja.ShieldObj.activeSelf);
        Assert.Equal(new[] { "sound: Ninja" }, Reported("sound:"));
        Assert.Equal("YellowShield", Ninja.ShieldIMG.sprite.name);
        var bomb = Drop(Dropper.ObstacleDropperLeft);
        // A bomb hitting the shielded ninja only gives a Sword sound.
        Until(() => bomb == null);
        Assert.Equal(new[] { "sound: Sword" }, Reported("sound:"));
        Assert.False(NinjaMan.GameOver);
        // The shield's animator stops first, and the shield goes between the last two checks.
        Engine.Run(1.3f);
        Assert.False(Ninja.ShieldObj.GetComponent<Animator>().enabled);
        Engine.Run(1.9f);
        Assert.True(Ninja.ShieldObj.activeSelf);
        Engine.Run(0.1f);
        Assert.False(Ninja.ShieldObj.activeSelf);
    }

    [Fact]
    public void ShieldPickup_ANewPickupRestartsTheTime()
    {
        Host.Start();
        Round("Left");
        Drop(Dropper.ObstacleDropperLeft, shield: true);
        Until(() => Ninja.ShieldObj.activeSelf);
        // A second pickup after 0.26 s restarts the timer, so the shield still holds 6.9 s later
        // and is gone 2.1 s after that.
        Engine.Run(3 - 2.74f);
        Drop(Dropper.ObstacleDropperLeft, shield: true);
        Engine.Run(6.9f);
        Assert.True(Ninja.ShieldObj.activeSelf);
        Engine.Run(2.1f);
        Assert.False(Ninja.ShieldObj.activeSelf);
    }

    [Fact]
    public void RewardShield_AbsorbsTheNextObjectThenGoes()
    {
        PlayerPrefs.SetString("RewardClientAShield", "True");
        Host.Start();
        Round("Left");
        // A stored reward shows the green shield once the round starts.
        Assert.Contains("shown NinjaShield:GreenShield", Host.Screen());
        var pickup = Drop(Dropper.ObstacleDropperLeft, shield: true);
        // The reward shield takes even a shield pickup with a Sword sound and is then gone, so the
        // next bomb ends the round.
        Until(() => pickup == null);
        Engine.Frame();
        Assert.Equal(new[] { "sound: Sword" }, Reported("sound:"));
        Assert.False(Ninja.ShieldObj.activeSelf);
        Drop(Dropper.ObstacleDropperLeft);
        Until(() => NinjaMan.GameOver);
    }

    [Fact]
    public void Hit_EndsTheRoundAndLoadsTheRewardSceneTwoSecondsLater()
    {
        Host.Start();
        Round("Left");
        // The hit stores the score 5, vibrates once and sets the time scale to 0, which freezes
        // the bomb.
        Dropper.Score = 5;
        var bomb = Drop(Dropper.ObstacleDropperLeft);
        Until(() => NinjaMan.GameOver);
        Assert.Single(Reported("device: vibrate"));
        Assert.Equal("5", PlayerPrefs.GetString("LastScore"));
        Assert.Equal(0, Time.timeScale);
        var y = bomb.transform.position.y;
        // The reward scene loads 2 s after the hit, not at 1.96 s.
        Engine.Run(1.96f);
        Assert.Equal(y, bomb.transform.position.y);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Engine.Run(0.04f);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
    }

    [Theory]
    [InlineData("press Close")]
    [InlineData("key Escape")]
    public void RewardScene_BackGoesToTheGiftThenToTheGame(string back)
    {
        // With no network, the Gift press keeps waiting. Going back clears the text, turning the
        // network on then shows no video, and a second back returns to scene 0.
        GoogleMobileAds.Api.MobileAds.NetworkOn = false;
        Host.Start();
        LoadScene(1);
        Do("press Gift");
        Assert.Equal("scene 1 | texts  | buttons Gift Close | shown  | falling ", Do(back));
        Do("network on", "wait 0.1");
        Assert.Empty(Reported("ad: video"));
        Assert.StartsWith("scene 0", Do(back));
    }

    [Fact]
    public void BoardButtons_CallTheAndroidClass()
    {
        Host.Start();
        // The four presses give five Android calls, in the order listed.
        Do("press Share", "press Rate", "press Mail", "press Policy");
        const string Native = "android: com.garveno.nativelib.NativeCommunicationClass.";
        Assert.Equal(new[]
        {
            Native + "StartShareActivity(Share With)", Native + "PlayNativeClickSound()",
            Native + "StartRateActivity(com.pridevik.ultrabrainbooster)", Native + "StartEmailActivity()", Native + "OpenPP()",
        }, Reported("android:"));
    }

    [Fact]
    public void Sounds_OneManagerKeptAcrossSceneLoads()
    {
        Host.Start();
        var sounds = AudioMan.Intence;
        LoadScene(1);
        LoadScene(0);
        // Scene loads leave the first AudioMan as the only one, so Play reports a single Pop.
        Assert.Same(sounds, Assert.Single(Object.FindObjectsOfType<AudioMan>()));
        Reported("sound:");
        Do("press Play");
        Assert.Equal(new[] { "sound: Pop" }, Reported("sound:"));
    }

    [Fact]
    public void Decorations_TurnAndSway()
    {
        Host.Start();
        Engine.Frame();
        // One frame turns the Rotate object by 4 degrees.
        Assert.Equal(4, Object.FindObjectsOfType<Rotate>()[0].transform.eulerAngles.z);
        // The cloud sways about a base of (3, 7) by the sine of the time one step before the
        // current Time.time.
        var sway = Mathf.Sin(Time.time - Engine.Step);
        var cloud = Object.FindObjectsOfType<ShakeMe>()[0].transform.position;
        Assert.Equal(3 + sway, cloud.x, 4);
        Assert.Equal(7 + sway, cloud.y, 4);
    }
}
