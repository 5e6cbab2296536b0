// Stand-in for the DirectX SDK's GraphicsFont sample class: it draws nothing.
using System.Drawing;
using Microsoft.DirectX.Direct3D;

public class GraphicsFont
{
	public GraphicsFont(string fontName, FontStyle style) { }

	public void InitializeDeviceObjects(Device device) { }

	public void DrawText(float x, float y, Color color, string text) { }
}
