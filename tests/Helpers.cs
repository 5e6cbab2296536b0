using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.DirectX;

/// <summary>
/// What the tests share: the program's folder as working directory, presets written from the
/// shipped one, a look at private state, and waiting.
/// </summary>
static class Helpers
{
	public static void EnterProgramFolder()
	{
		Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
	}

	/// <summary>The shipped preset with each pair of strings replaced, as a new file.</summary>
	public static string Preset(params string[] replacements)
	{
		EnterProgramFolder();
		string text = File.ReadAllText(Path.Combine("Presets", "Curtain.xml"));
		for (int i = 0; i < replacements.Length; i += 2)
		{
			if (!text.Contains(replacements[i])) throw new ArgumentException(replacements[i]);
			text = text.Replace(replacements[i], replacements[i + 1]);
		}
		string path = Path.GetTempFileName();
		File.WriteAllText(path, text);
		return path;
	}

	/// <summary>The window with its device and renderer, as Controller.StartUp joins them.</summary>
	public static Visualization NewVisualization(FrameBuffer frameBuffer, out Renderer renderer)
	{
		EnterProgramFolder();
		Visualization visualization = new Visualization();
		renderer = new Renderer(visualization, frameBuffer);
		visualization.SetRefs(renderer);
		visualization.CreateGraphicsSample();
		return visualization;
	}

	/// <summary>
	/// Positive when the triangle a-b-c is clockwise seen from outside, away from the point:
	/// (b - a) × (c - a), which Direct3D shows to a viewer it points to, against a - from.
	/// </summary>
	public static float Facing(Vector3 a, Vector3 b, Vector3 c, Vector3 from)
	{
		Vector3 u = b - a, v = c - a, w = a - from;
		return (u.Y * v.Z - u.Z * v.Y) * w.X + (u.Z * v.X - u.X * v.Z) * w.Y + (u.X * v.Y - u.Y * v.X) * w.Z;
	}

	public static object Field(object owner, string name)
	{
		Type type = owner as Type ?? owner.GetType();
		FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
		return field.GetValue(owner is Type ? null : owner);
	}

	public static bool WaitFor(Func<bool> condition, int seconds = 20)
	{
		DateTime end = DateTime.Now.AddSeconds(seconds);
		while (!condition())
		{
			if (DateTime.Now > end) return false;
			Thread.Sleep(50);
		}
		return true;
	}
}
