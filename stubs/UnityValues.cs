// Stand-in for the Unity engine's value types and math (Rect, Vector2, Vector3, Mathf, Color32) and its
// textures and style enums. Plain and small: see stubs/ in README.md.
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

        public float sqrMagnitude => x * x + y * y;

        public static Vector2 operator +(Vector2 left, Vector2 right) => new Vector2(left.x + right.x, left.y + right.y);

        public static Vector2 operator -(Vector2 left, Vector2 right) => new Vector2(left.x - right.x, left.y - right.y);

        public static Vector2 operator *(Vector2 vector, float factor) => new Vector2(vector.x * factor, vector.y * factor);

        public static float Dot(Vector2 left, Vector2 right) => left.x * right.x + left.y * right.y;

        public static float Distance(Vector2 left, Vector2 right) => Mathf.Sqrt((left - right).sqrMagnitude);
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

    // GUI coordinates: y points down from the top of the screen.
    public struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Read-only here; Unity's Rect lets x, y, width and height be set.
        /// </summary>
        public float x { get; }

        public float y { get; }

        public float width { get; }

        public float height { get; }

        public float xMin => x;

        public float yMin => y;

        public float xMax => x + width;

        public float yMax => y + height;

        public Vector2 center => new Vector2(x + width / 2f, y + height / 2f);

        public static Rect MinMaxRect(float xMin, float yMin, float xMax, float yMax) => new Rect(xMin, yMin, xMax - xMin, yMax - yMin);

        public bool Contains(Vector2 point) => point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;

        /// <summary>
        /// Rounds to whole numbers and prints no labels; Unity's ToString prints each field with
        /// its name and two decimals.
        /// </summary>
        public override string ToString() => $"({x:0}, {y:0}, {width:0}, {height:0})";
    }

    public static class Mathf
    {
        public static float Min(float left, float right) => Math.Min(left, right);

        public static float Max(float left, float right) => Math.Max(left, right);

        public static float Abs(float value) => Math.Abs(value);

        public static float Sqrt(float value) => (float)Math.Sqrt(value);

        public static int RoundToInt(float value) => (int)Math.Round(value);

        public static int Clamp(int value, int minimum, int maximum) => Math.Min(Math.Max(value, minimum), maximum);

        public static float Clamp01(float value) => Math.Min(Math.Max(value, 0f), 1f);
    }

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

    public enum TextureFormat
    {
        RGBA32
    }

    public enum FilterMode
    {
        Bilinear
    }

    public enum TextureWrapMode
    {
        Clamp
    }

    public enum ScaleMode
    {
        ScaleToFit
    }

    public enum TextAnchor
    {
        MiddleLeft,
        MiddleCenter
    }

    public class Texture : Object
    {
        public FilterMode filterMode { get; set; }

        public TextureWrapMode wrapMode { get; set; }
    }

    // Keeps its pixels; nothing uploads them, since the renderer's stand-in paints nothing.
    public sealed class Texture2D : Texture
    {
        private Color32[] _pixels;

        /// <summary>
        /// The format and mipChain are ignored; Unity builds the texture with them.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            _pixels = new Color32[width * height];
        }

        public void SetPixels32(Color32[] colors)
        {
            // Takes an array of any length; Unity's SetPixels32 throws when the array does not
            // match the texture's pixel count.
            _pixels = (Color32[])colors.Clone();
        }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
        }
    }
}
