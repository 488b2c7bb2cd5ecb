/*
 * Tracks a dirt amount that each Wash call reduces and reports the cleaned fraction; enabling
 * refills it.
 */
using SpaceWash.Interfaces;
using UnityEngine;
using UnityEngine.Events;

namespace SpaceWash.Dirt
{
    public class IdleDirt : MonoBehaviour, IWashable, IWashProgressCheckable
    {
        [SerializeField] protected UnityEvent _onClean;
        [SerializeField] protected float _dirtinessMaxValue = 100f;
        protected float _dirtinessValue = 100f;

        public float washDone => 1 - _dirtinessValue / _dirtinessMaxValue;

        protected virtual void OnEnable()
        {
            _dirtinessValue = _dirtinessMaxValue;
        }

        /// <summary>
        /// Once empty, the next call hides the object: max 100 and a wash of 100 empty it, and a
        /// further wash deactivates it.
        /// </summary>
        public virtual void Wash(float value)
        {
            if (_dirtinessValue > 0)
            {
                _dirtinessValue = Mathf.Clamp(_dirtinessValue - value, 0f, _dirtinessMaxValue);
                return;
            }

            gameObject.SetActive(false);
        }
    }
}
