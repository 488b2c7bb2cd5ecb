/*
 * Data for a visual novel: a list of frames, each with a speaker, text and optional background,
 * plus a typing speed. Frames defaults to an empty array rather than null, and the speed cannot go
 * below one character per second.
 */
using UnityEngine;

namespace SpaceWash.Endings
{
    [System.Serializable] public sealed class NovelFrame
    {
        public string Speaker;
        [TextArea(3,12)] public string Text;
        public Sprite Background;
    }

    [CreateAssetMenu(fileName = "NewNovel", menuName = "SpaceWash/Endings/Novel")]
    public sealed class NovelDefinition : ScriptableObject
    {
        [Min(1f)] public float CharactersPerSecond = 75f;
        public NovelFrame[] Frames = System.Array.Empty<NovelFrame>();
    }
}
