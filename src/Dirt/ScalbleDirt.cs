/*
 * Shrinks a linked transform from its Awake scale toward _minSize as dirt is washed, and restores
 * the full size on enable.
 */
using UnityEngine;

namespace SpaceWash.Dirt
{
    public class ScalbleDirt : IdleDirt
    {
        [SerializeField] private Transform _scallableObject;
        [SerializeField] private Vector3 _minSize;

        private Vector3 idleSize;

        private void Awake()
        {
            idleSize = _scallableObject.localScale;
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            _scallableObject.localScale = idleSize;
        }

        public override void Wash(float value)
        {
            base.Wash(value);

            // Half cleaned lands midway between the two sizes.
            _scallableObject.localScale = Vector3.Lerp(idleSize, _minSize, 1 - _dirtinessValue / _dirtinessMaxValue);
        }
    }
}
