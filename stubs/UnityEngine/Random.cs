// Stand-in for UnityEngine.Random (Unity engine random numbers), seeded so runs repeat exactly.
using System;

namespace UnityEngine
{
    public static class Random
    {
        public const int DefaultSeed = 12345;

        static System.Random rng = new System.Random(DefaultSeed);

        // Not Unity API: lets the engine runner restart the sequence from a fixed seed.
        public static void Reset(int seed)
        {
            rng = new System.Random(seed);
        }

        public static float value
        {
            get { return (float)rng.NextDouble(); }
        }

        // Float range, min and max inclusive.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // Int range, max exclusive; returns min when min == max.
        public static int Range(int min, int max)
        {
            return min + (int)(rng.NextDouble() * ((long)max - min));
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    float x = Range(-1f, 1f);
                    float y = Range(-1f, 1f);
                    float z = Range(-1f, 1f);
                    if (x * x + y * y + z * z <= 1f)
                        return new Vector3(x, y, z);
                }
            }
        }
    }
}
