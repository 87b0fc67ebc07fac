/*
 * Moves the player across three fixed lanes and decides what each collision means. Taps in the
 * lower half of the screen, or arrow keys in the editor, step the player one lane left or right,
 * using lane positions that ObstacleDropper writes into the static fields at start. A hit is
 * absorbed by a reward shield, picked up as a timed shield, or blocked by an active timed shield.
 * Otherwise it ends the run by setting the static GameOver flag and asking ObstacleDropper to save
 * the score.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NinjaMan : MonoBehaviour
{
    public static NinjaMan Intence = null;
    
    /// <summary>
    /// Shared with ObstacleDetector and ScoreBoardMan; ScoreBoardMan.DisableBoard sets it back to
    /// false for a new round.
    /// </summary>
    public static bool GameOver = false;

    public static Vector3 ObstacleDropperLeftPos = Vector3.zero;
    public static Vector3 ObstacleDropperRightPos = Vector3.zero;
    public static Vector3 ObstacleDropperMidPos = Vector3.zero;

    public GameObject ShieldObj;
    public SpriteRenderer ShieldIMG;
    public Sprite GreenShield;
    public Sprite YellowShield;

    private bool IsShieldEnable = false;
    public bool IsRewardShieldEnable = false;

    /// <summary>
    /// Computed once, when the class is first used, with integer division, e.g. a 1080-wide screen
    /// gives 540.
    /// </summary>
    private static float HalfScreenSizeH = Screen.height / 2, HalfScreenSizeW = Screen.width / 2;

    private void Awake()
    {
        if (Intence == null)
        {
            Intence = this;
        }
    }

    public void OnCollisionEnter2D(Collision2D Obj)
    {
        // isStatic marks an object already handled, so OnCollisionStay2D calling back in does not
        // count the same hit twice.
        if(Obj.gameObject.isStatic){return;}
        Obj.gameObject.isStatic = true;
        
        // Checked first: a reward shield takes any one hit, shield pickups included, and then
        // ends.
        if (IsRewardShieldEnable)
        {
            AudioMan.Intence.PlaySwordEffect();
            IsRewardShieldEnable = false;
            Destroy(Obj.gameObject);
            return;
        }
        
        if (Obj.gameObject.tag == "Shield")
        {
            Destroy(Obj.gameObject);
            AudioMan.Intence.PlayNinjaSound();
            // Stopping the running shield coroutine restarts the timer, so a second pickup gives a
            // fresh full duration.
            StopAllCoroutines();
            StartCoroutine("EnableShield",false);
            return;
        }
        if (IsShieldEnable)
        {
            Destroy(Obj.gameObject);
            AudioMan.Intence.PlaySwordEffect();
            return;
        }
        GameOver = true;
        Handheld.Vibrate();
        ObstacleDropper.Intence.SaveScore();
    }

    public void OnCollisionStay2D(Collision2D Obj)
    {
        OnCollisionEnter2D(Obj);
    }

    /// <summary>
    /// A reward shield lasts until a hit clears IsRewardShieldEnable. A timed shield blocks for 4
    /// seconds with its animation, then 2 more seconds with the animation stopped, 6 seconds in
    /// all.
    /// </summary>
    public IEnumerator EnableShield(bool IsRewardShield = false)
    {
        const int LastTime = 4;
        IsRewardShieldEnable = IsRewardShield;
        IsShieldEnable = true;
        ShieldObj.gameObject.GetComponent<Animator>().enabled = true;
        ShieldObj.gameObject.SetActive(true);
        if (IsRewardShield)
        {
            ShieldIMG.sprite = GreenShield;
        }
        else
        {
            ShieldIMG.sprite = YellowShield;   
        }

        if (IsRewardShieldEnable)
        {
            while (IsRewardShieldEnable)
            {
                yield return null;
            }
            ShieldObj.gameObject.GetComponent<Animator>().enabled = false;
            ShieldObj.gameObject.transform.localPosition = Vector3.zero;
            IsShieldEnable = false;
            ShieldObj.gameObject.SetActive(false);
            StopAllCoroutines();
            yield break;
        }

        yield return new WaitForSeconds(LastTime);
        ShieldObj.gameObject.GetComponent<Animator>().enabled = false;
        ShieldObj.gameObject.transform.localPosition = Vector3.zero;
        yield return new WaitForSeconds(2);
    
        IsShieldEnable = false;
        ShieldObj.gameObject.SetActive(false);
    }

    private void Update()
    {
        if (GameOver) {return;}
        
        // Only a touch that begins in the lower half counts; which side of the screen it is on
        // picks the direction.
        if (Input.touchCount >= 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                Touch currentTouch = Input.GetTouch(0);
                
                if (currentTouch.position.y <= HalfScreenSizeH)
                {
                    if (currentTouch.position.x <= HalfScreenSizeW)
                    {
                        MoveNinjaLeft();
                    }                
                    else
                    {
                        MoveNinjaRight();
                    }
                }
            }
        }

        if (Application.isEditor)
        {
            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                MoveNinjaRight();
            }
            else if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                MoveNinjaLeft();
            }
        }
        
    }

    public void MoveNinjaRight()
    {
        // The pop sound plays before the checks, so it also sounds after game over and before the
        // round starts.
        AudioMan.Intence.PlayPopEffect();
        if(GameOver){return;}
        
        if (!ObstacleDropper.Intence.StartTheGame){return;}
        
        // Lanes are matched by exact x equality, and from the right lane this does nothing; the
        // new position keeps y but sets z to 0.
        if (gameObject.transform.position.x == ObstacleDropperLeftPos.x)
        {
            gameObject.transform.position = new Vector3(ObstacleDropperMidPos.x,gameObject.transform.position.y);
        }
        else if (gameObject.transform.position.x == ObstacleDropperMidPos.x)
        {
            gameObject.transform.position = new Vector3(ObstacleDropperRightPos.x,gameObject.transform.position.y);
        }
    }

    public void MoveNinjaLeft()
    {
       AudioMan.Intence.PlayPopEffect();
       if(GameOver){return;}
       
       if (!ObstacleDropper.Intence.StartTheGame){return;}
       
        if (gameObject.transform.position.x == ObstacleDropperRightPos.x)
        {
            gameObject.transform.position = new Vector3(ObstacleDropperMidPos.x,gameObject.transform.position.y);
        }
        else if (gameObject.transform.position.x == ObstacleDropperMidPos.x)
        {
            gameObject.transform.position = new Vector3(ObstacleDropperLeftPos.x,gameObject.transform.position.y);
        }
    }
    
}
