/*
 * On Awake, randomly decides whether this object starts dirty. With chance _spawnChance it moves
 * under _dirtyPoint, takes a random material and activates. Otherwise it moves under _cleanPoint
 * and deactivates. Initialize can also be run again from the context menu to re-roll.
 */
using UnityEngine;

namespace SpaceWash.Dirt
{
    public class DirtInitializer : MonoBehaviour
    {
        [SerializeField] private Transform _dirtyPoint;
        [SerializeField] private Transform _cleanPoint;
        [Header("Spawn Settings")]
        [Range(0f, 1f)]
        [SerializeField] private float _spawnChance = 0.7f;
        [Header("Materials")]
        [SerializeField] private Renderer _targetRenderer;
        [SerializeField] private Material[] _dirtMaterials;
        
        private void Awake()
        {
            Initialize();
        }

        [ContextMenu("Initialize")]
        public void Initialize()
        {
            // Random.value includes both 0 and 1, so a chance of 1 always passes.
            if (Random.value <= _spawnChance)
            {
                transform.parent = _dirtyPoint;
                ApplyRandomMaterial();
                gameObject.SetActive(true);
            }
            else
            {
                transform.parent = _cleanPoint;
                gameObject.SetActive(false);
            }
        }

        private void ApplyRandomMaterial()
        {
            // The current material is kept when there is no renderer or the list is empty.
            if (_targetRenderer == null || _dirtMaterials.Length == 0)
                return;
            
            // The integer Random.Range excludes its upper bound, so any index is valid.
            Material selectedMaterial = _dirtMaterials[Random.Range(0, _dirtMaterials.Length)];
            _targetRenderer.material = selectedMaterial;
        }
    }
}
