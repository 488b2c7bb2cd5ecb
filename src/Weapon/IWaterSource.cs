/*
 * Water store with current and maximum amounts; ConsumeWater returns a bool result.
 */
namespace SpaceWash.Weapon
{
    public interface IWaterSource
    {
        public float CurrentWater { get; }
        public float MaxWater { get; }

        public bool ConsumeWater(float amount);
    }
}
