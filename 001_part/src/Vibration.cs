using System.Runtime.InteropServices;
using UnityEngine;

public class Vibration : MonoBehaviour
{
    public static bool Enabled
    {
        get
        {
            return UserPreferences.GetBool("vibration_enabled", true);
        }
        set
        {
            UserPreferences.SetBool("vibration_enabled", value);
        }
    }

    public static Vibration Instance;

    private static void Init()
    {
        if (Instance != null) return;
        GameObject obj = new GameObject("Vibration");
        Instance = obj.AddComponent<Vibration>();
    }

    [DllImport("__Internal", EntryPoint = "VibrateDefault")]
    private static extern float VibrateDefault();
    [DllImport("__Internal", EntryPoint = "VibrateImpactLight")]
    private static extern float VibrateImpactLight();
    [DllImport("__Internal", EntryPoint = "VibrateImpactMedium")]
    private static extern float VibrateImpactMedium();
    [DllImport("__Internal", EntryPoint = "VibrateImpactHeavy")]
    private static extern float VibrateImpactHeavy();
    [DllImport("__Internal", EntryPoint = "VibrateWarning")]
    private static extern float VibrateWarning();
    [DllImport("__Internal", EntryPoint = "VibrateError")]
    private static extern float VibrateError();
    [DllImport("__Internal", EntryPoint = "VibrateSuccess")]
    private static extern float VibrateSuccess();

    public static void Default()
    {
        Init();
        if (Enabled == false) return;

#if (UNITY_IOS && !UNITY_EDITOR)
        VibrateDefault();
#elif UNITY_ANDROID && !UNITY_EDITOR
        Handheld.Vibrate();
#endif
    }

    public static void ImpactLight()
    {
        Init();
        if (Enabled == false) return;
#if (UNITY_IOS && !UNITY_EDITOR)
        VibrateImpactLight();
#elif UNITY_ANDROID && !UNITY_EDITOR
        Handheld.Vibrate();
#endif
    }

    public static void ImpactMedium()
    {
        Init();
        if (Enabled == false) return;
#if (UNITY_IOS && !UNITY_EDITOR)
        VibrateImpactMedium();
#elif UNITY_ANDROID && !UNITY_EDITOR
        Handheld.Vibrate();
#endif
    }

    public static void ImpactHeavy()
    {
        Init();
        if (Enabled == false) return;
#if (UNITY_IOS && !UNITY_EDITOR)
        VibrateImpactHeavy();
#elif UNITY_ANDROID && !UNITY_EDITOR
        Handheld.Vibrate();
#endif
    }

    public static void Success()
    {
        Init();
        if (Enabled == false) return;
#if (UNITY_IOS && !UNITY_EDITOR)
        VibrateSuccess();
#elif UNITY_ANDROID && !UNITY_EDITOR
        Handheld.Vibrate();
#endif
    }

    public static void Warning()
    {
        Init();
        if (Enabled == false) return;
#if (UNITY_IOS && !UNITY_EDITOR)
        VibrateWarning();
#elif UNITY_ANDROID && !UNITY_EDITOR
        Handheld.Vibrate();
#endif
    }

    public static void Error()
    {
        Init();
        if (Enabled == false) return;
#if (UNITY_IOS && !UNITY_EDITOR)
        VibrateError();
#elif UNITY_ANDROID && !UNITY_EDITOR
        Handheld.Vibrate();
#endif
    }
}
