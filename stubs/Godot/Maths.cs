// Stand-in for the Godot engine: the maths types the game uses (own code, written from the game's
// calls; not Godot's sources).
using System;

namespace Godot
{
	public struct Vector2 : IEquatable<Vector2>
	{
		public float X;
		public float Y;

		public Vector2(float x, float y) { X = x; Y = y; }

		public static Vector2 Zero => new(0, 0);
		public static Vector2 One => new(1, 1);
		public static Vector2 Up => new(0, -1);
		public static Vector2 Down => new(0, 1);
		public static Vector2 Left => new(-1, 0);
		public static Vector2 Right => new(1, 0);

		public readonly float Length() => MathF.Sqrt(X * X + Y * Y);
		public readonly Vector2 Normalized() => Length() == 0 ? this : this / Length();
		public readonly Vector2 Clamp(Vector2 min, Vector2 max) =>
			new(Mathf.Clamp(X, min.X, max.X), Mathf.Clamp(Y, min.Y, max.Y));

		public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.X + b.X, a.Y + b.Y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.X - b.X, a.Y - b.Y);
		public static Vector2 operator -(Vector2 v) => new(-v.X, -v.Y);
		public static Vector2 operator *(Vector2 v, float s) => new(v.X * s, v.Y * s);
		public static Vector2 operator /(Vector2 v, float s) => new(v.X / s, v.Y / s);
		public static bool operator ==(Vector2 a, Vector2 b) => a.Equals(b);
		public static bool operator !=(Vector2 a, Vector2 b) => !a.Equals(b);

		public readonly bool Equals(Vector2 other) => X == other.X && Y == other.Y;
		public override readonly bool Equals(object obj) => obj is Vector2 v && Equals(v);
		public override readonly int GetHashCode() => HashCode.Combine(X, Y);
		public override readonly string ToString() => $"({X}, {Y})";
	}

	public struct Vector2I : IEquatable<Vector2I>
	{
		public int X;
		public int Y;

		public Vector2I(int x, int y) { X = x; Y = y; }

		public static Vector2I Zero => new(0, 0);
		public static Vector2I One => new(1, 1);
		public static Vector2I Up => new(0, -1);
		public static Vector2I Right => new(1, 0);

		public readonly Vector2I Min(Vector2I with) => new(Math.Min(X, with.X), Math.Min(Y, with.Y));
		public readonly Vector2I Max(Vector2I with) => new(Math.Max(X, with.X), Math.Max(Y, with.Y));
		public readonly Vector2I Clamp(Vector2I min, Vector2I max) =>
			new(Math.Min(Math.Max(X, min.X), max.X), Math.Min(Math.Max(Y, min.Y), max.Y));

		public static Vector2I operator +(Vector2I a, Vector2I b) => new(a.X + b.X, a.Y + b.Y);
		public static Vector2I operator -(Vector2I a, Vector2I b) => new(a.X - b.X, a.Y - b.Y);
		public static Vector2I operator *(Vector2I v, int s) => new(v.X * s, v.Y * s);
		public static Vector2I operator /(Vector2I v, int s) => new(v.X / s, v.Y / s);
		public static bool operator ==(Vector2I a, Vector2I b) => a.Equals(b);
		public static bool operator !=(Vector2I a, Vector2I b) => !a.Equals(b);
		public static implicit operator Vector2(Vector2I v) => new(v.X, v.Y);

		public readonly bool Equals(Vector2I other) => X == other.X && Y == other.Y;
		public override readonly bool Equals(object obj) => obj is Vector2I v && Equals(v);
		public override readonly int GetHashCode() => HashCode.Combine(X, Y);
		public override readonly string ToString() => $"({X}, {Y})";
	}

	public struct Rect2
	{
		public Vector2 Position;
		public Vector2 Size;

		public Rect2(Vector2 position, Vector2 size) { Position = position; Size = size; }
	}

	public struct Rect2I
	{
		public Vector2I Position;
		public Vector2I Size;

		public Rect2I(Vector2I position, Vector2I size) { Position = position; Size = size; }
		public Rect2I(int x, int y, int width, int height) : this(new(x, y), new(width, height)) { }

		public readonly Vector2I End => Position + Size;
		public readonly Vector2I GetCenter() => Position + Size / 2;
		public readonly bool HasPoint(Vector2I point) =>
			point.X >= Position.X && point.Y >= Position.Y && point.X < End.X && point.Y < End.Y;

		public static implicit operator Rect2(Rect2I r) => new(r.Position, r.Size);
		public override readonly string ToString() => $"[P: {Position}, S: {Size}]";
	}

	public struct Transform2D
	{
		public Vector2 X;
		public Vector2 Y;
		public Vector2 Origin;

		public Transform2D(Vector2 x, Vector2 y, Vector2 origin) { X = x; Y = y; Origin = origin; }
		public Transform2D(float rotation, Vector2 origin)
			: this(new(MathF.Cos(rotation), MathF.Sin(rotation)), new(-MathF.Sin(rotation), MathF.Cos(rotation)), origin) { }

		public static Transform2D FlipY => new(Vector2.Right, Vector2.Up, Vector2.Zero);

		public readonly float Rotation => MathF.Atan2(X.Y, X.X);
		public readonly Vector2 Scale => new(X.Length(), MathF.Sign(X.X * Y.Y - X.Y * Y.X) * Y.Length());

		public readonly Transform2D AffineInverse()
		{
			// A zero determinant, as with a zero scale, gives infinite or NaN entries here. Godot
			// reports an error for a transform that cannot be inverted.
			float det = X.X * Y.Y - X.Y * Y.X;
			var inverse = new Transform2D(new(Y.Y / det, -X.Y / det), new(-Y.X / det, X.X / det), Vector2.Zero);
			inverse.Origin = -(inverse.X * Origin.X + inverse.Y * Origin.Y);
			return inverse;
		}

		public static Vector2 operator *(Transform2D t, Vector2 v) => t.X * v.X + t.Y * v.Y + t.Origin;
		public static Transform2D operator *(Transform2D a, Transform2D b) =>
			new(a.X * b.X.X + a.Y * b.X.Y, a.X * b.Y.X + a.Y * b.Y.Y, a * b.Origin);
	}

	public struct Color : IEquatable<Color>
	{
		public float R;
		public float G;
		public float B;
		public float A;

		public Color(float r, float g, float b, float a = 1f) { R = r; G = g; B = b; A = a; }
		public Color(uint rgba)
			: this((rgba >> 24) / 255f, ((rgba >> 16) & 0xFF) / 255f, ((rgba >> 8) & 0xFF) / 255f, (rgba & 0xFF) / 255f) { }

		public static Color FromHsv(float hue, float saturation, float value, float alpha = 1f)
		{
			float h = (hue - MathF.Floor(hue)) * 6f;
			int i = (int)h % 6;
			float f = h - MathF.Floor(h);
			float p = value * (1 - saturation), q = value * (1 - saturation * f), t = value * (1 - saturation * (1 - f));
			return i switch
			{
				0 => new(value, t, p, alpha),
				1 => new(q, value, p, alpha),
				2 => new(p, value, t, alpha),
				3 => new(p, q, value, alpha),
				4 => new(t, p, value, alpha),
				_ => new(value, p, q, alpha),
			};
		}

		public static bool operator ==(Color a, Color b) => a.Equals(b);
		public static bool operator !=(Color a, Color b) => !a.Equals(b);
		public readonly bool Equals(Color other) => R == other.R && G == other.G && B == other.B && A == other.A;
		public override readonly bool Equals(object obj) => obj is Color c && Equals(c);
		public override readonly int GetHashCode() => HashCode.Combine(R, G, B, A);
	}

	public static class Colors
	{
		public static Color Black => new(0x000000FF);
		public static Color Blue => new(0x0000FFFF);
		public static Color DodgerBlue => new(0x1E90FFFF);
		public static Color Gold => new(0xFFD700FF);
		public static Color Green => new(0x00FF00FF);
		public static Color Lavender => new(0xE6E6FAFF);
		public static Color LightBlue => new(0xADD8E6FF);
		public static Color LightGreen => new(0x90EE90FF);
		public static Color Magenta => new(0xFF00FFFF);
		public static Color Orange => new(0xFFA500FF);
		public static Color Purple => new(0xA020F0FF);
		public static Color Red => new(0xFF0000FF);
		public static Color White => new(0xFFFFFFFF);
		public static Color Yellow => new(0xFFFF00FF);
	}

	public static class Mathf
	{
		public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
		public static float Lerp(float from, float to, float weight) => from + (to - from) * weight;
		/// <summary>
		/// System.Math.Sign throws ArithmeticException for NaN, while Godot's Mathf.Sign does not
		/// throw.
		/// </summary>
		public static int Sign(float s) => Math.Sign(s);
	}
}
