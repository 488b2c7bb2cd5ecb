/*
 * Water jet contract: read-only direction and firing state, a settable pressure, and start and
 * stop firing.
 */
using UnityEngine;

namespace SpaceWash.Weapon
{
    public interface IWaterJet
    {
        public Vector3 Direction { get; }

        public float Pressure { get; set; }
        public bool IsFiring { get; }

        public void StartFire();
        public void StopFire();
    }
}
