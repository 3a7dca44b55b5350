// Stand-in for Unity's value types and maths (UnityEngine): Vector2, Vector3, Color, Rect, Mathf,
// Random and Time, with only the members that the game calls.
using System;

namespace UnityEngine {

public struct Vector2 {
	public float x;
	public float y;

	public static readonly Vector2 zero = new Vector2(0, 0);

	public Vector2(float x, float y) {
		this.x = x;
		this.y = y;
	}

	public static implicit operator Vector3(Vector2 v) {
		return new Vector3(v.x, v.y, 0);
	}

	public static implicit operator Vector2(Vector3 v) {
		return new Vector2(v.x, v.y);
	}

	/// <summary>
	/// Exact equality of both components here; Unity's Vector2 == treats vectors within a tiny
	/// distance of each other as equal.
	/// </summary>
	public static bool operator ==(Vector2 a, Vector2 b) {
		return a.x == b.x && a.y == b.y;
	}

	public static bool operator !=(Vector2 a, Vector2 b) {
		return !(a == b);
	}
}

public struct Vector3 {
	public float x;
	public float y;
	public float z;

	public Vector3(float x, float y, float z) {
		this.x = x;
		this.y = y;
		this.z = z;
	}

	public static Vector3 operator +(Vector3 a, Vector3 b) {
		return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
	}

	public static Vector3 operator -(Vector3 a, Vector3 b) {
		return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
	}
}

public struct Color {
	public float r;
	public float g;
	public float b;
	public float a;

	public Color(float r, float g, float b, float a = 1) {
		this.r = r;
		this.g = g;
		this.b = b;
		this.a = a;
	}

	public static Color black {
		get { return new Color(0, 0, 0); }
	}

	public static Color white {
		get { return new Color(1, 1, 1); }
	}

	public static Color gray {
		get { return new Color(0.5f, 0.5f, 0.5f); }
	}
}

public struct Rect {
	public float x;
	public float y;
	public float width;
	public float height;

	public Rect(float x, float y, float width, float height) {
		this.x = x;
		this.y = y;
		this.width = width;
		this.height = height;
	}

	public Vector2 size {
		get { return new Vector2(width, height); }
	}
}

public static class Mathf {
	public const float PI = (float)Math.PI;

	public static float Sqrt(float f) {
		return (float)Math.Sqrt(f);
	}

	public static float Sin(float f) {
		return (float)Math.Sin(f);
	}

	public static float Cos(float f) {
		return (float)Math.Cos(f);
	}

	public static float Abs(float f) {
		return Math.Abs(f);
	}

	public static int RoundToInt(float f) {
		return (int)Math.Round(f, MidpointRounding.ToEven);
	}

	public static int FloorToInt(float f) {
		return (int)Math.Floor(f);
	}

	public static int Clamp(int value, int min, int max) {
		return Math.Min(Math.Max(value, min), max);
	}

	public static float Clamp01(float value) {
		return Math.Min(Math.Max(value, 0f), 1f);
	}

	public static float Lerp(float a, float b, float t) {
		return a + (b - a) * Clamp01(t);
	}

	public static int NextPowerOfTwo(int value) {
		int power = 1;
		while(power < value) {
			power *= 2;
		}
		return power;
	}
}

public static class Random {
	private static readonly System.Random generator = new System.Random();

	/// <summary>
	/// The maximum is excluded.
	/// </summary>
	public static int Range(int min, int max) {
		return min >= max ? min : generator.Next(min, max);
	}
}

public static class Time {
	/// <summary>
	/// Plain writable fields that the host sets, where Unity's Time.time and Time.frameCount are
	/// read-only properties.
	/// </summary>
	public static float time;
	public static int frameCount;

	public static float deltaTime {
		get { return EngineHost.frameTime; }
	}
}

}
