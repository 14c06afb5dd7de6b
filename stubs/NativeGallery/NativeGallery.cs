// Stand-in for the NativeGallery plugin (the picked image path comes from the NATIVEGALLERY_STANDIN_PATH environment variable; unset = cancelled).
using System;

public static class NativeGallery
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }
    public delegate void MediaPickCallback(string path);

    public static Permission GetImageFromGallery(MediaPickCallback callback, string title = "", string mime = "image/*")
    {
        string path = Environment.GetEnvironmentVariable("NATIVEGALLERY_STANDIN_PATH");
        UnityEngine.StandIn.Player.RunOnMainThread(() => callback?.Invoke(string.IsNullOrEmpty(path) ? null : path));
        return Permission.Granted;
    }
}
