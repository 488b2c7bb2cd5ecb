/*
 * Grades an order can end with: failed, success or perfect.
 */
namespace SpaceWash.Ships
{
    public enum OrderOutcome
    {
        Failed,
        Success,
        Perfect
    }
}
