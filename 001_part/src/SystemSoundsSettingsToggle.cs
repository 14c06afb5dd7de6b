/*
 * When the setting turns false, background music plays if the audio manager deems it needed; when
 * it turns true, the background track stops.
 */
using UnityEngine;
using UnityEngine.UI;

public class SystemSoundsSettingsToggle : SettingsToggle
{
    protected override void OnValueDidUpdate(bool enabled)
    {
        if(!enabled)
        {
            AudioManager.Instance.PlayBackgroundMusicIfNeeded();
        }
        else
        {
            AudioManager.Instance.StopAudio(AudioManager.BACKGROUND_TRACK);
        }
    }
}
