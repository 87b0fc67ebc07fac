/*
 * Runs a single round of falling objects. On start it resets the tuning values and lane positions,
 * at setup it applies a stored reward shield, and after the first button press it drops objects in
 * a loop. Each pass picks one of three lanes, sometimes drops a shield pickup first, then drops a
 * bomb or shuriken, waiting ObstacleDeployRate seconds between drops. The score grows through
 * ObstacleDetector, and at set thresholds it shortens the wait and makes shields rarer. A hit
 * reported by NinjaMan saves the score, freezes time and loads the next scene after two real
 * seconds.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = System.Random;

public class ObstacleDropper : MonoBehaviour
{
    public static ObstacleDropper Intence = null;

    public int Score = 0;

    /// <summary>
    /// Start resets this field and the next two, so values set here last only until Start runs.
    /// </summary>
    [Space]public int ObstacleDropeVelocity = -2;
    public float ObstacleDeployRate = 0.5f;
    public int ShieldRange = 18;

    [Space]public Text ScoreText;
    
    [Space]public Transform ObstacleDropperParent;
    public Transform ObstacleDropperRight;
    public Transform ObstacleDropperMid;
    public Transform ObstacleDropperLeft;
    
    [Space]public GameObject ObstaclePrefab;
    public Sprite Bomb;
    public Sprite Ninja_Star;
    public Sprite Shield;

    [Space]public Image RightButton_IMG;
    public Image LeftButton_IMG;

    [Space]
    public GameObject BigShield;

    public bool StartTheGame = false;
    
    public static bool Should_Provide_RewardShield = false;

    private void Awake()
    {
        if (Intence == null)
        {
            Intence = this;
        }
    }

    public void Start()
    {
        Score= 0;
        ObstacleDropeVelocity = -3;
        // Restored because game over sets the time scale to 0.
        Time.timeScale = 1;
        ObstacleDeployRate =  0.5f;
        ShieldRange = 18;

        // NinjaMan moves by matching these lane positions, so they must be set before any move.
        NinjaMan.ObstacleDropperLeftPos = ObstacleDropperLeft.transform.position;
        NinjaMan.ObstacleDropperMidPos = ObstacleDropperMid.transform.position;
        NinjaMan.ObstacleDropperRightPos = ObstacleDropperRight.transform.position;
        
        AdmobMan.ShowInterstitialAD();
    }

    public void InitTheGame()
    {
        ScoreBoardMan.Intence.DisableBoard();
        RightButton_IMG.enabled = true;
        LeftButton_IMG.enabled = true;

        // RewardADMan writes this key when a video reward is granted; deleting it here makes one
        // reward give one shield.
        if (PlayerPrefs.GetString("RewardClientAShield") != string.Empty)
        {
            Should_Provide_RewardShield = true;
            PlayerPrefs.DeleteKey("RewardClientAShield");
        }
        
        if (Should_Provide_RewardShield)
        {
            BigShield.gameObject.SetActive(true);
            AudioMan.Intence.PlayNinjaSound();
        }

    }

    /// <summary>
    /// ButtonIndex 1 also moves the player right and -1 moves left; any other value starts without
    /// a move.
    /// </summary>
    public void StartGame(int ButtonIndex)
    {
        if (Should_Provide_RewardShield)
        {
            Should_Provide_RewardShield = false;
            BigShield.gameObject.SetActive(false);
            NinjaMan.Intence.StartCoroutine("EnableShield",true);
        }

        // Set before the move below, because the move methods return early while the round has not
        // started.
        StartTheGame = true;
        RightButton_IMG.raycastTarget = false;
        LeftButton_IMG.raycastTarget = false;

        if (ButtonIndex == 1)
        {
            NinjaMan.Intence.MoveNinjaRight();
        }
        if (ButtonIndex == -1)
        {
            NinjaMan.Intence.MoveNinjaLeft();            
        }
        
        // The buttons are turned off so they cannot start a second drop loop.
        RightButton_IMG.gameObject.GetComponent<Animator>().enabled = false;
        LeftButton_IMG.gameObject.GetComponent<Animator>().enabled = false;
        RightButton_IMG.gameObject.GetComponent<Button>().enabled = false;
        LeftButton_IMG.gameObject.GetComponent<Button>().enabled = false;

        StartCoroutine("DeployObstacles");
    }

    /// <summary>
    /// Runs until the scene is left; once game over sets the time scale to 0, the scaled waits no
    /// longer end.
    /// </summary>
    private IEnumerator DeployObstacles()
    {
        Random RND = new Random();
        while (true)
        {
            // Next(1,4) gives lane 1, 2 or 3 (left, mid, right). At the start value 18, Next(1,
            // ShieldRange) gives 1 to 17, so a pickup comes on about one pass in 17.
            int Ran = RND.Next(1,4);
            int ShieldInit = RND.Next(1,ShieldRange);

            if (ShieldInit == 2)
            {
                if (!NinjaMan.Intence.IsRewardShieldEnable)
                {
                    if (Ran == 1)
                    {
                        GameObject Obj = Instantiate(ObstaclePrefab, ObstacleDropperLeft.transform.position, Quaternion.identity,ObstacleDropperParent.transform);
                        Obj.GetComponent<SpriteRenderer>().sprite = Shield;
                        Obj.tag = "Shield";
                    }

                    if (Ran == 2)
                    {
                        GameObject Obj = Instantiate(ObstaclePrefab, ObstacleDropperMid.transform.position, Quaternion.identity,ObstacleDropperParent.transform);
                        Obj.GetComponent<SpriteRenderer>().sprite = Shield;
                        Obj.tag = "Shield";
                    }

                    if (Ran == 3)
                    {
                        GameObject Obj = Instantiate(ObstaclePrefab, ObstacleDropperRight.transform.position, Quaternion.identity,ObstacleDropperParent.transform);
                        Obj.GetComponent<SpriteRenderer>().sprite = Shield;
                        Obj.tag = "Shield";
                    }
                    // After a shield pickup the loop waits once, then still drops a regular object
                    // on the same lane in this pass.
                    yield return new WaitForSeconds(ObstacleDeployRate);
                }
            }

            if (Ran == 1)
            {
                int ObjType = RND.Next(1, 3); //Bomb , Shuriken
                GameObject Obj = Instantiate(ObstaclePrefab, ObstacleDropperLeft.transform.position, Quaternion.identity,ObstacleDropperParent.transform);
                if (ObjType == 1)
                {
                    Obj.GetComponent<SpriteRenderer>().sprite = Bomb;
                }
                else
                {
                    Obj.GetComponent<SpriteRenderer>().sprite = Ninja_Star;
                }
            }
                
            if (Ran == 2)
            {
                int ObjType = RND.Next(1, 3); //Bomb , Shuriken
                GameObject Obj = Instantiate(ObstaclePrefab, ObstacleDropperMid.transform.position, Quaternion.identity,ObstacleDropperParent.transform);
                if (ObjType == 1)
                {
                    Obj.GetComponent<SpriteRenderer>().sprite = Bomb;
                }
                else
                {
                    Obj.GetComponent<SpriteRenderer>().sprite = Ninja_Star;
                }
            }
                
            if (Ran == 3)
            {
                int ObjType = RND.Next(1, 3); //Bomb , Shuriken
                GameObject Obj = Instantiate(ObstaclePrefab, ObstacleDropperRight.transform.position, Quaternion.identity,ObstacleDropperParent.transform);
                if (ObjType == 1)
                {
                    Obj.GetComponent<SpriteRenderer>().sprite = Bomb;
                }
                else
                {
                    Obj.GetComponent<SpriteRenderer>().sprite = Ninja_Star;
                }
            }

            // Checked in order on each pass: from 16 the wait is 0.4 s, and from 59 it is set to
            // 0.4 and then 0.3, so it ends at 0.3.
            if (Score >= 16)
            {
                if (ObstacleDeployRate != 0.4f)
                {
                    ObstacleDeployRate = 0.4f;       
                }
            }
            if (Score >= 59)
            {
                if (ObstacleDeployRate != 0.3f)
                {
                    ObstacleDeployRate = 0.3f;       
                }
            }

            // From 50 points Next(1,45) gives 1 to 44, so pickups fall to about one pass in 44.
            if (Score >= 50)
            {
                ShieldRange = 45;
            }
            yield return new WaitForSeconds(ObstacleDeployRate);
        }
    }

    public void SaveScore()
    {
        PlayerPrefs.SetString("LastScore",Score.ToString());
        // Started by name so it runs as a coroutine on this object; NinjaMan calls SaveScore after
        // setting GameOver.
        StartCoroutine("GameOver");
    }
    
    private IEnumerator GameOver()
    {
        Time.timeScale = 0;
        // A realtime wait, since a scaled wait would not finish at time scale 0.
        yield return new WaitForSecondsRealtime(2);
        // Build index 1 is the one RewardADMan treats as the reward scene.
        SceneManager.LoadScene(1);
    }
    
    public void BoostScore()
    {
        Score++;
        // Shows the score with an M suffix, e.g. 12 becomes "12 M".
        ScoreText.text = string.Empty+Score.ToString()+" M";
    }
    
}
