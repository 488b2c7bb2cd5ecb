/*
 * Message asset that adds a speaker name and an avatar sprite for MessageView to show.
 */
using UnityEngine;

namespace SpaceWash.Messages
{
    [CreateAssetMenu(menuName = "SpaceWash/Messages/Character Message", fileName = "NewMessageInfo")]
    public sealed class MessageInfo : DeafultMessage
    {
        public string CharacterName;

        public Sprite Avatar;
    }
}
