/*
 * Central audio service: a looping music source, an effects source for one-shot clips, and three
 * AudioMixer volume parameters saved in PlayerPrefs under the same names as the mixer parameters.
 * Start reapplies the saved volumes. UpdateVolume clamps a 0..1 value, saves it and applies it in
 * decibels. GetVolumeValue reads the saved linear value back.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : Singleton<AudioManager>
{
    /// <summary>
    /// Turns Log10 of the linear volume into decibels: 0.5 gives about -0.301 × 20 = -6 dB, 1 gives
    /// 0 dB, and 0.1 gives -20 dB.
    /// </summary>
    [SerializeField]
    private float soundMultiplier = 20f;
    [SerializeField]
    private AudioMixer mixer;

    [SerializeField]
    private AudioSource musicSource;
    [SerializeField]
    private AudioSource effectsSource;

    /// <summary>
    /// Each string is both an exposed mixer parameter name and the PlayerPrefs key for that
    /// channel.
    /// </summary>
    private const string MAIN_VOLUME_CHANNEL    = "MainVolume";
    private const string MUSIC_VOLUME_CHANNEL   = "MusicVolume";
    private const string SFX_VOLUME_CHANNEL     = "SFXVolume";

    void Start()
    {
        musicSource.playOnAwake = true;
        musicSource.loop = true;

        effectsSource.playOnAwake = false;
        effectsSource.loop = false;

        InitMixerVolume(MAIN_VOLUME_CHANNEL);
        InitMixerVolume(MUSIC_VOLUME_CHANNEL);
        InitMixerVolume(SFX_VOLUME_CHANNEL);
    }

    public void PlayEffect(AudioClip clip)
    {
        effectsSource.PlayOneShot(clip);
    }

    public void PlayMusic(AudioClip clip)
    {
        // Stopping first means passing the clip that is already playing restarts it from the
        // beginning.
        if (musicSource.isPlaying)
            musicSource.Stop();

        musicSource.clip = clip;
        musicSource.Play();
    }

    public void UpdateVolume(string volumeChannelName, float value)
    {
        // Clamping before saving keeps stored values in 0..1, so InitMixerVolume later reads back
        // the same range.
        value = Mathf.Clamp01(value);
        SaveMixerVolume(volumeChannelName, value);
        mixer.SetFloat(volumeChannelName, (Mathf.Log10(value)) * soundMultiplier);
    }

    private void InitMixerVolume(string volumeChannelName)
    {
        // With nothing saved yet, the level defaults to 0.5, which is about -6 dB at the default
        // multiplier.
        float volume = PlayerPrefs.GetFloat(volumeChannelName, .5f);
        mixer.SetFloat(volumeChannelName, (Mathf.Log10(volume)) * soundMultiplier);
    }

    private void SaveMixerVolume(string volumeChannelName, float volumeValue)
    {
        PlayerPrefs.SetFloat(volumeChannelName, volumeValue);
    }

    public float GetVolumeValue(string volumeChannel)
    {
        //the default value need to be the same that the initial value
        return PlayerPrefs.GetFloat(volumeChannel, .5f);
    }
}
