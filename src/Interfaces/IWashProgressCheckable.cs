/*
 * Exposes a washDone value that WashProgressCollector averages across children.
 */
namespace SpaceWash.Interfaces
{
    public interface IWashProgressCheckable
    {
        public float washDone { get; }
    }
}
