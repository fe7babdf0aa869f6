/*
 * Generates 64-bit pseudo-random numbers from a state of 312 words that a seed fills, and maps
 * them to an integer range or to a double in [0, 1]. Each draw takes the next state word and
 * tempers it with shifts and masks. Once all 312 words are used, the whole state is regenerated in
 * one pass. The same seed always yields the same sequence.
 */
namespace PseudoRandom
{
    /// <summary>
    /// The 64-bit Mersenne Twister (MT19937-64) random generator.
    /// </summary>
    public class MersenneTwister
    {
        private const int NN = 312;
        private const int MM = 156;
        private const ulong MATRIX_A = 0xB5026F5AA96619E9UL;
        private const ulong UM = 0xFFFFFFFF80000000UL;
        private const ulong LM = 0x7FFFFFFFUL;

        private readonly ulong[] mt = new ulong[NN];
        private int mti;

        public MersenneTwister(ulong seed)
        {
            mt[0] = seed;
            // The loop leaves mti at NN, so the first draw regenerates the whole state before
            // reading from it.
            for (mti = 1; mti < NN; mti++)
            {
                mt[mti] = 6364136223846793005UL * (mt[mti - 1] ^ (mt[mti - 1] >> 62)) + (ulong)mti;
            }
        }

        private ulong genrand_int64()
        {
            // The lock makes the regenerate-and-read step one unit when threads share an instance.
            lock (mt)
            {
                if (mti >= NN)
                {
                    int i;
                    ulong x;
                    for (i = 0; i < NN - MM; i++)
                    {
                        x = (mt[i] & UM) | (mt[i + 1] & LM);
                        mt[i] = mt[i + MM] ^ (x >> 1) ^ ((x & 1UL) == 0 ? 0UL : MATRIX_A);
                    }
                    for (; i < NN - 1; i++)
                    {
                        x = (mt[i] & UM) | (mt[i + 1] & LM);
                        mt[i] = mt[i + (MM - NN)] ^ (x >> 1) ^ ((x & 1UL) == 0 ? 0UL : MATRIX_A);
                    }
                    x = (mt[NN - 1] & UM) | (mt[0] & LM);
                    mt[NN - 1] = mt[MM - 1] ^ (x >> 1) ^ ((x & 1UL) == 0 ? 0UL : MATRIX_A);
                    mti = 0;
                }
                ulong y = mt[mti++];
                y ^= (y >> 29) & 0x5555555555555555UL;
                y ^= (y << 17) & 0x71D67FFFEDA60000UL;
                y ^= (y << 37) & 0xFFF7EEE000000000UL;
                y ^= y >> 43;
                return y;
            }
        }

        /// <summary>
        /// A number in [0, n).
        /// </summary>
        public int genrand_N(int n)
        {
            return (int)(genrand_int64() % (ulong)n);
        }

        /// <summary>
        /// A number in [0, 1], both ends included.
        /// </summary>
        public double genrand_real1()
        {
            // The top 53 bits give at most 2^53 - 1, and dividing by that same number makes 1.0
            // reachable as well as 0.
            return (genrand_int64() >> 11) * (1.0 / 9007199254740991.0);
        }
    }
}
