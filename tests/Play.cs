using System;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays the host's scenes on a clean engine stand-in, with the scripts' public static fields
/// reset, and reads what the device reports on the console.
/// </summary>
public abstract class Play
{
    private readonly StringWriter device = new StringWriter();

    protected Play()
    {
        Console.SetOut(device);
        Engine.Reset();
        MobileAds.Reset();
        AdmobMan.IsInitialize = false;
        AdmobMan.InterstitialObj = null;
        RewardADMan.VideoAD = null;
        NinjaMan.GameOver = false;
        ObstacleDropper.Should_Provide_RewardShield = false;
        RewardSceneMan.IsClientWaitingToSeeAD = false;
    }

    protected static string Do(params string[] commands)
    {
        var screen = "";
        foreach (var command in commands) screen = Host.Run(command);
        return screen;
    }

    /// <summary>The device's lines that start with prefix, since the last call.</summary>
    protected string[] Reported(string prefix)
    {
        var lines = device.ToString().Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith(prefix)).ToArray();
        device.GetStringBuilder().Clear();
        return lines;
    }

    protected static void Until(Func<bool> done)
    {
        for (var n = 0; n < 1000 && !done(); n++) Engine.Frame();
        Assert.True(done());
    }

    /// <summary>Starts a round from that button, then stops the random drops so that a test drops its own.</summary>
    protected void Round(string side)
    {
        Do("press Play", "press " + side);
        ObstacleDropper.Intence.StopAllCoroutines();
        foreach (var o in Object.FindObjectsOfType<ObstacleMan>()) Object.Destroy(o.gameObject);
        Engine.Frame();
        Reported("");
    }

    protected static GameObject Drop(Transform lane, bool shield = false)
    {
        var dropper = ObstacleDropper.Intence;
        var obj = Object.Instantiate(dropper.ObstaclePrefab, lane.position, Quaternion.identity, dropper.ObstacleDropperParent);
        obj.GetComponent<SpriteRenderer>().sprite = shield ? dropper.Shield : dropper.Bomb;
        obj.tag = shield ? "Shield" : "Untagged";
        return obj;
    }

    protected static void LoadScene(int index)
    {
        SceneManager.LoadScene(index);
        Engine.Frame();
        Engine.Frame();
    }
}
