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
                TimeSpan start_same = TimeSpan.FromMinutes(start);
                TimeSpan end_same = TimeSpan.FromMinutes(end);
                TimeSpan new_time_same = new TimeSpan();

                int range_same = (int)(end_same - start_same).TotalMinutes;
                // Next(range) gives 0 to range-1, so start 30 and end 60 yield 30 to 59; equal
                // bounds yield start, and end below start throws and returns 70.
                int rndmin_same = rnd.Next(range_same);
                new_time_same = start_same.Add(TimeSpan.FromMinutes(rndmin_same));
                return Convert.ToInt32(new_time_same.TotalMinutes);
            }
            catch (Exception ex)
            {
                return 70;
            }
        }
    }
}
