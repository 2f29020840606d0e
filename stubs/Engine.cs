// Stand-in for the engine the host game runs on (UnityEngine, Futile, RWCustom) and for its plug-in loader
// (BepInEx): the members the mod calls, with plain maths and a sprite atlas. Nothing is rendered.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0f, 0f);
        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public void Normalize() { float m = magnitude; this = m > 1E-05f ? this / m : zero; }
        public static Vector2 ClampMagnitude(Vector2 v, float maxLength) => v.magnitude > maxLength ? v / v.magnitude * maxLength : v;
        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public override string ToString() => $"({x:0.0}, {y:0.0})";
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1f, 1f, 1f);
        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
    }

    public static class Mathf
    {
        public static float Clamp01(float t) => t < 0f ? 0f : t > 1f ? 1f : t;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        /// <summary>
        /// NextDouble never returns 1, so in this stub the value stays below 1, unlike Unity, whose
        /// Random.value can be 1.
        /// </summary>
        public static float value => (float)random.NextDouble();
        /// <summary>An int from min up to, not including, max.</summary>
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public enum FilterMode { Point, Bilinear }

    public class Texture2D
    {
        public FilterMode filterMode = FilterMode.Bilinear;
        public Texture2D(int width, int height) { }
        /// <summary>
        /// This stub ignores the size and only checks that the data is not empty, unlike Unity,
        /// which decodes the image into the texture and returns false when it cannot.
        /// </summary>
        public bool LoadImage(byte[] data) => data.Length > 0;
    }

    /// <summary>
    /// This class is empty in this stub, so no Unity callback such as OnEnable runs by itself.
    /// Scene.LoadMod calls OnEnable on the plug-in directly.
    /// </summary>
    public class MonoBehaviour { }
}

public static class Futile
{
    public static FAtlasManager atlasManager = new FAtlasManager();
}

public class FAtlasManager
{
    readonly Dictionary<string, Texture2D> elements = new Dictionary<string, Texture2D>();
    public bool DoesContainElementWithName(string elementName) => elements.ContainsKey(elementName);
    public void LoadAtlasFromTexture(string name, Texture2D texture, bool textureFromAsset) => elements.Add(name, texture);
}

public class FNode { }

public class FLabel : FNode { }

public class FContainer : FNode
{
    public readonly List<FNode> children = new List<FNode>();
    public void AddChild(FNode node) => children.Add(node);
}

public class FSprite : FNode
{
    public readonly string elementName;
    public float scaleX = 1f;
    public Color color = Color.white;
    public FSprite(string elementName, bool quadType = true)
    {
        if (!Futile.atlasManager.DoesContainElementWithName(elementName)) throw new ArgumentException("Couldn't find element named '" + elementName + "'");
        this.elementName = elementName;
    }
}

namespace RWCustom
{
    public struct IntVector2
    {
        public int x, y;
        public IntVector2(int x, int y) { this.x = x; this.y = y; }
    }

    public static class Custom
    {
        /// <summary>The unit vector at this many degrees clockwise from straight up.</summary>
        public static Vector2 DegToVec(float ang) => new Vector2((float)Math.Sin(ang * Math.PI / 180.0), (float)Math.Cos(ang * Math.PI / 180.0));
        /// <summary>A random unit vector.</summary>
        public static Vector2 RNV() => DegToVec(UnityEngine.Random.value * 360f);
        public static Vector2 DirVec(Vector2 from, Vector2 to)
        {
            Vector2 dir = to - from;
            dir.Normalize();
            return dir;
        }
    }
}

namespace BepInEx
{
    public class BaseUnityPlugin : MonoBehaviour { }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public readonly string GUID, Name, Version;
        public BepInPlugin(string GUID, string Name, string Version) { this.GUID = GUID; this.Name = Name; this.Version = Version; }
    }
}
