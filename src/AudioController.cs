/*
 * Plays the button and error clips through one AudioSource unless the saved mute flag is set. The
 * flag is read at each play, so a toggle affects the next sound, and ToggleAudio saves at once
 * instead of waiting for quit.
 */
using Valratra.DesignPatterns;
using UnityEngine;

namespace ZenreNix.ZigZag
{
    public class AudioController : SingletonMonobehaviour<AudioController>
    {
        [SerializeField] private AudioSource _audioSource;
        [SerializeField] private AudioClip _buttonSound;
        [SerializeField] private AudioClip _errorSound;

        public void PlayButtonSound()
        {
            Play(_buttonSound);
        }

        public void PlayErrorSound()
        {
            Play(_errorSound);
        }

        public void ToggleAudio()
        {
            SaveDataManager.Instance.AudioMuted = !SaveDataManager.Instance.AudioMuted;
            SaveDataManager.Instance.Save();
        }

        private void Play(AudioClip clip)
        {
            if (!SaveDataManager.Instance.AudioMuted)
            {
                _audioSource.PlayOneShot(clip);
            }
        }
    }
}
