/*
 * Tone values for speech messages: neutral, kind or angry.
 */
namespace SpaceWash.Messages
{
    public enum SpeechTone
    {
        Neutral,
        Kind,
        Angry,
    }
}
