/*
 * Plays game audio through a separate AudioSource for each role, gated by a sound-on flag kept in
 * PlayerPrefs. PlaySound maps each AudioClipEnum value to a one-shot, a random tap clip or a
 * looping fade-in on its own source. FadeIn and FadeOut coroutines change the volume a little each
 * frame. Start loads the menu music from Resources asynchronously and subscribes to scene events,
 * so the water loops fade out when the game scene unloads. The handles of the music and waterfall
 * coroutines are kept so a new fade can stop the one still running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public AudioSource EfxSource;
    public AudioSource MusicSource;
    public AudioSource AqueductsSource;
    public AudioSource WaterStreamSource;
    public AudioSource WaterFallSource;
    public AudioSource WaterMillSource;
    public AudioSource OtherSource;

    public float lowPitchRange = .95f;
    public float highPitchRange = 1.05f;

    public AudioClip[] AqueductTapClips;
    public AudioClip AqFinishRotateSound;
    public AudioClip[] StarClips;
    public AudioClip WaterStreamClip;
    public AudioClip WaterFallClip;
    public AudioClip WaterMillClip;
    public AudioClip WinGameClip;
    public AudioClip WindShrtClip;
    public AudioClip GameMusic;
    public AudioClip MenuMusic;

    private Coroutine fadeCoroutine;
    private Coroutine musicCoroutine;

    public static SoundManager Instance = null;

    /// <summary>
    /// A missing key reads as 1, so sound starts on; the private setter leaves SoundOnOff as the
    /// only way to change it.
    /// </summary>
    public bool soundOn
    {
        get
        {
            return PlayerPrefs.GetInt(Tags.SOUND_ON, 1) == 1;
        }
        private set
        {
            if (value)
                PlayerPrefs.SetInt(Tags.SOUND_ON, 1);
            else
                PlayerPrefs.SetInt(Tags.SOUND_ON, 0);
        }
    }


    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        SceneController.Instance.AfterSceneLoad += OnAfterSceneLoad;
        SceneController.Instance.BeforeSceneUnload += OnBeforeSceneUnload;
        StartCoroutine(LoadMusic());
    }

    /// <summary>
    /// Switch sound on and off in Settings
    /// </summary>
    /// <returns>Return is sound on?</returns>
    public bool SoundOnOff()
    {
        if (soundOn)
        {
            StopEfxAudioSources();
            StartCoroutine(FadeOut(WaterFallSource, 5));
            StartCoroutine(FadeOut(EfxSource, 5));
            StartCoroutine(FadeOut(MusicSource, 5));
            StartCoroutine(FadeOut(AqueductsSource, 5));
            // The flag is cleared after the fades start; they keep running as coroutines whatever
            // the flag says.
            soundOn = false;
        }
        else
        {
            soundOn = true;
            // Turning sound back on starts only the menu music; other loops return when PlaySound
            // is next called for them.
            PlaySound(AudioClipEnum.MenuMusic);
        }
        return soundOn;
    }

    private void OnBeforeSceneUnload(string obj)
    {
        // Leaving the game scene fades out the water loops; leaving the menu does nothing.
        switch(obj)
        {
            case Tags.SCENE_GAME:
                StopEfxAudioSources();
                break;
            case Tags.SCENE_MENU:
                break;
        }
    }

    private void OnDisable()
    {
        // Unsubscribing needs SceneController.Instance to still exist when this component is
        // disabled.
        SceneController.Instance.AfterSceneLoad -= OnAfterSceneLoad;
        SceneController.Instance.BeforeSceneUnload -= OnBeforeSceneUnload;
    }

    IEnumerator LoadMusic()
    {
        ResourceRequest request = Resources.LoadAsync("Music/main", typeof(AudioClip));
        yield return request;
        // If the resource is missing or is not an AudioClip, the as cast leaves MenuMusic null.
        MenuMusic = request.asset as AudioClip;
        PlaySound(AudioClipEnum.MenuMusic);
    }

    void OnAfterSceneLoad(string name)
    {

    }

    public void PlaySound(AudioClipEnum clipEnum)
    {
        // While sound is off every request is ignored, including fade-outs such as WaterFallOut.
        if (!soundOn)
            return;
        switch (clipEnum)
        {
            case AudioClipEnum.AqueductTap:
                RandomizeSfx(AqueductTapClips);
                break;
            case AudioClipEnum.AqFinishRotate:
                // AqFinishRotate plays nothing.
                break;
            case AudioClipEnum.WaterFallIn:
                // A waterfall fade-out still running would keep lowering the volume against the
                // new fade-in, so it is stopped first.
                if (WaterFallSource.volume < 1 && WaterFallSource.isPlaying && fadeCoroutine != null)
                    StopCoroutine(fadeCoroutine);
                PlayClipAndFade(WaterFallClip, AudioFade.FadeIn, WaterFallSource, true, 0.3f, 5f);
                break;
            case AudioClipEnum.WaterFallOut:
                // The handle is kept so a later WaterFallIn can cancel this fade-out.
                fadeCoroutine = StartCoroutine(FadeOut(WaterFallSource, 1f));
                break;
            case AudioClipEnum.WaterMill:
                PlayClipAndFade(WaterMillClip, AudioFade.FadeIn, WaterMillSource, true, 0.1f, 10f);
                break;
            case AudioClipEnum.WaterStreamIn:
                PlayClipAndFade(WaterStreamClip, AudioFade.FadeIn, WaterStreamSource, true, 0.1f, 10f);
                break;
            case AudioClipEnum.GameMusic:
                if (musicCoroutine != null)
                    StopCoroutine(musicCoroutine);
                // The previous music fade-in is stopped so two coroutines don't raise the same
                // source at once.
                musicCoroutine = PlayClipAndFade(GameMusic, AudioFade.FadeIn, MusicSource, true, 0.3f, 10f);
                break;
            case AudioClipEnum.MenuMusic:
                if (musicCoroutine != null)
                    StopCoroutine(musicCoroutine);
                musicCoroutine = PlayClipAndFade(MenuMusic, AudioFade.FadeIn, MusicSource, true, 0.2f, 10f);
                break;
            case AudioClipEnum.CloudsIn:
                OtherSource.volume = 0.5f;
                OtherSource.PlayOneShot(WindShrtClip);
                break;
            case AudioClipEnum.WinGame:
                OtherSource.volume = 0.5f;
                OtherSource.PlayOneShot(WinGameClip);
                break;
            case AudioClipEnum.FirstStar:
                // Only the first star sets the volume; the second and third play at whatever
                // EfxSource was left at, which is 0.6 after a first star unless a tap set it to
                // 0.3.
                EfxSource.volume = 0.6f;
                // StarClips needs at least three entries for the three star cases.
                EfxSource.PlayOneShot(StarClips[0]);
                break;
            case AudioClipEnum.SecondStar:
                EfxSource.PlayOneShot(StarClips[1]);
                break;
            case AudioClipEnum.ThirdStar:
                EfxSource.PlayOneShot(StarClips[2]);
                break;
        }
    }

    public void StopEfxAudioSources()
    {
        StartCoroutine(FadeOut(WaterStreamSource, 10f));
        StartCoroutine(FadeOut(WaterMillSource, 10f));
        StartCoroutine(FadeOut(WaterFallSource, 10f));
    }

    /// <summary>
    /// The coroutine handle is returned so a caller can stop the fade later; an unhandled fade
    /// state returns null.
    /// </summary>
    Coroutine PlayClipAndFade(AudioClip clip, AudioFade fadeState, AudioSource source, bool loop, float maxVolume, float fadeSpeed)
    {
        Coroutine cor = null;

        switch (fadeState)
        {
            case AudioFade.FadeIn:
                cor = StartCoroutine(FadeIn(clip, source, loop, maxVolume, fadeSpeed));
                break;
            case AudioFade.FadeOut:
                cor = StartCoroutine(FadeOut(source, fadeSpeed));
                break;
        }
        return cor;
    }

    IEnumerator FadeOut(AudioSource source, float fadeSpeed)
    {
        // fadeSpeed is the number of seconds for a full unit of volume. For example, from 0.3 with
        // fadeSpeed 5 the volume drops 0.2 per second and reaches zero in about 1.5 s. At or below
        // 0.01 it is set to 0 and the source is stopped.
        while (source.volume > 0.01f)
        {
            source.volume -= Time.deltaTime / fadeSpeed;
            yield return null;
        }
        source.volume = 0;
        source.Stop();
    }

    IEnumerator FadeIn(AudioClip clip, AudioSource source, bool loop, float maxVolume, float fadeSpeed)
    {
        // The clip restarts from the beginning even if the source was already playing it.
        source.clip = clip;
        source.volume = 0f;
        source.loop = loop;
        source.Play();
        // The volume can overshoot maxVolume by one frame's step. For example, maxVolume 0.3 with
        // fadeSpeed 10 rises 0.1 per second and takes about 3 s.
        while (source.volume < maxVolume)
        {
            source.volume += Time.deltaTime / fadeSpeed;
            yield return null;
        }
    }

    //RandomizeSfx chooses randomly between various audio clips.
    public void RandomizeSfx(params AudioClip[] clips)
    {
        //Generate a random number between 0 and the length of our array of clips passed in.
        int randomIndex = Random.Range(0, clips.Length);

        // Taps use a fixed volume of 0.3 on the same source as the star clips, and an empty clip
        // array makes the index lookup throw.
        EfxSource.volume = 0.3f;
        EfxSource.clip = clips[randomIndex];

        //Play the clip.
        EfxSource.Play();
    }
}
