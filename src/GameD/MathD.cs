/*
 * Milliseconds per day: 24 × 60 × 60 × 1000 = 86,400,000, which fits in an int.
 */
namespace GameD
{
    public static class MathD
    {
        public const int kMilliSecondsInADay = 24 * 60 * 60 * 1000;
    }
}
