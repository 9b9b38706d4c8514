/*
 * Keeps one persistent audio player for the whole game. Awake publishes it through Instance and
 * keeps it across scene loads. One source plays and stops the background music, and the other
 * plays overlapping one-shot clips.
 */
using UnityEngine;

public class AudioSystem : MonoBehaviour
{
    [SerializeField]
    private AudioSource bgmAudioSource;
    [SerializeField]
    private AudioSource soundAudioSource;
    [SerializeField]
    private AudioClip btnSound;

    public static AudioSystem Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void PlayBgm()
    {
        bgmAudioSource.Play();
    }

    public void StopBgm()
    {
        bgmAudioSource.Stop();
    }

    public void PlaySound(AudioClip clip, float volume = 1.0f)
    {
        soundAudioSource.PlayOneShot(clip, volume);
    }

    public void PlayBtnSound()
    {
        PlaySound(btnSound);
    }
}
