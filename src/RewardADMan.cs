/*
 * Loads the rewarded video ad and reacts to its events. The first instance takes the SDK's shared
 * video object, hooks its events and starts a load, and the static field keeps later instances
 * from hooking again. Every event that touches Unity state is queued to the main thread. A granted
 * reward is stored in PlayerPrefs for ObstacleDropper and shown in the reward scene, while a close
 * or a failure starts the next load unless ShouldShowAds stops it.
 */
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RewardADMan : MonoBehaviour
{
    private const string VideoAD_ID = "YOUR_REWARDED_AD_UNIT_ID";
    public static RewardBasedVideoAd VideoAD = null;

    private void Start()
    {
        if (VideoAD == null)
        {
            VideoAD = RewardBasedVideoAd.Instance;
            HookADEvents();
            LoadAD();
        }
    }

    private void HookADEvents()
    {
        VideoAD.OnAdLoaded += HandleRewardBasedVideoLoaded;
        VideoAD.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        VideoAD.OnAdOpening += HandleRewardBasedVideoOpened;
        VideoAD.OnAdStarted += HandleRewardBasedVideoStarted;
        VideoAD.OnAdRewarded += HandleRewardBasedVideoRewarded;
        VideoAD.OnAdClosed += HandleRewardBasedVideoClosed;
        VideoAD.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
    }

    public static void LoadAD()
    {
        // Skipped while AdmobMan's daily click limit is reached, so in that case no video becomes
        // ready.
        if(!AdmobMan.ShouldShowAds()){return;}
        AdRequest request = new AdRequest.Builder().Build();
        VideoAD.LoadAd(request,VideoAD_ID);
    }

    public void HandleRewardBasedVideoLoaded(object sender, System.EventArgs args)
    {
        // Shows the video as soon as it loads if the player pressed the gift in the reward scene
        // and is still waiting. Ad events may arrive off the main thread, where the scene is read.
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            if (SceneManager.GetActiveScene().buildIndex == 1 && RewardSceneMan.IsClientWaitingToSeeAD)
            {
                VideoAD.Show();
            }
        });
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            // The status text is set only while the reward scene is active; a new load is started
            // either way.
            if (SceneManager.GetActiveScene().buildIndex == 1) {
                RewardSceneMan.Intence.SetLoadingFailedStatus();
            }        LoadAD();
        });
    }

    public void HandleRewardBasedVideoOpened(object sender, System.EventArgs args)
    {
    }

    public void HandleRewardBasedVideoStarted(object sender, System.EventArgs args)
    {
    } 

    /// <summary>
    /// Queued to the main thread like the reward, so it runs after the reward is granted.
    /// </summary>
    public void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() =>
        {
            RewardSceneMan.Intence.CloseRewardScene(false);
            LoadAD();
        });
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        // The reward is a coroutine run on the main thread because it writes PlayerPrefs and
        // changes the scene.
        UnityMainThreadDispatcher.Instance().Enqueue(RewardClient());
    }
   
    public void HandleRewardBasedVideoLeftApplication(object sender, System.EventArgs args)
    {
        // Leaving the app from the video counts as an ad click.
        UnityMainThreadDispatcher.Instance().Enqueue(AdmobMan.Intence.ADClickGenerated());
    }    
    
    public IEnumerator RewardClient()
    {
        // Read and deleted by ObstacleDropper.InitTheGame when the next round is set up.
        PlayerPrefs.SetString("RewardClientAShield","True");
        if(SceneManager.GetActiveScene().buildIndex == 1){RewardSceneMan.Intence.RewardGranted();}            
        yield return null;
    }
}
