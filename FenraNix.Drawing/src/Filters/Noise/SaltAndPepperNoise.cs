using System;
using FenraNix.Utils;

namespace FenraNix.Drawing.Filters.Noise
{
    /// <summary>
    /// Sets a random share of the pixels to white or black with equal odds.
    /// </summary>
    public class SaltAndPepperNoise : IFilter<Rgb>
    {
        internal FenraNix.Utils.Random Random { get; set; }
        public Double Probability { get; set; } = 0.30;

        public void Apply(Bitmap<Rgb> bitmap)
        {
            if (Random == null)
                Random = new FenraNix.Utils.Random();

            // One Random instance is shared by all threads of the parallel pass, so each pixel
            // takes its lock.
            bitmap.ProcessParallel(Action);
        }

        private void Action(ref Rgb px)
        {
            lock (Random)
            {
                var random = Random.NextDouble();
                if (random < Probability)
                {
                    if (Random.NextBool())
                        px.SetToWhite();
                    else
                        px.SetToBlack();
                }
            }
        }
    }
}
