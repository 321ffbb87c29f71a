/*
 * Static front for one shared RTGameRandom, so callers anywhere draw from a single sequence
 * without holding an instance. Every method forwards to that instance unchanged, and setting Seed
 * reseeds it, which changes later results for all callers.
 */
using UnityEngine;
namespace BrilaRex
{
    public class RTGameRandomUtils
    {
        /// <summary>
        /// Seeded from Unity's Time.time cast to long when the type is initialized; the fraction is
        /// dropped, so a first use within the first second of play gets seed 0.
        /// </summary>
        static RTGameRandom inst = new RTGameRandom((long)Time.time);

        public RTGameRandomUtils()
        {
           
        }
        /// <summary>
        /// The getter returns the seed last stored by the constructor or setter, not a value read
        /// back from the generator.
        /// </summary>
        public static long Seed
        {
            get
            {
                return inst.GetGameSeed();
            }
            set
            {
                inst.SetGameSeed(value);
            }
        }

        public static bool Hit(int possibility,int denominator)
        {
            return inst.Hit( possibility, denominator);
        }

        /**
       * 获取指定长度的随机小数
       * @param max
       * @return
       */
        public static float RandomFloat(int max)
        {
            return inst.RandomFloat(max);
        }
        /**
         * 获取指定长度的随机小数
         * @param max
         * @return
         */
        public static float RandomFloat(float max)
        {
           return inst.RandomFloat(max);
        }
        /**
	     * 获取一个指定范围的整数
	     * @param min
	     * @param max
	     * @return
	     */
        public  static int RandomRange(int min, int max)
        {
            return inst.RandomRange(min, max);
        }
        /**
         * 获取一个指定范围的浮点数
         * @param min
         * @param max
         * @return
         */
        public static float RandomFloatRange(int min, int max)
        {
           return inst.RandomFloatRange(min, max);
        }
        /**
        * 获取一个指定范围的浮点数
        * @param min
        * @param max
        * @return
        */
        public static float RandomFloatRange(float min, float max)
        {
            return inst.RandomFloatRange(min, max);
        }
        public  static int RandomInt(int max)
        {
           return inst.RandomInt(max);
        }

        public static int RandomByWeights(params int[] weights)
        {
            return inst.RandomByWeights(weights);
        }

        /// <summary>
        /// The excepts indices are zeroed in the passed weights array, which the caller sees
        /// afterwards.
        /// </summary>
        public static int RandomByWeightsAndExcepts(int[] excepts, params int[] weights)
        {
            return inst.RandomByWeightsAndExcepts(excepts,weights);
        }
        /**
         * 
         * 根据权重值 随机选择 
         * @param weights 权重值 数组
         * @return 返回随机到的 权重值的 数组 下标
         * 
         */ 
        public static int RandomByWeights(int sum,params int[] weights)
        { 
           // Forwards a caller-supplied total; a sum above the real total of the weights can make
           // the result -1.
           return inst.RandomByWeights(sum,weights);
        }
    }
}
