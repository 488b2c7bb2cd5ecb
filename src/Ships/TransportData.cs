/*
 * Asset giving a transport's name, icon and the ship prefab that ShipSpawner instantiates.
 */
using UnityEngine;

namespace SpaceWash.Ships
{
    [CreateAssetMenu(fileName = "New Transport", menuName = "SpaceWash/Transport")]
    public class TransportData : ScriptableObject
    {
        public string TransportName;
        public Sprite Icon;
        public GameObject Prefab;
    }
}
