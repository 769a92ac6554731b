/*
 * Plays background music through the AudioSource on its own object, and effects through one child
 * AudioSource per clip in FxSounds, created in Awake. Only the first instance is kept and survives
 * scene loads; later copies destroy their object. TurnVolume sets the levels that playback methods
 * apply when they start a clip, and stores the choice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    private static SoundManager instance = null;
    public static SoundManager Instance
    {
        get
        {
                return instance;
        }
    }

    void Awake()
    {
        if (instance == null)
            instance = this;
        else
        {
            Destroy(gameObject);
            return;
        }

        bgmSource = GetComponent<AudioSource>();
        InitFXSounds();

        DontDestroyOnLoad(this);
    }

    public void TurnVolume(bool on)
    {
        // Effect volume is applied only when an effect next starts, so effects already playing
        // keep their old level. Music volume is applied at once.
        Volume = on ? 1 : 0;
        BGMVolume = on ? 0.5f : 0;
        TurnBGM(on);

        Util.SaveStringData("Sound_Option", on ? "on" : "off");
        DataManager.Instance.SoundOn = on;
    }

    private void TurnBGM(bool on)
    {
        // Sets the current clip's volume without stopping it, so turning sound off leaves music
        // playing at zero.
        if(bgmSource.clip != null)
            bgmSource.volume = BGMVolume;
    }

    private AudioSource bgmSource;
    public AudioClip[] IngameBGMs;
    public AudioClip[] FxSounds;
    private AudioSource[] fxSources;
    public float Volume = 0;
    public float BGMVolume = 0.5f;

    public void PlayIngameBGM(int idx)
    {
        // Music is stopped before the index check, so an out-of-range index leaves no music
        // playing.
        StopBGM();

        if (idx < 0 || IngameBGMs == null || IngameBGMs.Length <= idx)
            return;

        bgmSource.clip = IngameBGMs[idx];
        bgmSource.loop = true;
        
        if(bgmSource.clip != null)
        {
            bgmSource.volume = BGMVolume;
            bgmSource.Play();
        }
    }


    public void StopBGM()
    {
        if (bgmSource.clip != null)
            bgmSource.Stop();
    }

    /// <summary>
    /// Both name lookups return the first clip whose name matches, or null.
    /// </summary>
    private AudioClip GetBGMClip(string name)
    {
        for (int i = 0; i < IngameBGMs.Length; i++)
        {
            if (IngameBGMs[i].name == name)
                return IngameBGMs[i];
        }

        return null;
    }

    private void InitFXSounds()
    {

        // fxSources follows FxSounds order, so an effect index is its position in FxSounds.
        fxSources = new AudioSource[FxSounds.Length];

        for (int i = 0; i < FxSounds.Length; i++)
        {
            GameObject obj = new GameObject();
            obj.name = FxSounds[i].name;

            obj.AddComponent<AudioSource>();

            fxSources[i] = obj.GetComponent<AudioSource>();
            fxSources[i].clip = FxSounds[i];

            obj.transform.parent = transform;
        }
    }

    private AudioClip GetFxClip(string name)
    {
        for (int i = 0; i < FxSounds.Length; i++)
        {
            if (FxSounds[i].name == name)
                return FxSounds[i];
        }

        return null;
    }

    public void PlayFXSound(int idx)
    {
        // idx must lie within FxSounds. A clip that is already playing is restarted from the
        // beginning.
        if (fxSources[idx].isPlaying)
            fxSources[idx].Stop();

        fxSources[idx].volume = Volume;
        fxSources[idx].loop = false;
        fxSources[idx].Play();
    }

    IEnumerator FxSoundPlay(AudioSource source)
    {
        if (source.isPlaying)
            source.Stop();

        float wait = source.clip.length;

        source.volume = Volume;
        source.loop = false;

        source.Play();
        // Waits for the clip's length, then stops it.
        yield return new WaitForSeconds(wait);

        source.Stop();
    }

    public void StopAllFxSound()
    {
        for (int i = 0; i < fxSources.Length; i++)
            fxSources[i].Stop();
    }
}
