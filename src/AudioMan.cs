/*
 * Plays the game's three sound effects from one persistent instance; the first AudioMan keeps
 * itself across scene loads and any later copy is destroyed at once.
 */
using UnityEngine;

public class AudioMan : MonoBehaviour
{
    public static AudioMan Intence = null;
    public AudioSource NinjaAS;
    public AudioSource PopAS;
    public AudioSource SwordAS;

    private void Awake()
    {
        if(Intence==null){Intence = this;
            DontDestroyOnLoad(this.gameObject);}
        else{DestroyImmediate(this.gameObject);}
    }

    public void PlayPopEffect()
    {
        PopAS.Play();
    }

    public void PlayNinjaSound()
    {
        NinjaAS.Play();
    }

    public void PlaySwordEffect()
    {
        SwordAS.Play();
    }
    
    
}
