/*
 * Plays each game sound from its own AudioSource assigned in the scene. Every play goes through
 * one helper that checks PlayerSettings' mute flag at the moment of the call. Muting therefore
 * stops only new sounds, not ones already playing, and the progress counter is the one sound with
 * an explicit stop. The character-selection sound also changes its source's pitch before playing.
 */
using Fillwords.Models;
using Fillwords.Utils;
using UnityEngine;

namespace Fillwords.Controllers
{
    /// <summary>
    /// Plays the game's sounds, one AudioSource each; nothing plays while the sound is muted.
    /// </summary>
    public class SoundController : Singleton<SoundController>
    {
        // Public
        public AudioSource clickAudioSource;
        public AudioSource selectCharacterAudioSource;
        public AudioSource selectWordSuccessAudioSource;
        public AudioSource selectWordFailedAudioSource;
        public AudioSource startLevelAudioSource;
        public AudioSource levelCompleteAudioSource;
        public AudioSource levelProgressAudioSource;
        public AudioSource levelProgressNextPackAudioSource;
        public AudioSource progressCounterAudioSource;
        public AudioSource showContinueGameButtonAudioSource;

        /// <summary>
        /// The pitch added for each letter after the first. At the default 0.05, a ten-letter word
        /// plays at 1.45.
        /// </summary>
        public float selectCharacterPitchStep = 0.05f;


        // Public
        public void PlayClickSound()
        {
            Play(clickAudioSource);
        }

        /// <summary>
        /// Each letter of the traced word raises the pitch a step: the fourth letter plays at 1.15.
        /// </summary>
        public void PlaySelectCharacterSound(int wordLength)
        {
            // The pitch is set even when muted, so it keeps the last word length until the next
            // call.
            selectCharacterAudioSource.pitch = 1f + selectCharacterPitchStep * (wordLength - 1);
            Play(selectCharacterAudioSource);
        }

        public void PlaySelectWordSuccessSound()
        {
            Play(selectWordSuccessAudioSource);
        }

        public void PlaySelectWordFailedSound()
        {
            Play(selectWordFailedAudioSource);
        }

        public void PlayStartLevelSound()
        {
            Play(startLevelAudioSource);
        }

        public void PlayLevelCompleteSound()
        {
            Play(levelCompleteAudioSource);
        }

        public void PlayLevelProgressSound()
        {
            Play(levelProgressAudioSource);
        }

        public void PlayLevelProgressNextPackSound()
        {
            Play(levelProgressNextPackAudioSource);
        }

        public void PlayProgressCounterSound()
        {
            Play(progressCounterAudioSource);
        }

        public void StopProgressCounterSound()
        {
            // Stop is not gated by mute, so a counter started before muting can still be stopped.
            progressCounterAudioSource.Stop();
        }

        public void PlayShowContinueGameButtonAudioSource()
        {
            Play(showContinueGameButtonAudioSource);
        }


        // Private
        private void Play(AudioSource audioSource)
        {
            // The flag is read on every call, so toggling mute takes effect from the next sound
            // without a restart.
            if (!PlayerSettings.Instance.IsSoundMuted)
            {
                audioSource.Play();
            }
        }
    }
}
