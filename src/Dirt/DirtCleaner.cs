/*
 * Tracks how much of a surface has been cleaned by painting white discs into a square mask texture
 * that the renderer's material reads as _CleaningMask. Start creates the mask and grabs the
 * material, then ResetMask fills it with black and zeroes the counter. Paint whitens pixels,
 * counts each one only on its first whitening, and turns the cleaned share into the inherited
 * dirtiness value. Wash is left empty, so only Paint lowers dirtiness.
 */
using UnityEngine;
using SpaceWash.Interfaces;

namespace SpaceWash.Dirt
{
    public class DirtCleaner : IdleDirt, IDirtPainter
    {
        [Header("Shader")]
        [SerializeField] private Renderer _targetRenderer;
        [SerializeField] private int _textureSize = 256;
        private Texture2D _cleaningMask;
        private Material _material;
        private int _cleanedPixels;
        
        private static readonly int CleaningMaskID = Shader.PropertyToID("_CleaningMask");

        private void Start()
        {
            _cleaningMask = new Texture2D(_textureSize, _textureSize, TextureFormat.RGBA32, false);
            _cleaningMask.filterMode = FilterMode.Bilinear;
            _cleaningMask.wrapMode = TextureWrapMode.Clamp;
            
            _material = _targetRenderer.material;
            
            ResetMask();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            
            // On the first enable OnEnable runs before Start, so the mask is still null here; only
            // later re-enables reset it.
            if (_cleaningMask != null)
                ResetMask();
        }

        public override void Wash(float value) { }

        private void ResetMask()
        {
            // Every pixel is opaque black with red at 0, and Paint treats red below 1 as not yet
            // cleaned.
            Color32[] pixels = new Color32[_textureSize * _textureSize];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = new Color32(0, 0, 0, 255);
            
            _cleaningMask.SetPixels32(pixels);
            _cleaningMask.Apply();
            
            _material.SetTexture(CleaningMaskID, _cleaningMask);
            _cleanedPixels = 0;
        }

        public void Paint(Vector2 uv, float radius)
        {
            // UV 0..1 maps to pixel 0.._textureSize-1, for example uv.x 0.5 at size 256 gives 128.
            // Radius is a fraction of the texture width, so 0.05 gives 13 pixels, and never less
            // than 1.
            int centerX = Mathf.RoundToInt(uv.x * (_textureSize - 1));
            int centerY = Mathf.RoundToInt(uv.y * (_textureSize - 1));
            int radiusPixels = Mathf.Max(1, Mathf.RoundToInt(radius * _textureSize));
            
            // The disc's bounding square is clamped to the texture, so strokes near an edge are
            // cut off instead of wrapping.
            int minX = Mathf.Max(0, centerX - radiusPixels);
            int maxX = Mathf.Min(_textureSize - 1, centerX + radiusPixels);
            int minY = Mathf.Max(0, centerY - radiusPixels);
            int maxY = Mathf.Min(_textureSize - 1, centerY + radiusPixels);
            
            for (int x = minX; x <= maxX; x++)
            {
                for (int y = minY; y <= maxY; y++)
                {
                    int dx = x - centerX;
                    int dy = y - centerY;
                    if (dx * dx + dy * dy <= radiusPixels * radiusPixels)
                    {
                        // A pixel that is already white is not counted again, so scrubbing the
                        // same spot cannot push _cleanedPixels past the pixel total.
                        if (_cleaningMask.GetPixel(x, y).r < 1f)
                        {
                            _cleaningMask.SetPixel(x, y, Color.white);
                            _cleanedPixels++;
                        }
                    }
                }
            }
            
            // All changed pixels are uploaded to the GPU once per stroke.
            _cleaningMask.Apply();
            
            // For example, 6554 of 65536 pixels cleaned gives a ratio near 0.1, so dirtiness
            // becomes about 90% of the maximum.
            float cleanRatio = (float)_cleanedPixels / (_textureSize * _textureSize);
            _dirtinessValue = Mathf.Clamp(_dirtinessMaxValue * (1f - cleanRatio), 0f, _dirtinessMaxValue);
        }
    }
}
