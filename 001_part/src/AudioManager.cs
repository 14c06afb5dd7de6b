/*
 * Keeps one lasting set of AudioSources keyed by sound name, and plays, fades, pauses and stops
 * them by that name. The first instance becomes Instance and survives scene loads. A coroutine
 * loads each listed name from StreamingAssets as .mp3, or as .wav when the .mp3 fails, one file at
 * a time. isReady becomes true only after the last file has loaded. Each later instance hands its
 * backgroundMusic setting to Instance, starts or stops the track to match and destroys itself. The
 * muted preference blocks background music and PlayEffect, but not PlayMusic or ForcePlayEffect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using System.Runtime.CompilerServices;

public class AudioManager : MonoBehaviour {
    /// <summary>
    /// Each name listed in FillAudioNames is both a dictionary key and a file name under
    /// AudiosSystem in StreamingAssets.
    /// </summary>
    public static string BACKGROUND_TRACK = "background_track";
    public static string CASH_REGISTER = "cash_register";
    public static string BUTTON = "button";
    public static string BOOING = "booing";
    public static string CALIBRATION = "calibration";
    public static string COIN = "coin";
    public static string ERROR = "error";
    public static string MULTIPLIER = "multiplier";
    public static string PURCHASED = "purchased";
    public static string SCRATCH = "scratch";
    public static string SPECIAL_READY = "special_ready";
    public static string SPECIAL = "special";
    public static string STAR_1 = "star1";
    public static string STAR_2 = "star2";
    public static string STAR_3 = "star3";
    public static string STAR_4 = "star4";
    public static string STAR_5 = "star5";
    public static string BIP_1 = "bip1";
    public static string BIP_2 = "bip2";
    public static string BIP_3 = "bip3";
    public static string BUTTON_DOWN = "btn_down";
    public static string BUTTON_CLICK_POSITIVE = "btn_click_pos";
    public static string BUTTON_CLICK_NEGATIVE = "btn_click_neg";
    public static string SWITCH_ON_OFF = "switch";
    public static string SPIN_WHEEL = "spin_wheel";
    public static string MULTIPLAYER_GATE = "multiplayer_gate";

    public static AudioManager Instance;
    /// <summary>
    /// This is set only in OnAudioSourcesLoaded. Until then, play calls return without any sound.
    /// </summary>
    bool isReady;
    public bool backgroundMusic = true;    

    List<string> audioNames = new List<string>();
    /// <summary>
    /// This map holds one AudioSource per loaded name. PlayMusic, ForcePlayEffect, PauseEffect and
    /// FadeOut's lookup expect the name to be here, while IsPlaying, GetSource and StopAudio check
    /// for it first.
    /// </summary>
    Dictionary<string, AudioLevel> dicSources = new Dictionary<string, AudioLevel>();    

    public bool IsSystemSoundMuted {
        get {
            return UserPreferences.GetBool("sounds_muted");
        }
        set {
            UserPreferences.SetBool("sounds_muted", value);
        }
    }

    void Awake() {

        if (Instance == null) {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            FillAudioNames();
            StartCoroutine(LoadAudioSources());
        }
        else {
            // The surviving instance takes this scene's music setting before this copy is
            // destroyed.
            Instance.backgroundMusic = backgroundMusic;
            PlayBackgroundMusicIfNeeded();

            // Before loading ends nothing is playing, and OnAudioSourcesLoaded will apply the
            // updated setting.
            if(!backgroundMusic && Instance.isReady) {
                Instance.StopAudio(BACKGROUND_TRACK);
            }

            Destroy(gameObject);
        }

    }

    public void StopBackgroundMusic() {
        Instance.StopAudio(BACKGROUND_TRACK);
    }
    

    void FillAudioNames() {

        audioNames.Add(AudioManager.BACKGROUND_TRACK);
        audioNames.Add(AudioManager.CASH_REGISTER);

        audioNames.Add(AudioManager.BUTTON_CLICK_POSITIVE);
        audioNames.Add(AudioManager.BOOING);
        audioNames.Add(AudioManager.COIN);
        audioNames.Add(AudioManager.ERROR);
        audioNames.Add(AudioManager.MULTIPLIER);
        audioNames.Add(AudioManager.PURCHASED);
        audioNames.Add(AudioManager.SCRATCH);
        audioNames.Add(AudioManager.SPECIAL_READY);
        audioNames.Add(AudioManager.SPECIAL);
        audioNames.Add(AudioManager.STAR_1);
        audioNames.Add(AudioManager.STAR_2);
        audioNames.Add(AudioManager.STAR_3);
        audioNames.Add(AudioManager.STAR_4);
        audioNames.Add(AudioManager.STAR_5);

        audioNames.Add(AudioManager.BIP_1);
        audioNames.Add(AudioManager.BIP_2);
        audioNames.Add(AudioManager.BIP_3);

        audioNames.Add(AudioManager.SWITCH_ON_OFF);

        audioNames.Add(AudioManager.BUTTON_DOWN);
        audioNames.Add(AudioManager.BUTTON_CLICK_POSITIVE);
        audioNames.Add(AudioManager.BUTTON_CLICK_NEGATIVE);
        audioNames.Add(AudioManager.SPIN_WHEEL);
        audioNames.Add(AudioManager.MULTIPLAYER_GATE);
    }

    public void PlayBackgroundMusicIfNeeded() {
        // This returns early while muted or still loading. OnAudioSourcesLoaded calls it again
        // once loading is done.
        if(IsSystemSoundMuted || !Instance.isReady) {
            return;
        }

        if (backgroundMusic && !Instance.IsPlaying(AudioManager.BACKGROUND_TRACK)) {
            Instance.PlayMusic(AudioManager.BACKGROUND_TRACK);
        }
    }

    IEnumerator LoadAudioSources() {
        foreach (string audioName in audioNames) {
            string path = string.Empty;
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                path = "file://" + Path.Combine(Application.streamingAssetsPath, "AudiosSystem/" + audioName);
            }
            else if(Application.platform == RuntimePlatform.Android) {
                path = Path.Combine(Application.streamingAssetsPath, "AudiosSystem/" + audioName);
            }
            else {
                path = "file://" + Application.streamingAssetsPath + "/AudiosSystem/" + audioName;
            }
            WWW request = new WWW(path + ".mp3");
            

            // Each file is awaited before the next one starts, so loading runs in sequence.
            yield return request;

            if (!string.IsNullOrEmpty(request.error)) {
                request.Dispose();
                request = new WWW(path + ".wav");
                yield return request;
            }

            // The indexer assigns, so a name listed twice is loaded again and its later source
            // replaces the dictionary entry.
            dicSources[audioName] = new AudioLevel {
                source = this.gameObject.AddComponent<AudioSource>(),
                name = audioName,
            };
            // The clip is loaded as a 2D, streaming clip.
            dicSources[audioName].source.clip = request.GetAudioClip(false, true);
        }

        OnAudioSourcesLoaded();
    }
    private void OnAudioSourcesLoaded()
    {
        isReady = true;        

        PlayBackgroundMusicIfNeeded();
    }

    public AudioSource GetSource(string audioName) {
        if (!dicSources.ContainsKey(audioName)) {
            return null;
        }

        return dicSources[audioName].source;
    }

    public bool IsPlaying(string audioName) {
        return dicSources.ContainsKey(audioName) && dicSources[audioName].source.isPlaying;
    }

    public void PlayMusic(string audioName) {
        if (!isReady) {
            return;
        }
        
        // Music is always set to loop, and this method does not check the mute preference itself.
        AudioSource source = dicSources[audioName].source;
        source.loop = true;
        source.Play();
    }

    public void PlayEffect(string audioName, bool looping = false) {
        if(IsSystemSoundMuted || string.IsNullOrEmpty(audioName)) {
            return;
        }
        ForcePlayEffect(audioName, looping);
    }

    public void ForcePlayEffect(string audioName, bool looping = false, bool shouldRestartTime = false) {

        if (!isReady || string.IsNullOrEmpty(audioName)) {
            return;
        }
        AudioSource source = dicSources[audioName].source;
        source.loop = looping;
        source.Play();

        if (shouldRestartTime) {
            // Setting time to 0 after Play makes the clip start from its beginning.
            source.time = 0;
        }
    }

    public void FadeOut(string audioName) {
        if(!IsPlaying(audioName)) {
            return;
        }
        var source = dicSources[audioName].source;
        // Volume goes to 0 over one second. The source is then stopped and set back to volume 1 so
        // the next play can be heard.
        DOTween.To(()=> source.volume, (val) => { source.volume = val; }, 0, 1).SetEase(Ease.InOutSine).OnComplete(()=> {
            source.loop = false;
            source.Stop();
            source.volume = 1;
        });
    }

    public void PauseEffect(string audioName) {
        AudioSource source = dicSources[audioName].source;
        source.Pause();
    }

    public void StopAudio(string audioName) {
        if (!IsPlaying(audioName)) {
            return;
        }

        AudioSource source = dicSources[audioName].source;

        // Looping is cleared along with the stop, so the source is left in a non-looping state.
        source.loop = false;
        source.Stop();
    }



}
