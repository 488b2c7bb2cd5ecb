/*
 * Tutorial requirements: none, firing water, changing pressure both ways, or the jetpack.
 */
namespace SpaceWash.Tutorials
{
    public enum TutorialRequirement
    {
        None,
        FireWater,
        ChangePressureBothWays,
        Jetpack
    }
}
