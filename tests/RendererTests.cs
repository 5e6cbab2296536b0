/*
 * Renders with a fresh Visualization and Renderer for each test, all four drawing flags on, then
 * reads the Direct3D buffers and the view transform back to check the life cube's edges, the
 * room's winding and the camera reset.
 */
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Xunit;

public class RendererTests
{
	private Renderer renderer;
	private Visualization visualization;

	public RendererTests()
	{
		visualization = Helpers.NewVisualization(new FrameBuffer(), out renderer);
		renderer.drawRoomFlag = renderer.drawAxisLinesFlag = renderer.drawLifeCubeFlag = renderer.shouldDrawHelp = true;
	}

	[Fact]
	public void RoomAndLifeCubeRenderForEveryCubeLength()
	{
		// 100 is not a power of two, and for it the test expects the cube drawn at length 64.
		foreach (int lenght in new[] { 8, 16, 32, 64, 128, 100 })
		{
			renderer.cubeLenght = lenght;
			renderer.InitializeLifeCube();
			visualization.FullRender();
			CustomVertex.PositionColored[] corners = (CustomVertex.PositionColored[])((VertexBuffer)Helpers.Field(renderer, "vertexBufferLifeCube")).Data;
			int[] edges = (int[])((IndexBuffer)Helpers.Field(renderer, "indexBufferLifeCube")).Data;
			Assert.Equal(8, corners.Length);
			// 8 corners and 24 indices, the cube's 12 edges given as index pairs.
			Assert.Equal(24, edges.Length);
			// Every edge joins two corners that differ in one coordinate by the whole length.
			for (int i = 0; i < edges.Length; i += 2)
			{
				CustomVertex.PositionColored a = corners[edges[i]], b = corners[edges[i + 1]];
				Assert.Equal(lenght == 100 ? 64 : lenght, System.Math.Abs(a.X - b.X) + System.Math.Abs(a.Y - b.Y) + System.Math.Abs(a.Z - b.Z));
			}
		}
		// The room is seen from inside: each triangle is clockwise towards the camera at its middle.
		CustomVertex.PositionTextured[] room = (CustomVertex.PositionTextured[])((VertexBuffer)Helpers.Field(renderer, "vertexBufferRoom")).Data;
		// 36 vertices make 12 triangles, two for each of the room's six walls.
		Assert.Equal(36, room.Length);
		for (int i = 0; i < room.Length; i += 3)
		{
			Vector3[] corner = new Vector3[3];
			for (int k = 0; k < 3; k++)
				corner[k] = new Vector3(room[i + k].X, room[i + k].Y, room[i + k].Z);
			Assert.True(Helpers.Facing(corner[0], corner[1], corner[2], Vector3.Empty) < 0);
		}
	}

	[Fact]
	public void CameraResetReturnsToTheStartView()
	{
		visualization.FullRender();
		Matrix start = visualization.device.Transform.View;
		renderer.keyValues[(int)Keys.W] = 1;
		renderer.keyValues[(int)Keys.Q] = 1;
		for (int i = 0; i < 10; i++)
		{
			// Set before each of the ten renders, while W and Q are held, so mouse and key
			// movement both act on the view.
			renderer.mouseValues[0] = 5;
			visualization.FullRender();
		}
		renderer.keyValues[(int)Keys.W] = renderer.keyValues[(int)Keys.Q] = 0;
		Assert.NotEqual(start, visualization.device.Transform.View);

		renderer.ResetCamera();
		visualization.FullRender();
		Assert.Equal(start, visualization.device.Transform.View);
	}
}
