/*
 * Adds uniform noise: each pixel, with chance Probability, gets one integer offset added to all
 * three channels. The offset comes from a Random shared by the parallel pass and read under a
 * private lock.
 */
using System;

namespace FenraNix.Drawing.Filters.Noise
{
    public class UniformlyDistributedNoise : IFilter<Rgb>
    {
        public Random Random { get; set; }
        public Byte Level { get; set; } = 60;
        public Double Probability { get; set; } = 0.3;

        private readonly object _randomLock = new object();

        public void Apply(Bitmap<Rgb> bitmap)
        {
            if (Random == null)
                Random = new Random();

            bitmap.ProcessParallel(Action);
        }

        private void Action(ref Rgb px)
        {
            double random;
            lock (_randomLock)
                random = Random.NextDouble();
            if (random < Probability)
            {
                double randomByte;
                lock (_randomLock)
                    randomByte = Random.Next(2 * Level) - Level;

                px = new Rgb(px.Blue + randomByte, px.Green + randomByte, px.Red + randomByte);
            }
        }
    }
}
