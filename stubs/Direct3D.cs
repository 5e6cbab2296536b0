// Stand-in for Managed DirectX's Direct3D (Microsoft.DirectX.Direct3D): a plain device whose draw
// calls draw nothing, buffers that keep what SetData gives them, textures loaded from their picture
// file, and a back buffer that SurfaceLoader.Save writes as a blank JPEG of its size.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace Microsoft.DirectX.Direct3D
{
	[Flags] public enum CreateFlags { MultiThreaded = 0x4, SoftwareVertexProcessing = 0x20 }
	[Flags] public enum ClearFlags { Target = 1, ZBuffer = 2 }
	[Flags] public enum VertexFormats { Position = 0x2, Diffuse = 0x40, Texture1 = 0x100 }
	public enum DeviceType { Hardware = 1 }
	public enum SwapEffect { Discard = 1 }
	public enum DepthFormat { D16 = 80 }
	public enum Usage { WriteOnly = 8 }
	public enum Pool { Default = 0, Managed = 1 }
	public enum LockFlags { None = 0 }
	public enum PrimitiveType { LineList = 2, TriangleList = 4 }
	public enum BackBufferType { Mono = 0 }
	public enum ImageFileFormat { Jpg = 1 }

	public class PresentParameters
	{
		public bool Windowed;
		public SwapEffect SwapEffect;
		public bool EnableAutoDepthStencil;
		public DepthFormat AutoDepthStencilFormat;
	}

	public class Transforms
	{
		public Matrix View;
		public Matrix Projection;
	}

	public class RenderStateManager
	{
		public bool Lighting = true;
	}

	public class Device
	{
		private Control renderWindow;
		public Transforms Transform = new Transforms();
		public RenderStateManager RenderState = new RenderStateManager();
		public VertexFormats VertexFormat;
		public IndexBuffer Indices;

		public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags, PresentParameters presentationParameters)
		{
			this.renderWindow = renderWindow;
		}

		public void BeginScene() { }
		public void EndScene() { }
		public void Present() { }
		public void Clear(ClearFlags flags, Color color, float zdepth, int stencil) { }
		public void SetStreamSource(int streamNumber, VertexBuffer streamData, int offsetInBytes) { }
		public void SetTexture(int stage, Texture texture) { }
		public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount) { }
		public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primCount) { }

		/// <summary>The back buffer has the size of the window's client area.</summary>
		public Surface GetBackBuffer(int swapChain, int backBuffer, BackBufferType type)
		{
			return new Surface(renderWindow.ClientSize);
		}
	}

	/// <summary>A buffer keeps what SetData gives it.</summary>
	public class Resource : IDisposable
	{
		public object Data;

		public void SetData(object data, int lockAtOffset, LockFlags flags) { Data = data; }
		public void Dispose() { Data = null; }
	}

	public class VertexBuffer : Resource
	{
		/// <summary>
		/// Count, format, usage and pool are ignored, so SetData keeps an array of any length,
		/// whereas a Direct3D buffer holds just numVerts vertices.
		/// </summary>
		public VertexBuffer(Type typeVertexType, int numVerts, Device device, Usage usage, VertexFormats vertexFormat, Pool pool) { }
	}

	public class IndexBuffer : Resource
	{
		public IndexBuffer(Type typeIndexType, int numberIndices, Device device, Usage usage, Pool pool) { }
	}

	public class Texture
	{
	}

	public class Surface : IDisposable
	{
		internal Size Size;

		internal Surface(Size size) { Size = size; }
		public void Dispose() { }
	}

	internal static class WindowsPath
	{
		/// <summary>The program names its files with Windows' '\'.</summary>
		public static string Map(string path) { return path.Replace('\\', Path.DirectorySeparatorChar); }
	}

	public static class TextureLoader
	{
		/// <summary>Opens the picture, so that a missing or broken file fails as it would.</summary>
		public static Texture FromFile(Device device, string srcFile)
		{
			using (new Bitmap(WindowsPath.Map(srcFile))) { }
			return new Texture();
		}
	}

	public static class SurfaceLoader
	{
		public static void Save(string destFile, ImageFileFormat destFormat, Surface srcSurface)
		{
			// destFormat is ignored and JPEG is always written, unlike Direct3D, which encodes the
			// surface in the format asked for.
			using (Bitmap blank = new Bitmap(Math.Max(1, srcSurface.Size.Width), Math.Max(1, srcSurface.Size.Height)))
			{
				blank.Save(WindowsPath.Map(destFile), ImageFormat.Jpeg);
			}
		}
	}

	public class CustomVertex
	{
		public struct PositionColored
		{
			public const VertexFormats Format = VertexFormats.Position | VertexFormats.Diffuse;
			public float X, Y, Z;
			public int Color;

			public PositionColored(Vector3 value, int c) { X = value.X; Y = value.Y; Z = value.Z; Color = c; }
			public void SetPosition(Vector3 value) { X = value.X; Y = value.Y; Z = value.Z; }
		}

		public struct PositionTextured
		{
			public const VertexFormats Format = VertexFormats.Position | VertexFormats.Texture1;
			public float X, Y, Z, Tu, Tv;

			public PositionTextured(Vector3 value, float u, float v) { X = value.X; Y = value.Y; Z = value.Z; Tu = u; Tv = v; }
		}
	}
}
