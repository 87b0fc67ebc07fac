/*
 * Drives the reward scene. Pressing the gift opens a loading panel and shows the video if it is
 * ready, or marks the player as waiting so RewardADMan shows it on load. A granted reward hides
 * the panel and shows the shield. Back and close follow one rule: an open panel goes back to the
 * gift, otherwise scene 0 loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RewardSceneMan : MonoBehaviour
{
    public static RewardSceneMan Intence = null;
    public GameObject GiftObj;
    public GameObject Shield;
    
    [Space]public GameObject MianPanel;
    public Text StatusText;
    
    public static bool IsClientWaitingToSeeAD = false;
    
    private void Awake()
    {
        Time.timeScale = 1;
        // Overwritten on each load and cleared in OnDestroy, so RewardADMan only reaches this
        // scene's instance.
        Intence = this;
    }

    public void RewardGranted()
    {
        AudioMan.Intence.PlayNinjaSound();
        MianPanel.gameObject.SetActive(false);
        GiftObj.gameObject.SetActive(false);
        Shield.gameObject.SetActive(true);
        IsClientWaitingToSeeAD = false;
    }
    
    public void OnPressGift()
    {
        AudioMan.Intence.PlayPopEffect();
        SetLoadingStatus();
        GiftObj.gameObject.SetActive(false);
        MianPanel.gameObject.SetActive(true);
        
        if (RewardADMan.VideoAD.IsLoaded()) {
            RewardADMan.VideoAD.Show();
        }

        IsClientWaitingToSeeAD = true;
    }
    
    /// <summary>
    /// After a reward the panel is already hidden, so the close from RewardADMan loads scene 0; a
    /// video closed without a reward leaves the panel open, and the player goes back to the gift.
    /// </summary>
    public void CloseRewardScene(bool CallFromUI = false)
    {
        
        if(CallFromUI){AudioMan.Intence.PlayPopEffect();}

        if (MianPanel.gameObject.activeSelf)
        {
            MianPanel.gameObject.SetActive(false);
            GiftObj.gameObject.SetActive(true);
            IsClientWaitingToSeeAD = false;
        }
        else{SceneManager.LoadScene(0);}
    }

    private void Update()
    {
        // Same branches as CloseRewardScene, without the pop sound.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (MianPanel.gameObject.activeSelf)
            {
                MianPanel.gameObject.SetActive(false);
                GiftObj.gameObject.SetActive(true);
                IsClientWaitingToSeeAD = false;
            }
            else{SceneManager.LoadScene(0);}
        }
    }

    public void SetLoadingStatus()
    {
        StatusText.text = "Loading....!";
    }
    
    public void SetLoadingFailedStatus()
    {
        StatusText.text = "Loading....! , Need A Strong Network Connection !";
    }

    private void OnDestroy()
    {
        Intence = null;
        IsClientWaitingToSeeAD = false;
    }
}
