// The host's part: blank placeholder art (sprites, clips, materials) standing in for the project's assets.
using UnityEngine;

namespace SpaceWash.Example
{
    public static class Art
    {
        public static Sprite Sprite(string name)
        {
            Sprite sprite = UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        public static AudioClip Clip(string name, float seconds = 1f) => AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);

        public static Material Material(string name) => new Material(Shader.Find("Standard")) { name = name };
    }
}
