// Stand-in for UnityEngine's enums (SystemLanguage, RuntimePlatform, KeyCode, TouchPhase, ScreenOrientation, FontStyle).
namespace UnityEngine
{
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public enum KeyCode
    {
        /// <summary>
        /// Only four codes exist here, numbered as in Unity, whose KeyCode also covers the rest of
        /// the keyboard, the mouse and joysticks.
        /// </summary>
        None = 0, Escape = 27, Space = 32, A = 97
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
}
