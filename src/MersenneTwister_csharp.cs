using System;

namespace rogue
{
    // Mersenne Twister pseudo-random generator
    // This class is based on the standard Mersenne Twister implementation of the
    // algorithm, except that it has been modified to better suit the .Net
    // environment.

    public class MersenneTwister_csharp
    {
        #region Private Internal Defines and Variables

        // Constants used in the algorithm
        private const uint MT_N = 624;
        private const uint MT_M = 397;
        private const uint MT_MATRIX_A = 0x9908b0df; //   constant vector a
        private const uint MT_UPPER_MASK = 0x80000000; // most significant w-r bits
        private const uint MT_LOWER_MASK = 0x7fffffff; // least significant r bits

        // Internal state
        private uint[] mt_mt;
        private uint mt_mti;
        /// <summary>
        /// Indexed by the low bit of y: XOR with MT_MATRIX_A when it is 1, with 0 when it is 0.
        /// </summary>
        private uint[] mag01 = { 0x0, MT_MATRIX_A };

        #endregion

        #region Constructors

        // default seed
        public MersenneTwister_csharp()
        {
            // one dimensional array of size N
            mt_mt = new uint[MT_N];
            mt_mti = MT_N;
            // Only the low 32 bits of the clock ticks are kept. Instances created within the same
            // clock tick get identical sequences.
            Seed((uint)System.DateTime.Now.Ticks);
        }

        // custom seed
        public MersenneTwister_csharp(uint seed)
        {
            mt_mt = new uint[MT_N];
            mt_mti = MT_N;
            Seed(seed);
        }

        #endregion

        #region Random Number Generation

        public void Seed(uint ui)
        {
            mt_mt[0] = ui & 0xffffffff;
            // Leaves mt_mti equal to MT_N, so the next rand() regenerates the whole state before
            // returning a value.
            for (mt_mti = 1; mt_mti < MT_N; mt_mti++)
            {
                mt_mt[mt_mti] = (uint)(1812433253 * (mt_mt[mt_mti - 1] ^ (mt_mt[mt_mti - 1] >> 30)) + mt_mti);
                mt_mt[mt_mti] &= 0xffffffff;
            }
        }

        // generates a random number on [0,0xffffffff]-interval
        public uint rand()
        {
            uint y;

            if (mt_mti >= MT_N) // generate MT_N words at one time
            {
                int kk;
                if (mt_mti == MT_N + 1) // if sgenrand() has not been called,
                    Seed(5489); // a default initial seed is used

                // The first loop pairs each entry with one MT_M ahead. The second loop wraps
                // around by indexing MT_M - MT_N back. The last entry pairs with entry 0.
                for (kk = 0; kk < MT_N - MT_M; kk++)
                {
                    y = (mt_mt[kk] & MT_UPPER_MASK) | (mt_mt[kk + 1] & MT_LOWER_MASK);
                    mt_mt[kk] = mt_mt[kk + MT_M] ^ (y >> 1) ^ mag01[y & 0x1];
                }
                for (; kk < MT_N - 1; kk++)
                {
                    y = (mt_mt[kk] & MT_UPPER_MASK) | (mt_mt[kk + 1] & MT_LOWER_MASK);
                    mt_mt[kk] = (uint)(mt_mt[kk + ((int)MT_M - (int)MT_N)] ^ (y >> 1) ^ mag01[y & 0x1]);
                }
                y = (mt_mt[MT_N - 1] & MT_UPPER_MASK) | (mt_mt[0] & MT_LOWER_MASK);
                mt_mt[MT_N - 1] = mt_mt[MT_M - 1] ^ (y >> 1) ^ mag01[y & 0x1];
                mt_mti = 0;
            }

            // Tempering spreads the state bits across the output. The shifts and masks must match
            // the generator for sequences to be reproducible from a seed.
            y = mt_mt[mt_mti++];
            y ^= (y >> 11);
            y ^= (y << 7) & 0x9d2c5680;
            y ^= (y << 15) & 0xefc60000;
            y ^= (y >> 18);

            return y;
        }

        // RANGED RAND
        // returns a random number 0-Max
        public uint rand(uint Max)
        {
            // The result lies in 0 to Max-1. Max 0 returns 0.
            if (Max == 0)
                return 0;
            else
                return rand() % Max;
        }
        // returns a random number Min-Max
        public uint rand(uint Min, uint Max)
        {
            // Inclusive of both ends. Example: Min 3, Max 5 gives rand(3) + 3, so 3 to 5. Min 0
            // with Max uint.MaxValue wraps the count to 0 and always returns Min.
            return rand(Max - Min + 1) + Min;
        }

        public int Next(int Min, int Max)
        {
            // Unlike System.Random.Next, Max is inclusive. Example: Next(1, 6) yields 1 to 6.
            return (int)(rand((uint)(Max - Min + 1)) + Min);
        }

        // returns a float random number R 0 <= R < 1.0
        public float frand()
        {
            return ((float)(rand() >> 8) / (float)0x1000000);
        }

        #endregion
    }
}
