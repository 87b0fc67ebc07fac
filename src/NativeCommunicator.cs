/*
 * Calls methods by name on one Android Java object for store rating, sharing, email, a native
 * click sound and the OpenPP call.
 */
using UnityEngine;

public class NativeCommunicator : MonoBehaviour
{

    public static NativeCommunicator Intence = null;
    public AndroidJavaObject NativeCommunicationClass;
    private void Start()
    {
        // Only the first instance creates the Java object; a later one keeps a null field, and
        // Intence still points at the first.
        if (Intence == null)
        {
            Intence = this;
            NativeCommunicationClass = new AndroidJavaObject("com.garveno.nativelib.NativeCommunicationClass");
        }
    }

    public void OpenAndroidMarket()
    {
        PlayNativeClickSound();
        // The native click sound plays before the Java side is asked to open the rating screen for
        // the given package id.
        NativeCommunicationClass.Call("StartRateActivity","com.pridevik.ultrabrainbooster");
    }
    
    public void Share()
    {
        NativeCommunicationClass.Call("StartShareActivity","Share With");
    }

    public void PlayNativeClickSound()
    {
        NativeCommunicationClass.Call("PlayNativeClickSound");
    }

    public void StartEmailActivity()
    {
        NativeCommunicationClass.Call("StartEmailActivity");
    }

    public void OpenPP()
    {
        NativeCommunicationClass.Call("OpenPP");
    }
    
}
