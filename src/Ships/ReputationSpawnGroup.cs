/*
 * Pairs a non-negative reward-point threshold with an array of additional transforms, editable in
 * the Inspector.
 */
using System;
using UnityEngine;

namespace SpaceWash.Ships
{
    [Serializable]
    public struct ReputationSpawnGroup
    {
        [Min(0f)]
        public float RewardPointsNeeded;

        public Transform[] AdditionalPoints;
    }
}
