// Stand-in for Unity's value types and helpers (not Unity): Vector2, Vector3, Color, Color32, Rect,
// Mathf, Random, Debug (printed through UnityStandIn.Output) and Texture2D (holds its pixels).
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        // t is clamped to [0, 1].
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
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

        public static Vector3 up
        {
            get { return new Vector3(0, 1, 0); }
        }

        public static Vector3 down
        {
            get { return new Vector3(0, -1, 0); }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }
    }

    // Components from 0 to 1.
    public struct Color : IEquatable<Color>
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b) : this(r, g, b, 1f)
        {
        }

        public static Color white
        {
            get { return new Color(1, 1, 1, 1); }
        }

        public static Color black
        {
            get { return new Color(0, 0, 0, 1); }
        }

        public static Color cyan
        {
            get { return new Color(0, 1, 1, 1); }
        }

        public static implicit operator Color(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }

        public bool Equals(Color other)
        {
            return r == other.r && g == other.g && b == other.b && a == other.a;
        }

        public override bool Equals(object other)
        {
            return other is Color color && Equals(color);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(r, g, b, a);
        }
    }

    // Components from 0 to 255.
    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        // The left and top edges are inside, the right and bottom ones are not.
        public bool Contains(Vector2 point)
        {
            return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
        }
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;

        public static float Pow(float f, float p)
        {
            return MathF.Pow(f, p);
        }

        public static float Sqrt(float f)
        {
            return MathF.Sqrt(f);
        }
    }

    public static class Random
    {
        private static readonly System.Random _random = new System.Random();

        // max is excluded (unless it equals min).
        public static int Range(int min, int max)
        {
            return max > min ? _random.Next(min, max) : min;
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Both methods print "log: " or "error: " plus the message through Output, unlike Unity,
        /// which adds no such prefix and sends messages to its Console window and log.
        /// </summary>
        public static void Log(object message)
        {
            UnityStandIn.Output.Line("log: " + message);
        }

        public static void LogError(object message)
        {
            UnityStandIn.Output.Line("error: " + message);
        }
    }

    // Holds width * height pixels, row by row from the bottom-left corner.
    public class Texture2D : Object
    {
        private readonly int _width;
        private readonly int _height;
        private readonly Color[] _pixels;

        public Texture2D(int width, int height)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("Texture2D needs a positive width and height.");
            }
            _width = width;
            _height = height;
            _pixels = new Color[width * height];
        }

        // A pixel outside the texture is ignored.
        public void SetPixel(int x, int y, Color color)
        {
            // Unity does not ignore such a pixel: it clamps or repeats the coordinate according to
            // the texture's wrap mode.
            if (x >= 0 && x < _width && y >= 0 && y < _height)
            {
                _pixels[y * _width + x] = color;
            }
        }

        // A copy of all the pixels.
        public Color[] GetPixels()
        {
            return (Color[])_pixels.Clone();
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != _pixels.Length)
            {
                throw new ArgumentException("SetPixels needs width * height colors.", nameof(colors));
            }
            Array.Copy(colors, _pixels, _pixels.Length);
        }

        // The pixels are not uploaded anywhere.
        public void Apply()
        {
        }
    }
}
