/*
 * Spins the scene skybox by advancing its _Rotation shader property every frame. The work is done
 * on a private copy of the material, which is installed while the component is enabled; the
 * previous skybox is put back when it is disabled.
 */
using UnityEngine;

namespace SpaceWash.Environment
{
    [DisallowMultipleComponent]
    public sealed class SkyboxRotator : MonoBehaviour
    {
        private static readonly int RotationId = Shader.PropertyToID("_Rotation");

        [Tooltip("Optional. Uses the scene skybox when left empty.")]
        [SerializeField] private Material _skybox;

        [Tooltip("Degrees per second. Negative values reverse rotation; zero pauses it.")]
        [SerializeField] private float _degreesPerSecond = 1f;

        private Material _originalSkybox;
        private Material _runtimeSkybox;
        private float _rotation;

        public float DegreesPerSecond
        {
            get => _degreesPerSecond;
            set => _degreesPerSecond = value;
        }

        private void OnEnable()
        {
            _originalSkybox = RenderSettings.skybox;
            Material source = _skybox != null ? _skybox : _originalSkybox;

            if (source == null || !source.HasProperty(RotationId))
            {
                Debug.LogWarning("SkyboxRotator requires a skybox with a _Rotation property.", this);
                // Leaving _runtimeSkybox null makes Update and OnDisable do nothing.
                return;
            }

            // Works on a copy so the shared material asset is never rotated; DontSave keeps the
            // copy out of saved scenes.
            _runtimeSkybox = new Material(source)
            {
                name = source.name + " (Runtime)",
                hideFlags = HideFlags.DontSave
            };
            _rotation = source.GetFloat(RotationId);
            RenderSettings.skybox = _runtimeSkybox;
        }

        private void Update()
        {
            if (_runtimeSkybox == null)
            {
                return;
            }

            // Wraps into 0–360. For example, 359.5 plus one second at 1 degree per second gives
            // 0.5.
            _rotation = Mathf.Repeat(
                _rotation + _degreesPerSecond * Time.deltaTime,
                360f);
            _runtimeSkybox.SetFloat(RotationId, _rotation);
        }

        private void OnDisable()
        {
            if (_runtimeSkybox == null)
            {
                return;
            }

            // Restores the old skybox only if nothing has replaced the copy since, so a skybox set
            // by other code is not undone.
            if (RenderSettings.skybox == _runtimeSkybox)
            {
                RenderSettings.skybox = _originalSkybox;
            }

            Destroy(_runtimeSkybox);
            _runtimeSkybox = null;
        }
    }
}
