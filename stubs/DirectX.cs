// Stand-in for Managed DirectX (Microsoft.DirectX.dll), which no package registry serves: only the
// vector members that ToolFramework uses, with real arithmetic.
using System;

namespace Microsoft.DirectX
{
	public struct Vector2
	{
		public float X;
		public float Y;

		public Vector2( float x, float y )
		{
			X = x;
			Y = y;
		}

		public static Vector2 Empty
		{
			get { return new Vector2(); }
		}

		public float Length()
		{
			return (float)Math.Sqrt( X * X + Y * Y );
		}

		public void Normalize()
		{
			float length = Length();
			X /= length;
			Y /= length;
		}

		public static float Dot( Vector2 a, Vector2 b )
		{
			return a.X * b.X + a.Y * b.Y;
		}

		public static Vector2 operator +( Vector2 a, Vector2 b )
		{
			return new Vector2( a.X + b.X, a.Y + b.Y );
		}

		public static Vector2 operator -( Vector2 a, Vector2 b )
		{
			return new Vector2( a.X - b.X, a.Y - b.Y );
		}

		public static Vector2 operator *( Vector2 v, float f )
		{
			return new Vector2( v.X * f, v.Y * f );
		}

		public static bool operator ==( Vector2 a, Vector2 b )
		{
			return a.X == b.X && a.Y == b.Y;
		}

		public static bool operator !=( Vector2 a, Vector2 b )
		{
			return !( a == b );
		}

		public override bool Equals( object obj )
		{
			return obj is Vector2 && this == (Vector2)obj;
		}

		public override int GetHashCode()
		{
			return X.GetHashCode() ^ ( Y.GetHashCode() << 1 );
		}
	}

	/// <summary>
	/// This stub has only X and Y; the Managed DirectX Vector4 also has Z and W.
	/// </summary>
	public struct Vector4
	{
		public float X;
		public float Y;
	}
}
