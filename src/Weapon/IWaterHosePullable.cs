/*
 * Contract for objects that can start and stop being pulled.
 */
using UnityEngine;

namespace SpaceWash.Weapon
{
    public interface IWaterHosePullable
    {
        void StartPull();
        void StopPull();
    }
}
