/*
 * Switches the assigned AudioSource between pausing and playing each time Toogle is called.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    public AudioSource audioSource;

    public void Toogle()
    {
        if(audioSource.isPlaying)
        {
            audioSource.Pause();
        } else
        {
            audioSource.Play();
        }
    }
}
