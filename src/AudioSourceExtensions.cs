/*
 * Plays the AudioSource only while the global Sounds.fxState flag is set.
 */
using UnityEngine;

public static class AudioSourceExtensions
{
    public static void playEx(this AudioSource audioSource) {

        if (Sounds.fxState)
        {
            audioSource.Play();
        }
        
    }
}
