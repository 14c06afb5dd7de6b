/*
 * On Android, builds an ACTION_SEND intent carrying a fixed JPEG file URI as its stream and starts
 * it from Unity's current activity; it relies on AndroidJavaClass, so it only works in an Android
 * player.
 */
using UnityEngine;

public class Share : MonoBehaviour
{

    public void ShareImg()
    {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        // Intent setters return the intent, hence the AndroidJavaObject return type on these
        // calls.
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file:///assets/Resources/sprites/noLoadKit.jpg");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
        intentObject.Call<AndroidJavaObject>("setType", "image/jpeg");
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        // The intent goes straight to startActivity with no chooser wrapped around it.
        currentActivity.Call("startActivity", intentObject);
    }
    
}
