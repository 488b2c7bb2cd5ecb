/*
 * Stages a day can be in, from waiting to awaiting report.
 */
namespace SpaceWash.Ships
{
    public enum DayState
    {
        Waiting,
        Active,
        WaitingForShips,
        Finished,
        AwaitingReport
    }
}
