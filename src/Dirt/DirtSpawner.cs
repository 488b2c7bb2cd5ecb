/*
 * At Start, scatters dirt prefabs on one collider. Each of _spawnCount attempts passes with chance
 * _spawnChance, picks a random X/Z inside the collider's world bounds, and casts a ray straight
 * down at that collider only. A hit places a random prefab just off the surface under _dirtParent.
 * Points that miss the collider's actual shape are dropped, so at most _spawnCount objects appear.
 */
using UnityEngine;

namespace SpaceWash.Dirt
{
    public class DirtSpawner : MonoBehaviour
    {
        [Header("Surface")]
        [SerializeField] private Collider _spawnSurface;
        [SerializeField] private Transform _dirtParent;
     
        [Header("Spawn Settings")]
        [SerializeField] private GameObject[] _dirtPrefabs;
        [SerializeField] private int _spawnCount = 20;
        [Range(0f, 1f)]
        [SerializeField] private float _spawnChance = 0.7f;
        [SerializeField] private float _raycastHeight = 5f;
        [SerializeField] private float _surfaceOffset = 0.01f;

        [Header("Rotation")]
        [SerializeField] private bool _randomRotation = true;

        private void Start()
        {
            SpawnDirt();
        }

        [ContextMenu("Spawn Dirt")]
        public void SpawnDirt()
        {
            // Nothing is spawned without a surface, a parent and at least one prefab. Each missing
            // piece logs a warning instead.
            if (_spawnSurface == null || _dirtParent == null)
            {
                Debug.LogWarning("DirtSpawner: Surface or Parent is missing!", this);
                return;
            }

            if (_dirtPrefabs == null || _dirtPrefabs.Length == 0)
            {
                Debug.LogWarning("DirtSpawner: No prefabs assigned!", this);
                return;
            }
            
            Bounds bounds = _spawnSurface.bounds;
            
            for (int i = 0; i < _spawnCount; i++)
            {
                if (Random.value > _spawnChance)
                    continue;

                float x = Random.Range(bounds.min.x, bounds.max.x);
                float z = Random.Range(bounds.min.z, bounds.max.z);

                Vector3 origin = new Vector3(x, bounds.max.y + _raycastHeight, z);
                Ray ray = new Ray(origin, Vector3.down);

                // The ray starts _raycastHeight above the bounds top and runs the bounds height
                // plus twice that margin, so it reaches below the bottom. Collider.Raycast ignores
                // every other collider in the scene.
                if (_spawnSurface.Raycast(ray, out RaycastHit hit, bounds.size.y + _raycastHeight * 2f))
                {
                    GameObject prefab = _dirtPrefabs[Random.Range(0, _dirtPrefabs.Length)];
                    
                    // The prefab's own rotation is kept, and the random yaw is applied around its
                    // local Y axis.
                    Quaternion rotation = prefab.transform.rotation;
                    if (_randomRotation)
                        rotation *= Quaternion.Euler(0f, Random.Range(0f, 360f), 0f);

                    // The offset along the hit normal keeps the dirt just above the surface
                    // instead of inside it.
                    Vector3 position = hit.point + hit.normal * _surfaceOffset;

                    Instantiate(prefab, position, rotation, _dirtParent);
                }
            }
        }
    }
}
