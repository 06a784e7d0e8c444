/*
 * Adds Gaussian noise: each pixel, with chance Probability, gets one normal sample added to all
 * three channels. The samples come from a single Random that is accessed under a lock.
 */
using System;

namespace FenraNix.Drawing.Filters.Noise
{
    public class GaussianNoise : IFilter<Rgb>
    {
        public Random Random { get; set; }
        public Double Mean { get; set; } = 128;
        public Double StandardDeviation { get; set; } = 0.1;
        public Double Probability { get; set; } = 0.3;

        public void Apply(Bitmap<Rgb> bitmap)
        {
            if (Random == null)
                Random = new Random();

            bitmap.ProcessParallel(Action);
        }

        private void Action(ref Rgb px)
        {
            var random = NextDouble();
            if (random < Probability)
            {
                var u1 = NextDouble();
                var u2 = NextDouble();
                // The Box–Muller transform turns two uniform samples into a standard normal
                // sample. With the defaults Mean 128 and StandardDeviation 0.1, the offset stays
                // close to 128.
                var randStdNormal = Math.Sqrt(-2.0 * Math.Log(u1)) * Math.Sin(2.0 * Math.PI * u2);
                var randNormal = Mean + StandardDeviation * randStdNormal;

                px = new Rgb(px.Blue + randNormal, px.Green + randNormal, px.Red + randNormal);
            }
        }

        private Double NextDouble()
        {
            lock (Random)
                return Random.NextDouble();
        }
    }
}
