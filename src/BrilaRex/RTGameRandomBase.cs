using System;

namespace BrilaRex
{
    /// <summary>
    /// Lockstep clients share a seed, so one seed must give one sequence on every run and machine;
    /// System.Random does not promise that. This is the 48-bit linear congruential generator that
    /// java.util.Random documents: seed = (seed * 0x5DEECE66D + 0xB) mod 2^48, each draw taking
    /// the high bits, so its sequences match Java's for the same seed.
    /// </summary>
    public class RTGameRandomBase
    {
        private const long Multiplier = 0x5DEECE66DL;
        private const long Addend = 0xBL;
        private const long Mask = (1L << 48) - 1;

        private long seed;

        public RTGameRandomBase(long seed)
        {
            SetSeed(seed);
        }

        public void SetSeed(long seed)
        {
            this.seed = (seed ^ Multiplier) & Mask;
        }

        private int Next(int bits)
        {
            seed = (seed * Multiplier + Addend) & Mask;
            return (int)((ulong)seed >> (48 - bits));
        }

        /// <summary>
        /// In [0, 1), from 24 random bits.
        /// </summary>
        public float NextFloat()
        {
            return Next(24) / (float)(1 << 24);
        }

        /// <summary>
        /// In [0, max). A draw from the top, incomplete run of max values is taken again, so no
        /// value comes up more often than another.
        /// </summary>
        public int NextInt(int max)
        {
            if (max <= 0)
            {
                throw new ArgumentOutOfRangeException("max", max, "max must be positive");
            }
            // A power of two takes the high bits, which are the most random in an LCG.
            if ((max & -max) == max)
            {
                return (int)((max * (long)Next(31)) >> 31);
            }
            int bits, value;
            do
            {
                bits = Next(31);
                value = bits % max;
            } while (bits - value + (max - 1) < 0);
            return value;
        }
    }
}
