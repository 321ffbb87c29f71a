/*
 * Seeded game random source on RTGameRandomBase, adding chance checks, ranges and weighted picks
 * over its NextInt and NextFloat. Hit and RandomRange go through RandomInt, which returns 0 for a
 * zero bound, while the weighted picks call NextInt directly. The seed passed in is also kept in
 * gameSeed so it can be read back.
 */
namespace BrilaRex
{
    public class RTGameRandom : RTGameRandomBase
    {
        private long gameSeed;

        public RTGameRandom(long seed) : base(seed)
        {
            this.gameSeed = seed;
        }

        public bool Hit(int possibility, int denominator)
        {
            int value = this.RandomInt(denominator);
            // A draw below possibility hits: possibility out of denominator, so 0 never hits;
            // denominator 0 always draws 0.
            if (value < possibility)
            {
                return true;
            }
            return false;
        }

        /**
         * 获取指定长度的随机小数
         * @param max
         * @return
         */
        public float RandomFloat(int max)
        {
            return NextFloat() * max;
        }
        /**
		 * 获取指定长度的随机小数
		 * @param max
		 * @return
		 */
        public float RandomFloat(float max)
        {
            return NextFloat() * max;
        }
        /**
	     * 获取一个指定范围的整数
	     * @param min
	     * @param max
	     * @return
	     */
        public int RandomRange(int min, int max)
        {
            // Shifts a draw over the span max - min up by min; with min == max the span is 0, so
            // RandomInt gives 0 and the result is min, e.g. (3,3) gives 3.
            return RandomInt(max - min) + min;
        }
        /**
         * 获取一个指定范围的浮点数
         * @param min
         * @param max
         * @return
         */
        public float RandomFloatRange(int min, int max)
        {
            return RandomFloat(max - min) + min;
        }
        /**
	    * 获取一个指定范围的浮点数
	    * @param min
	    * @param max
	    * @return
	    */
        public float RandomFloatRange(float min, float max)
        {
            return RandomFloat(max - min) + min;
        }
        public int RandomInt(int max)
        {
            if(max == 0)
            {
                return 0;
            }
            return NextInt(max);
        }

        /// <summary>
        /// Draws v below the total and walks the running sum until v falls under it, e.g. weights
        /// {1,3}, sum 4, v = 2 passes index 0 (running 1) and stops at index 1 (running 4); an
        /// empty or non-positive total returns -1 before the loop reads weights[0].
        /// </summary>
        public int RandomByWeights(params int[] weights)
        {
            int len = weights.Length;
            int sum = 0;
            foreach(int w in weights)
            {
                sum += w;
            }
            if(sum <= 0)
            {
                return -1;
            }
            int v = NextInt(sum);
            int tarw = 0;
            int i = 0;
            do
            {
                tarw += weights[i];
                if (v < tarw)
                {
                    return i;
                }
                i++;
            } while (i < len);
            return len - 1;
        }

        /// <summary>
        /// Zeroes the excluded indices in the weights array itself, so a caller's array stays
        /// changed; excluding every weighted index yields -1.
        /// </summary>
        public int RandomByWeightsAndExcepts(int[] excepts,params int[] weights)
        {
            for (int i = 0; i < excepts.Length; i++)
            {
                weights[excepts[i]] = 0;
            }
            return RandomByWeights(weights);
        }

        /// <summary>
        /// Uses the caller's sum instead of adding the weights; if it is larger than the real
        /// total, a draw can pass every entry and -1 comes back.
        /// </summary>
        public int RandomByWeights(int sum,params int[] weights)
        {
             int len = weights.Length;
            int v = NextInt(sum);
            int tarw = 0;
            int i = 0;
            do
            {
                tarw += weights[i];
                if (v < tarw)
                {
                    return i;
                }
                i++;
            } while (i < len);
            return -1;
        }

        public long GetGameSeed()
        {
            return gameSeed;
        }

        public void SetGameSeed(long gameSeed)
        {
            this.gameSeed = gameSeed;
            // Stores the seed before reseeding the base generator so GetGameSeed reports the seed
            // in use.
            SetSeed(gameSeed);
        }
    }
}
