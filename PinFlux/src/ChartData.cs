/*
 * One point of the follow chart: how many follows were posted on a day.
 */
using System;

namespace PinFlux
{
    public class ChartData
    {
        public DateTime Date;
        public int Following;
    }
}
