/*
 * Shows the last and the highest score, and passes button presses on to ObstacleDropper and
 * NativeCommunicator. On start it reads LastScore, written by ObstacleDropper.SaveScore, and
 * raises HighestScore when the last score beats it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ScoreBoardMan : MonoBehaviour
{
    public static ScoreBoardMan Intence = null;
    
    public Text UILastScore;
    public Text UIHighestScore;

    private void Awake()
    {
        if (Intence == null)
        {
            Intence = this;
        }
    }

    private void Start()
    {
        int Score = 0;
        int HighestScore = 0;
        
        // With no saved last score, both texts keep their scene values. E.g. a last score of 20
        // against a highest of 15 stores and shows 20.
        if (PlayerPrefs.GetString("LastScore") != string.Empty)
        {
            Score = int.Parse(PlayerPrefs.GetString("LastScore"));
            UILastScore.text = string.Empty+Score.ToString()+" M";
        
            if (PlayerPrefs.GetString("HighestScore") != string.Empty)
            {
                HighestScore = int.Parse(PlayerPrefs.GetString("HighestScore"));
                if (Score > HighestScore)
                {
                    PlayerPrefs.SetString("HighestScore",Score.ToString());
                    HighestScore = Score;
                }

                UIHighestScore.text = "Highest "+HighestScore+" M";
            }
            else
            {
                PlayerPrefs.SetString("HighestScore",Score.ToString());
                UIHighestScore.text = "Highest "+Score+" M";
            }
        }
    }
    
    public void DisableBoard()
    {
        // Resets the shared game-over flag so that a new round can move and score.
        NinjaMan.GameOver = false;
        gameObject.SetActive(false);
    }

    public void CallInitGameMethod()
    {
        AudioMan.Intence.PlayPopEffect();
        ObstacleDropper.Intence.InitTheGame();
    }

    public void CallShareMethod()
    {
        AudioMan.Intence.PlayPopEffect();
        NativeCommunicator.Intence.Share();
    }
   
}
