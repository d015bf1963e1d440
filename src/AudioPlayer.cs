/*
 * Keeps the last awoken player in a static field and plays every clip whose name equals the one
 * asked for; an unknown name plays nothing.
 */
using UnityEngine;

/// <summary>
/// Plays the game's sounds by name.
/// </summary>
public class AudioPlayer : MonoBehaviour
{
    public static AudioPlayer Instance;

    public AudioClip[] sounds;

    AudioSource audioSource;

    private void Awake() {
        Instance = this;
        audioSource = gameObject.AddComponent<AudioSource>();
    }

    public void PlaySound(string soundName) {
        foreach (AudioClip clip in sounds) {
            if (clip.name == soundName)
                audioSource.PlayOneShot(clip);
        }
    }
}
