/*
 * Contract for objects that lose dirt by an amount per Wash call.
 */
namespace SpaceWash.Interfaces
{
    public interface IWashable
    {
        void Wash(float value);
    }
}
