/*
 * Picks a random minute count from start up to but not including end, returning 70 when that
 * fails.
 */
namespace PinFlux.Classes
{
    using System;

    public static class RandomGenerator
    {
        public static int RandomTime(this int start, int end)
        {
            try
            {
                Random rnd = new Random();
                TimeSpan startTime = TimeSpan.FromMinutes(start);
                TimeSpan endTime = TimeSpan.FromMinutes(end);
                TimeSpan newTime = new TimeSpan();

                int range = (int)(endTime - startTime).TotalMinutes;
                // Next(range) gives 0 to range-1, so start 30 and end 60 yield 30 to 59; equal
                // bounds yield start, and end below start throws and returns 70.
                int randomMinutes = rnd.Next(range);
                newTime = startTime.Add(TimeSpan.FromMinutes(randomMinutes));
                return Convert.ToInt32(newTime.TotalMinutes);
            }
            catch (Exception ex)
            {
                return 70;
            }
        }
    }
}
