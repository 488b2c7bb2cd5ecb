/*
 * Flies the ship in a straight line toward a target transform at a fixed speed and reports arrival
 * through a one-shot callback. MoveTo sets the target and starts the looping flight sound. Update
 * moves the ship a step each frame and fades the loop inside the stopping distance. On arrival it
 * snaps to the target, stops the loop, plays the arrival sound and invokes the callback.
 */
using UnityEngine;
using UnityEngine.Splines;
using System;

namespace SpaceWash.Ships
{
	[RequireComponent(typeof(AudioSource))]
    public class ShipMovement : MonoBehaviour
    {
        [SerializeField] private float _speed = 5f;
        [SerializeField] private float _stoppingDistance = 2f;

        [SerializeField] private AudioSource _audioSource;
        /// <summary>
        /// The inspector volume, captured in Awake, is the ceiling for the fade and the value
        /// restored afterwards.
        /// </summary>
        private float _maxVolume = 1f;

        private Transform _target;
        private Action _onReached;

        private bool _isMoving;

        private void Awake()
        {
            if (_audioSource == null)
            {
                _audioSource = GetComponent<AudioSource>();
            }
            _audioSource.loop = true;
            _audioSource.spatialBlend = 1f;
            _maxVolume = _audioSource.volume;
        }

        public void MoveTo(Transform target, Action onReached = null)
        {
            _target = target;
            _onReached = onReached;
            _isMoving = true;
            
            if (SoundManager.Instance != null && SoundManager.Instance.SpaceshipFlightSound != null)
            {
                // The clip restarts only if it is a different clip or has stopped, so retargeting
                // in mid-flight does not restart the loop.
                if (_audioSource.clip != SoundManager.Instance.SpaceshipFlightSound || !_audioSource.isPlaying)
                {
                    _audioSource.clip = SoundManager.Instance.SpaceshipFlightSound;
                    _audioSource.loop = true;
                    _audioSource.volume = _maxVolume; // Reset volume for flight
                    _audioSource.Play();
                }
            }
        }

        private void Update()
        {
            if (!_isMoving || _target == null)
                return;

            float distance = Vector3.Distance(transform.position, _target.position);
            
            // Volume scales with distance over stopping distance. With a stopping distance of 2, a
            // ship 0.5 away plays at a quarter of the maximum volume.
            if (distance <= _stoppingDistance && _audioSource.isPlaying)
            {
                float t = Mathf.Clamp01(distance / _stoppingDistance);
                _audioSource.volume = _maxVolume * t;
            }

            transform.position = Vector3.MoveTowards(transform.position, _target.position, _speed * Time.deltaTime);

            // This uses the distance measured before this frame's step, so the snap and the
            // callback happen on the frame after the ship comes within 0.05.
            if (distance <= 0.05f)
            {
                transform.position = _target.position;
                _isMoving = false;

                if (_audioSource != null && _audioSource.isPlaying)
                {
                    _audioSource.Stop();
                    _audioSource.volume = _maxVolume;
                }

                if (SoundManager.Instance != null && SoundManager.Instance.SpaceshipArrivalSound != null && _audioSource != null)
                {
                    _audioSource.PlayOneShot(SoundManager.Instance.SpaceshipArrivalSound);
                }

                // Clears the callback before invoking it, so a callback that calls MoveTo keeps
                // the new callback it installs.
                var callback = _onReached;
                _onReached = null;
                callback?.Invoke();
            }
        }
    }
}
