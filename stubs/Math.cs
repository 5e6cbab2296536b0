// Stand-in for Managed DirectX's Vector3, Matrix and Quaternion (Microsoft.DirectX): real math,
// row vectors and left-handed as Direct3D, since the camera is computed with them.
using System;

namespace Microsoft.DirectX
{
	public struct Vector3
	{
		public float X, Y, Z;

		public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

		public static Vector3 Empty { get { return new Vector3(); } }

		/// <summary>
		/// Only addition, subtraction, scaling by a float and TransformNormal exist here; the
		/// library's Vector3 also has Dot, Cross, Length, Normalize and more.
		/// </summary>
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
		public static Vector3 operator *(Vector3 v, float f) { return new Vector3(v.X * f, v.Y * f, v.Z * f); }

		/// <summary>v times the matrix's 3×3 part: rotation and scale, no translation.</summary>
		public static Vector3 TransformNormal(Vector3 v, Matrix m)
		{
			return new Vector3(v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31,
				v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32,
				v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33);
		}
	}

	public struct Quaternion
	{
		public float X, Y, Z, W;

		/// <summary>Roll about Z, then pitch about X, then yaw about Y.</summary>
		public static Quaternion RotationYawPitchRoll(float yaw, float pitch, float roll)
		{
			double cy = Math.Cos(yaw / 2), sy = Math.Sin(yaw / 2);
			double cp = Math.Cos(pitch / 2), sp = Math.Sin(pitch / 2);
			double cr = Math.Cos(roll / 2), sr = Math.Sin(roll / 2);
			Quaternion q;
			q.X = (float)(cy * sp * cr + sy * cp * sr);
			q.Y = (float)(sy * cp * cr - cy * sp * sr);
			q.Z = (float)(cy * cp * sr - sy * sp * cr);
			q.W = (float)(cy * cp * cr + sy * sp * sr);
			return q;
		}
	}

	public struct Matrix
	{
		/// <summary>
		/// This Matrix has no multiplication operator or other helpers beyond the four shown,
		/// unlike the library's Matrix.
		/// </summary>
		public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

		public static Matrix Identity
		{
			get { Matrix m = new Matrix(); m.M11 = m.M22 = m.M33 = m.M44 = 1; return m; }
		}

		private float[] ToArray()
		{
			return new float[] { M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44 };
		}

		private static Matrix FromArray(float[] a)
		{
			Matrix m;
			m.M11 = a[0]; m.M12 = a[1]; m.M13 = a[2]; m.M14 = a[3];
			m.M21 = a[4]; m.M22 = a[5]; m.M23 = a[6]; m.M24 = a[7];
			m.M31 = a[8]; m.M32 = a[9]; m.M33 = a[10]; m.M34 = a[11];
			m.M41 = a[12]; m.M42 = a[13]; m.M43 = a[14]; m.M44 = a[15];
			return m;
		}

		/// <summary>Scaling, then the rotation about rotationCenter, then the translation.</summary>
		public void AffineTransformation(float scaling, Vector3 rotationCenter, Quaternion rotation, Vector3 translation)
		{
			float x = rotation.X, y = rotation.Y, z = rotation.Z, w = rotation.W;
			float[] r = {
				1 - 2 * (y * y + z * z), 2 * (x * y + z * w), 2 * (x * z - y * w), 0,
				2 * (x * y - z * w), 1 - 2 * (x * x + z * z), 2 * (y * z + x * w), 0,
				2 * (x * z + y * w), 2 * (y * z - x * w), 1 - 2 * (x * x + y * y), 0,
				0, 0, 0, 1 };
			// The centre moves to the origin, turns, and moves back: c - c·R, then the translation.
			Vector3 c = rotationCenter;
			r[12] = c.X - (c.X * r[0] + c.Y * r[4] + c.Z * r[8]) + translation.X;
			r[13] = c.Y - (c.X * r[1] + c.Y * r[5] + c.Z * r[9]) + translation.Y;
			r[14] = c.Z - (c.X * r[2] + c.Y * r[6] + c.Z * r[10]) + translation.Z;
			for (int i = 0; i < 12; i++) r[i] *= scaling;
			this = FromArray(r);
		}

		/// <summary>Gauss-Jordan elimination with partial pivoting.</summary>
		public static Matrix Invert(Matrix source)
		{
			float[] a = source.ToArray();
			float[] inv = Identity.ToArray();
			for (int col = 0; col < 4; col++)
			{
				int pivot = col;
				for (int row = col + 1; row < 4; row++)
					if (Math.Abs(a[row * 4 + col]) > Math.Abs(a[pivot * 4 + col])) pivot = row;
				if (a[pivot * 4 + col] == 0) throw new ArgumentException("The matrix cannot be inverted.");
				for (int k = 0; k < 4; k++)
				{
					float t = a[col * 4 + k]; a[col * 4 + k] = a[pivot * 4 + k]; a[pivot * 4 + k] = t;
					t = inv[col * 4 + k]; inv[col * 4 + k] = inv[pivot * 4 + k]; inv[pivot * 4 + k] = t;
				}
				float p = a[col * 4 + col];
				for (int k = 0; k < 4; k++) { a[col * 4 + k] /= p; inv[col * 4 + k] /= p; }
				for (int row = 0; row < 4; row++)
				{
					if (row == col) continue;
					float f = a[row * 4 + col];
					for (int k = 0; k < 4; k++) { a[row * 4 + k] -= f * a[col * 4 + k]; inv[row * 4 + k] -= f * inv[col * 4 + k]; }
				}
			}
			return FromArray(inv);
		}

		public static Matrix PerspectiveFovLH(float fieldOfViewY, float aspectRatio, float znearPlane, float zfarPlane)
		{
			float yScale = (float)(1 / Math.Tan(fieldOfViewY / 2));
			Matrix m = new Matrix();
			m.M11 = yScale / aspectRatio;
			m.M22 = yScale;
			m.M33 = zfarPlane / (zfarPlane - znearPlane);
			m.M34 = 1;
			m.M43 = -znearPlane * zfarPlane / (zfarPlane - znearPlane);
			return m;
		}
	}
}
