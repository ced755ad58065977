/*
 * Plays named sound clips through one AudioSource that survives scene loads. The clips are loaded
 * once from the "sounds" resources folder and kept in a static array.
 */
using UnityEngine;
using System.Linq;

public class GiveMeSomeFuckingSound : MonoBehaviour
{
    public static GiveMeSomeFuckingSound i;
    static AudioClip[] clips;

    AudioSource source;

    void Awake()
    {
        i = this;

        // The array is static, so the resources are loaded only on the first wake.
        if(clips == null)
        {
            clips = Resources.LoadAll<AudioClip>("sounds");
        }

        source = GetComponent<AudioSource>();

        DontDestroyOnLoad(gameObject);
    }

    public static void PlaySound(string sound, float volume)
    {
        // Looks the clip up by its exact name through the most recently awakened instance.
        i.source.PlayOneShot(clips.FirstOrDefault(c => c.name == sound), volume);
    }
}
