using System;

namespace LorroRa.Helpers
{
    public static class Utils
    {
        /// <summary>
        /// Given a quantity and a counter, it will calculate the percentage they represent from 0 to 100
        /// </summary>
        /// <param name="total"> The total quantity</param>
        /// <param name="counter"> The partial quantity</param>
        public static float CalculatePercentage(int total, int counter)
        {
            return (float)Math.Round((double)((counter / (float)total) * 100), 0);
        }
    }
}
