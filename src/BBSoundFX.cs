/*
 * Plays short sound effects through a pool of AudioSources and runs two looping music channels,
 * background and combat, each wrapped in a BBSoundFader. Init applies the stored volume, registers
 * notification and event receivers, then starts loadsfx, which downloads the ambient asset bundle,
 * crossfades to the saved ambient track and, once the game controller is initialised, loads the FX
 * clips. Volumes are not cached: each play or fade reads Music_volume or SFX_volume from Data
 * again, so the setters only need to write Data and reapply. An effect goes to the first idle
 * pooled source, and when all are busy it is dropped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Tin;

public class BBSoundFX : MonoBehaviour
{
    /// <summary>
    /// Holds one named sound: for ambient tracks clip is the calm loop and clipB the battle loop,
    /// both filled by CrossfadeAmbience; for FX entries Play multiplies volume by the SFX volume.
    /// </summary>
    [System.Serializable]
    public class SoundContainer
    {
        public string name;
        public AudioClip clip;
        public AudioClip clipB;
        public float volume = 1.0f;
    }

    public bool effectsOn = true;
    public bool musicOn = true;

    public AudioClip buttonClick, pageFlip, theEnd, trade, fight, roll, combatHit, bookmark;

    public SoundContainer[] AmbientTracks;
    public SoundContainer AmbientTrack_current;
    /// <summary>
    /// Index into AmbientTracks, saved under sfx_ambience_number by CycleAmbience and read back by
    /// loadFromConfig.
    /// </summary>
    private int AmbientTrack_number;
    /// <summary>
    /// Looked up by name in Play; each clip is loaded from Resources Audio/SFX/&lt;name&gt; by
    /// loadsfx.
    /// </summary>
    public List<SoundContainer> FX;

    public BBSoundFader musicSourceBackground, musicSourceCombat;
    public bool musicSourceCombatIsPlayingAfterSleep = false, musicSourceBackgroundIsPlayingAfterSleep = false;
    /// <summary>
    /// Shared pool for effects; a source counts as free only while it is not playing.
    /// </summary>
    public AudioSource[] sources;

    /// <summary>
    /// Stays null until loadsfx creates it, and CrossfadeAmbience reads its asset, so no crossfade
    /// may run before the download has finished.
    /// </summary>
    AssetBundleInfo classic_ambient;

    public void Init()
    {
        // Settings are applied before anything starts playing, so both faders already carry the
        // stored music volume.
        BBSoundSettingsChanged();
        setupObservers();
        StartCoroutine(loadsfx());
    }

    IEnumerator loadsfx()
    {
        classic_ambient = new AssetBundleInfo("ffclassic_ambient_bundle" + AssetBundleMain.generic_suffix);
        classic_ambient.Downloader = StartCoroutine(Data.StreamingAssetBundle(classic_ambient, string.Empty));
        // Yielding on the download coroutine holds loadFromConfig back until the bundle asset can
        // be read.
        yield return classic_ambient.Downloader;

        loadFromConfig();

        // Polls once per frame until the controller reports it is ready.
        while (!BBGameController.initialised)
        {
            yield return null;
        }
        // Loads one clip per frame to spread the Resources work across frames.
        foreach(SoundContainer con in FX)
        {
            con.clip = Resources.Load<AudioClip>("Audio/SFX/" + con.name);
            yield return null;
        }
    }

    void loadFromConfig()
    {
        AmbientTrack_number = Data.Get("sfx_ambience_number", 0);
        AmbientTrack_current = AmbientTracks[AmbientTrack_number];
        StartCoroutine(CrossfadeAmbience(AmbientTrack_current));
    }

    void setupObservers()
    {
        // Without a server this returns before the Tin receivers are added too; OnLevelWasLoaded
        // calls this again later.
        if (BBNotificationServer.instance == null) { return; }

        // Each notification name matches a public method of this class.
        BBNotificationServer.instance.addObserver(this.gameObject, "BBCrossfadeToNothing");
        BBNotificationServer.instance.addObserver(this.gameObject, "BBSoundSettingsChanged");
        BBNotificationServer.instance.addObserver(this.gameObject, "BBCrossfadeToBackground");
        BBNotificationServer.instance.addObserver(this.gameObject, "BBCrossfadeToCombat");

        BBNotificationServer.instance.addObserver(this.gameObject, "BBPlayRoll");
        BBNotificationServer.instance.addObserver(this.gameObject, "BBPlayPageFlip");
        BBNotificationServer.instance.addObserver(this.gameObject, "BBPlayBoxCheck");
        BBNotificationServer.instance.addObserver(this.gameObject, "BBPlayFight");
        BBNotificationServer.instance.addObserver(this.gameObject, "BBPlayTradeSound");
        BBNotificationServer.instance.addObserver(this.gameObject, "BBPlayCombatHit");
        BBNotificationServer.instance.addObserver(this.gameObject, "BBPlayWhipHit");
        BBNotificationServer.instance.addObserver(this.gameObject, "BBPlayActivate");
        BBNotificationServer.instance.addObserver(this.gameObject, "BBPlayTheEnd");


        Tin.Events.EventDispatcher.AddReceiver(BBPlayPageFlip, Tin.Events.EventFlag.Book.OnPageTurn);
        Tin.Events.EventDispatcher.AddReceiver(BBPlayBookmark, Tin.Events.EventFlag.Book.OnPageBookmarked);
    }

    public void SetMusicValue( float f )
    {
        Data.Set("Music_volume", f);
        BBSoundSettingsChanged();
    }

    public void SetSFXValue(float f)
    {
        Data.Set("SFX_volume", f);
        BBSoundSettingsChanged();
    }

    /// <summary>
    /// Returns the stored on/off flag, defaulting to false, and passes the volume out, defaulting
    /// to 0; effectsOn is not changed here.
    /// </summary>
    public static bool GetSFX(out float v)
    {
        v = Data.Get("SFX_volume", 0.0f);
        return Data.Get("SFX", false);
    }
    public static bool GetMusic(out float v)
    {
        v = Data.Get("Music_volume", 0.0f);
        return Data.Get("Music", false);
    }

    void OnLevelWasLoaded(int level)
    {
        // Delayed by 0.25 s before registering again for the newly loaded level.
        Invoke("setupObservers", 0.25f);
        BBSoundSettingsChanged();
    }

    /// <summary>
    /// Sets the volume at once rather than fading; background is checked first, and if neither
    /// channel plays nothing changes.
    /// </summary>
    public void FadeMusicToVolume(float f)
    {
        if (musicSourceBackground.source.isPlaying)
        {
            musicSourceBackground.source.volume = f;
        }
        else if (musicSourceCombat.source.isPlaying)
        {
            musicSourceCombat.source.volume = f;
        }
    }

    public void BBCrossfadeToNothing()
    {
        if (musicOn)
        {
            musicSourceBackground.fadeOut();
            musicSourceCombat.fadeOut();
        }
    }
    public void BBCrossfadeToBackground()
    {
        // Combat fades out even when the config flag below makes the method return early.
        musicSourceCombat.fadeOut();

        if (ConfigManager.instance.boolForKey("backgroundMusicOnlyInMenu"))
        {
            return;
        }

        // Background is only faded in when it is not already playing, so a repeat notification
        // does not restart it.
        if (musicOn && !musicSourceBackground.source.isPlaying)
        {
            musicSourceBackground.FadeToVolume(Data.Get("Music_volume", 1f));
        }
    }

    public void BBCrossfadeToCombat()
    {
        musicSourceBackground.fadeOut();

        if (ConfigManager.instance.boolForKey("backgroundMusicOnlyInMenu"))
        {
            return;
        }

        if (!musicSourceCombat.source.isPlaying)
        {
            musicSourceCombat.FadeToVolume(Data.Get("Music_volume", 1f));
        }
    }

    /// <summary>
    /// Chooses the audible channel: background, unless it is silent while combat plays. Volume is
    /// ramped as elapsed / 0.2 times Music_volume, so 0.1 s left out of 0.2 gives half the music
    /// volume.
    /// </summary>
    public IEnumerator CrossfadeAmbience(SoundContainer s)
    {
        AudioSource ambientsource = musicSourceBackground.source;
        if (!ambientsource.isPlaying && musicSourceCombat.source.isPlaying)
        {
            ambientsource = musicSourceCombat.source;
        }
        if (musicOn)
        {
            float i = 0.2f;
            while (i >= 0)
            {
                ambientsource.volume = (i / 0.2f) * Data.Get("Music_volume", 1f);
                yield return null;
                i -= Time.deltaTime;
            }
        }

        // Spaces are stripped from the track name, so a track named "A B" loads "AB_ambient" and
        // "AB_battle".
        s.clip = classic_ambient.asset.LoadAsset<AudioClip>(s.name.Replace(" ", string.Empty) + "_ambient");
        s.clipB = classic_ambient.asset.LoadAsset<AudioClip>(s.name.Replace(" ", string.Empty) + "_battle");

        // Both channels get their new clip, so a later switch between background and combat plays
        // the new track.
        musicSourceBackground.source.clip = s.clip;
        musicSourceCombat.source.clip = s.clipB;

        // With music off the clips are still swapped but nothing is played.
        if (!musicOn) yield break;

        ambientsource.Play();

        float j = 0;
        while (j <= 0.2f)
        {
            ambientsource.volume = (j / 0.2f) * Data.Get("Music_volume", 1f);
            yield return null;
            j += Time.deltaTime;
        }
        yield break;
    }

    /// <summary>
    /// Fades out combat, optionally plays effect n first, and only fades background in after that
    /// effect's source has stopped; if n is empty or no source could play it, background fades in
    /// at once.
    /// </summary>
    public void QueueMusicCrossfade(string n = null)
    {
        if (musicSourceCombat.source.isPlaying)
        {
            musicSourceCombat.fadeOut();
        }
        if (!musicOn) { return; }

        if (!n.IsNullOrEmpty())
        {
            AudioSource clipsource = Play(n);
            if (clipsource != null)
            {
                this.DoWhenTrue(() => !clipsource.isPlaying, () =>
                {
                    musicSourceBackground.FadeToVolume(Data.Get("Music_volume", 1f));
                });
            }
            else
            {
                musicSourceBackground.FadeToVolume(Data.Get("Music_volume", 1f));
            }
        }
        else
        {
             musicSourceBackground.FadeToVolume(Data.Get("Music_volume", 1f));
        }
    }

    /// <summary>
    /// Mirror of QueueMusicCrossfade with the channels swapped.
    /// </summary>
    public void QueueCombatCrossfade(string n = null)
    {
        if (musicSourceBackground.source.isPlaying)
        {
            musicSourceBackground.fadeOut();
        }
        if (!musicOn) { return; }

        if (!n.IsNullOrEmpty())
        {
            AudioSource clipsource = Play(n);
            if (clipsource != null)
            {
                this.DoWhenTrue(() => !clipsource.isPlaying, () =>
                {
                    musicSourceCombat.FadeToVolume(Data.Get("Music_volume", 1f));
                });
            }
            else
            {
                musicSourceCombat.FadeToVolume(Data.Get("Music_volume", 1f));
            }
        }
        else
        {
            musicSourceCombat.FadeToVolume(Data.Get("Music_volume", 1f));
        }
    }

    public void BBSoundSettingsChanged()
    {
        // Both flags are forced on whatever is stored, so GetSFX and GetMusic do not gate playback
        // here.
        effectsOn = true;
        musicOn = true;
        musicSourceBackground.source.volume = Data.Get("Music_volume", 1f);
        musicSourceCombat.source.volume = Data.Get("Music_volume", 1f);
        // Starts background only when neither channel is already playing.
        if (musicOn && !musicSourceBackground.source.isPlaying && !musicSourceCombat.source.isPlaying)
        {
            musicSourceBackground.FadeToVolume(Data.Get("Music_volume", 1f));
        }
    }

    public void playSoundWithKey(string soundKey)
    {
        // Empty keys, and keys whose config value is empty, play nothing.
        if (soundKey == null || soundKey.Length < 1) { return; }
        string name = ConfigManager.instance.stringForKey(soundKey);
        if (name == null || name.Length < 1) { return; }
        // The ".caf" extension is stripped so the name can be passed to Resources.Load, which
        // takes paths without extensions.
        name = name.Replace(".caf", string.Empty);
        AudioClip clip = Resources.Load("Media/soundFX/" + name) as AudioClip;
        playClip(clip);
    }

    public void BBPlayBoxCheck()
    {
        playClip(buttonClick);
    }

    public void BBPlayTradeSound()
    {
        playClip(trade);
    }
    public void BBPlayTheEnd()
    {
        playClip(theEnd);
    }

    public void BBPlayRoll()
    {
        playClip(roll);
    }
    public void BBPlayBookmark()
    {
        playClip(bookmark);
    }
    public void BBPlayCombatHit()
    {
        playClip(combatHit);
    }
    public void BBPlayWhipHit()
    {
        // Reuses the combat hit clip, raised to 1.3 times its normal pitch.
        playClipWithPitch(combatHit, 1.3f);
    }
    public void BBPlayPageFlip()
    {
        playClip(pageFlip);
    }
    public void BBPlayFight()
    {
        playClip(fight);
    }
    public void BBPlayActivate()
    {
        playClip(buttonClick);
    }

    public void playClip(AudioClip clip)
    {
        playClipWithPitch(clip, 1.0f);
    }

    /// <summary>
    /// Pitch and volume are set right after Play on the same source, so they apply to this sound;
    /// with no stored SFX_volume the volume is 0.
    /// </summary>
    public void playClipWithPitch(AudioClip clip, float pitch)
    {
        if (!effectsOn) { return; }

        foreach (AudioSource source in sources)
        {
            if (!source.isPlaying)
            {
                source.clip = clip;
                source.Play();
                source.pitch = pitch;
                source.volume = Data.Get("SFX_volume", 0f);
                return;
            }
        }
    }

    /// <summary>
    /// Returns the source so callers can wait for it to finish; null means effects are off or every
    /// pooled source is busy.
    /// </summary>
    public AudioSource playClipWithVolume(AudioClip clip, float vol)
    {

        if (!effectsOn) { return null; }

        foreach (AudioSource source in sources)
        {
            if (!source.isPlaying)
            {
                source.clip = clip;
                source.volume = vol * Data.Get("SFX_volume", 0f);
                source.Play();
                return source;
            }
        }
        return null;
    }

    /// <summary>
    /// Names missing from FX use volume 0.7; with a container volume of 0.5 and SFX_volume 0.8 the
    /// sound plays at 0.4.
    /// </summary>
    public AudioSource Play(string n)
    {
        float vol = 0.7f;
        AudioClip clip = null;
        SoundContainer s = FX.Find(sc => sc.name == n);
        if (s != null)
        {
            clip = s.clip;
            vol = s.volume;
        }

        // Falls back to Resources when the name is not in FX or its clip has not been loaded yet.
        if (clip == null)
        {
            clip = Resources.Load<AudioClip>("Media/soundFX/" + n);
        }

        if (clip != null)
        {
            return playClipWithVolume(clip, vol);
        }
        return null;
    }

    /// <summary>
    /// Steps through the tracks with wrap-around: with 3 tracks, index 2 plus 1 gives 0 and index 0
    /// minus 1 gives 2. A step that lands past the end resets to 0 rather than wrapping by the
    /// remainder.
    /// </summary>
    public void CycleAmbience(int i)
    {
        AmbientTrack_number += i;
        if (AmbientTrack_number >= AmbientTracks.Length)
        {
            AmbientTrack_number = 0;
        }
        else if (AmbientTrack_number < 0)
        {
            AmbientTrack_number = AmbientTracks.Length - 1;
        }
        // The old track's clips are released when switching; CrossfadeAmbience loads the new ones
        // from the bundle.
        if (AmbientTrack_current != AmbientTracks[AmbientTrack_number])
        {
            AmbientTrack_current.clip = null;
            AmbientTrack_current.clipB = null;
        }
        AmbientTrack_current = AmbientTracks[AmbientTrack_number];
        // Both the index and the name are saved, and loadFromConfig reads only the index back.
        Data.Set("sfx_ambience_number", AmbientTrack_number);
        Data.Set("sfx_ambience", AmbientTrack_current.name);
   
        StartCoroutine(CrossfadeAmbience(AmbientTrack_current));
    }

}
