// Stand-in for UnityEngine's Random (headless player): seeded from EngineSettings.Seed so runs repeat.
using System;

namespace UnityEngine
{
    public sealed class Random
    {
        static System.Random generator;

        static System.Random Generator
        {
            get
            {
                if (generator == null) generator = new System.Random(Headless.EngineSettings.Seed);
                return generator;
            }
        }

        // A float between min and max.
        public static float Range(float min, float max)
        {
            return min + (float)Generator.NextDouble() * (max - min);
        }

        // An int from min (inclusive) to max (exclusive); min when the range is empty.
        public static int Range(int min, int max)
        {
            return max <= min ? min : Generator.Next(min, max);
        }

        public static float value
        {
            get { return (float)Generator.NextDouble(); }
        }

        // A point inside the circle of radius 1, evenly spread.
        public static Vector2 insideUnitCircle
        {
            get
            {
                double r = Math.Sqrt(Generator.NextDouble());
                double a = Generator.NextDouble() * 2.0 * Math.PI;
                return new Vector2((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)));
            }
        }

        internal static void ResetState()
        {
            generator = null;
        }
    }
}
