using UnityEngine;
using TMPro;

namespace SpaceWash.Messages
{
    /// <summary>
    /// A message asset: text, background and how long it is shown.
    /// </summary>
    [CreateAssetMenu(fileName = "NewMessage", menuName = "SpaceWash/Messages/Default Message")]
    public class DeafultMessage : ScriptableObject
    {
        /// <summary>
        /// Content for one displayed message. Background may be null.
        /// </summary>
        [TextArea(3, 12)]
        public string Text;
        public Sprite Background;
        /// <summary>
        /// The lifetime is in seconds, and 0 is allowed.
        /// </summary>
        [Min(0f)] public float Lifetime = 5f;
    }
}
