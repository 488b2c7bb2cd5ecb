/*
 * Averages washDone over every IWashProgressCheckable on this object and its children, inactive
 * ones included, as a percentage; the list is rebuilt on Start and on each UpdateProgress call.
 */
using System.Collections.Generic;
using SpaceWash.Interfaces;
using UnityEngine;

namespace SpaceWash.Dirt
{
    public class WashProgressCollector : MonoBehaviour
    {
        private readonly List<IWashProgressCheckable> _washableObjects = new();

        public float TotalWashProgress { get; private set; }

        private void Start()
        {
            CollectObjects();
        }

        private void CollectObjects()
        {
            _washableObjects.Clear();

            MonoBehaviour[] behaviours = GetComponentsInChildren<MonoBehaviour>(true);
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour is not IWashProgressCheckable washable) continue;

                _washableObjects.Add(washable);
            }
        }

        public void UpdateProgress()
        {
            CollectObjects();

            if (_washableObjects.Count == 0)
            {
                // With nothing to check, progress reads 0, not 100.
                TotalWashProgress = 0f;

                return;
            }

            float sum = 0f;

            foreach (IWashProgressCheckable washable in _washableObjects)
            {
                sum += washable.washDone;
            }

            // Unweighted mean times 100: children at 0.5 and 1 give 75.
            TotalWashProgress = sum / _washableObjects.Count * 100f;
        }
    }
}
