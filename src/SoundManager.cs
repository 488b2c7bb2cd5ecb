/*
 * Plays all game audio through four AudioSources: one-shot effects, the hose loop, player movement
 * sounds, and message speech tones. Init must be called before use, as Bootstrap does first thing;
 * it registers the first instance in Instance, keeps it across scene loads and destroys later
 * copies. Clips are exposed read-only so that callers can pass them back into the play methods.
 * The looping player sound fades in and out only when its methods are called repeatedly, once per
 * frame.
 */
using UnityEngine;

namespace SpaceWash
{
    public class SoundManager : MonoBehaviour
    {
        /// <summary>
        /// Nothing sets this in Awake, so it is null until Init runs; callers such as WaterJet
        /// check it for null.
        /// </summary>
        public static SoundManager Instance { get; private set; }

        [Header("Аудиоисточники")]
        [SerializeField] private AudioSource sfxAudioSource;
        [SerializeField] private AudioSource WaterJetAudioSource;
        [SerializeField] private AudioSource playerAudioSource;
        [SerializeField] private AudioSource messageAudioSource;

        [Header("Звуки игры")]
        [SerializeField] private AudioClip walkSound;
        public AudioClip WalkSound => walkSound;

        [SerializeField] private AudioClip waterStreamSound;
        public AudioClip WaterStreamSound => waterStreamSound;

        [SerializeField] private AudioClip spaceshipFlightSound;
        public AudioClip SpaceshipFlightSound => spaceshipFlightSound;

        [SerializeField] private AudioClip endOfWorkdaySound;
        public AudioClip EndOfWorkdaySound => endOfWorkdaySound;

        [SerializeField] private AudioClip purchaseSound;
        public AudioClip PurchaseSound => purchaseSound;

        [SerializeField] private AudioClip insufficientFundsSound;
        public AudioClip InsufficientFundsSound => insufficientFundsSound;

        [SerializeField] private AudioClip completeOrderSound;
        public AudioClip CompleteOrderSound => completeOrderSound;

        [SerializeField] private AudioClip orderFailedSound;
        public AudioClip OrderFailedSound => orderFailedSound;

        [SerializeField] private AudioClip spaceshipArrivalSound;
        public AudioClip SpaceshipArrivalSound => spaceshipArrivalSound;

        [SerializeField] private AudioClip landingSound;
        public AudioClip LandingSound => landingSound;
        
        [Header("Тона речи сообщений")]
        [SerializeField] private AudioClip neutralSpeechSound; // Нейтральный
        [SerializeField] private AudioClip kindSpeechSound;    // Добрый / Успокаивающий
        [SerializeField] private AudioClip angrySpeechSound;   // Злой / Возмущенный
        
        public void Init()
        {
            if (Instance == null)
            {
                Instance = this;
                 //не уничтожался при перезагрузке сцены
                DontDestroyOnLoad(gameObject);
                return;
            }
            Destroy(gameObject);
        }
        
        public void PlaySpeechSound(SpaceWash.Messages.SpeechTone tone)
        {
            // Any tone other than Kind or Angry falls back to the neutral clip.
            AudioClip clipToPlay = tone switch
            {
                SpaceWash.Messages.SpeechTone.Kind => kindSpeechSound,
                SpaceWash.Messages.SpeechTone.Angry => angrySpeechSound,
                _ => neutralSpeechSound
            };

            if (clipToPlay != null && messageAudioSource != null)
            {
                // Assigning the clip and calling Play replaces whatever speech was playing instead
                // of layering it.
                messageAudioSource.clip = clipToPlay;
                messageAudioSource.Play();
                Debug.Log($"[SoundManager] Playing speech sound for tone: {tone}, clip: {clipToPlay.name}");
            }
            else
            {
                Debug.LogWarning($"[SoundManager] Failed to play speech sound! Tone: {tone}, Clip exists: {(clipToPlay != null)}, AudioSource exists: {(messageAudioSource != null)}");
            }
        }

        public void StopSpeechSound()
        {
            if (messageAudioSource != null && messageAudioSource.isPlaying)
            {
                messageAudioSource.Stop();
            }
        }


        // --- Общие методы проигрывания ---

        // Воспроизведение звука
        public void PlaySound(AudioClip clip, float volume = 1f)
        {
            if (clip != null && sfxAudioSource != null)
            {
                // PlayOneShot lets overlapping effects mix on the same source.
                sfxAudioSource.PlayOneShot(clip, volume);
            }
        }

        // Звук из шланга (циклический, без наложения)
        public void PlayHoseSound(AudioClip clip, float volume = 1f)
        {
            if (clip != null && WaterJetAudioSource != null)
            {
                // The sound restarts only for a different clip or a stopped source, so calling
                // this every frame does not restart it from the beginning; volume is applied only
                // on that restart.
                if (WaterJetAudioSource.clip != clip || !WaterJetAudioSource.isPlaying)
                {
                    WaterJetAudioSource.clip = clip;
                    WaterJetAudioSource.volume = volume; 
                    WaterJetAudioSource.Play();
                }
            }
        }

        // Остановка звука из шланга
        public void StopHoseSound()
        {
            if (WaterJetAudioSource != null && WaterJetAudioSource.isPlaying)
            {
                WaterJetAudioSource.Stop();
            }
        }
        
        // Звуки игрока (Ходьба, Полет в тесле)
        public void PlayPlayerSound(AudioClip clip, float volume = 1f)
        {
            if (clip != null && playerAudioSource != null)
            {
                playerAudioSource.PlayOneShot(clip, volume);
            }
        }

        public void StopPlayerSound()
        {
            if (playerAudioSource != null && playerAudioSource.isPlaying)
            {
                playerAudioSource.Stop();
            }
        }

        public void PlayLoopPlayerSound(AudioClip clip, float volume = 1f)
        {   
            if (clip != null && playerAudioSource != null)
            {
                // On the first call the source starts at volume 0; each later call, on this or
                // following frames, moves the volume toward the target by at most 5 per second.
                if (playerAudioSource.clip != clip || !playerAudioSource.isPlaying)
                {
                    playerAudioSource.clip = clip;
                    playerAudioSource.loop = true;
                    playerAudioSource.volume = 0f; // Начинаем с нуля для плавного Fade In
                    playerAudioSource.Play();
                }
            
                // At 60 fps a call moves the volume about 0.083, so it reaches 1 after about 12
                // frames (0.2 s).
                playerAudioSource.volume = Mathf.MoveTowards(playerAudioSource.volume, volume, Time.deltaTime * 5f);
            }
        }

        public void FadeOutPlayerSound(float fadeSpeed = 5f)
        {
            if (playerAudioSource != null && playerAudioSource.isPlaying)
            {
                // With the default speed and a 0.02 s frame, each call lowers the volume by 0.1;
                // the source stops once the volume is at 0.01 or less.
                playerAudioSource.volume = Mathf.MoveTowards(playerAudioSource.volume, 0f, Time.deltaTime * fadeSpeed);
                if (playerAudioSource.volume <= 0.01f)
                {
                    playerAudioSource.Stop();
                }
            }
        }
        
        public void SetPlayerSoundVolume(float volume)
        {
            if (playerAudioSource != null && playerAudioSource.isPlaying)
            {
                // Has no effect on a stopped source; values outside 0..1 are clamped.
                playerAudioSource.volume = Mathf.Clamp01(volume);
            }
        }
    }
}
