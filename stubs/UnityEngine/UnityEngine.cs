/*
 * Stand-in for the members of the game engine (UnityEngine) that the mod uses. It is not the
 * engine's code: plain maths, console logging, a velocity holder and a settable frame time.
 */
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public static float Max(float a, float b)
        {
            return a > b ? a : b;
        }

        /// <summary>
        /// Linear interpolation with t clamped to 0..1.
        /// </summary>
        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp(t, 0f, 1f);
        }

        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        public static int CeilToInt(float f)
        {
            return (int)Math.Ceiling(f);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public class Rigidbody
    {
        public Vector3 velocity;
    }

    public static class Time
    {
        /// <summary>
        /// Seconds of the current frame; the host sets it before running frames.
        /// </summary>
        public static float deltaTime = 0.02f;
    }
}
