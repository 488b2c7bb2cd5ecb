/*
 * Contract for painting at a UV point with a given radius.
 */
using UnityEngine;

namespace SpaceWash.Interfaces
{
    public interface IDirtPainter
    {
        void Paint(Vector2 uv, float radius);
    }
}
