using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

/**
* The part of the renderer that builds the room and the life cube and places the camera.
*/
public partial class Renderer
{
	/// <summary>
	/// Half the edge of the room box around the camera; the projection reaches its corners.
	/// </summary>
	private const float roomSize = 800.0f;
	
	public Renderer(Visualization visualization, FrameBuffer frameBuffer)
	{
		this.visualization = visualization;
		this.frameBuffer = frameBuffer;
		ResetCamera();
	}
	
	/**
	* Put the camera back to its start: in front of the cube, looking at its middle.
	*/
	public void ResetCamera()
	{
		position = new Vector3(cubeLenght / 2, cubeLenght / 2, -1.5f * cubeLenght);
		velocity = Vector3.Empty;
		yaw = 0;
		yawVelocity = 0;
		pitch = 0;
		pitchVelocity = 0;
	}
	
	public void Room()
	{
		// Each face as seen from inside: its direction, then right and up on the picture.
		CustomVertex.PositionTextured[] vertices = new CustomVertex.PositionTextured[36];
		RoomFace(vertices, 0, new Vector3(0, 0, 1), new Vector3(1, 0, 0), new Vector3(0, 1, 0));
		RoomFace(vertices, 6, new Vector3(0, 0, -1), new Vector3(-1, 0, 0), new Vector3(0, 1, 0));
		RoomFace(vertices, 12, new Vector3(0, 1, 0), new Vector3(1, 0, 0), new Vector3(0, 0, -1));
		RoomFace(vertices, 18, new Vector3(0, -1, 0), new Vector3(1, 0, 0), new Vector3(0, 0, 1));
		RoomFace(vertices, 24, new Vector3(-1, 0, 0), new Vector3(0, 0, 1), new Vector3(0, 1, 0));
		RoomFace(vertices, 30, new Vector3(1, 0, 0), new Vector3(0, 0, -1), new Vector3(0, 1, 0));
		vertexBufferRoom = new VertexBuffer(typeof(CustomVertex.PositionTextured), vertices.Length, visualization.device, Usage.WriteOnly, CustomVertex.PositionTextured.Format, Pool.Managed);
		vertexBufferRoom.SetData(vertices, 0, LockFlags.None);
		
		roomTextureFront = TextureLoader.FromFile(visualization.device, "Room\\Front.jpg");
		roomTextureBack = TextureLoader.FromFile(visualization.device, "Room\\Back.jpg");
		roomTextureTop = TextureLoader.FromFile(visualization.device, "Room\\Top.jpg");
		roomTextureBottom = TextureLoader.FromFile(visualization.device, "Room\\Bottom.jpg");
		roomTextureLeft = TextureLoader.FromFile(visualization.device, "Room\\Left.jpg");
		roomTextureRight = TextureLoader.FromFile(visualization.device, "Room\\Right.jpg");
	}
	
	/// <summary>
	/// Two clockwise triangles, top left - top right - bottom right and top left - bottom right -
	/// bottom left, so the face is seen from inside the room.
	/// </summary>
	private static void RoomFace(CustomVertex.PositionTextured[] vertices, int start, Vector3 direction, Vector3 right, Vector3 up)
	{
		Vector3 topLeft = (direction - right + up) * roomSize;
		Vector3 topRight = (direction + right + up) * roomSize;
		Vector3 bottomRight = (direction + right - up) * roomSize;
		Vector3 bottomLeft = (direction - right - up) * roomSize;
		vertices[start] = new CustomVertex.PositionTextured(topLeft, 0, 0);
		vertices[start + 1] = new CustomVertex.PositionTextured(topRight, 1, 0);
		vertices[start + 2] = new CustomVertex.PositionTextured(bottomRight, 1, 1);
		vertices[start + 3] = new CustomVertex.PositionTextured(topLeft, 0, 0);
		vertices[start + 4] = new CustomVertex.PositionTextured(bottomRight, 1, 1);
		vertices[start + 5] = new CustomVertex.PositionTextured(bottomLeft, 0, 1);
	}
	
	public void LifeCube8() { LifeCube(8); }
	public void LifeCube16() { LifeCube(16); }
	public void LifeCube32() { LifeCube(32); }
	public void LifeCube64() { LifeCube(64); }
	public void LifeCube128() { LifeCube(128); }
	
	/**
	* The wire frame of the cube from 0 to lenght: 8 corners and 12 edges.
	*/
	private void LifeCube(int lenght)
	{
		CustomVertex.PositionColored[] vertices = new CustomVertex.PositionColored[8];
		// Corner i has x = lenght when bit 0 is set, y with bit 1, z with bit 2.
		for(int i = 0; i < 8; i++)
		{
			vertices[i] = new CustomVertex.PositionColored(new Vector3((i & 1) * lenght, ((i >> 1) & 1) * lenght, ((i >> 2) & 1) * lenght), Color.White.ToArgb());
		}
		int[] edges = { 0,1, 2,3, 4,5, 6,7, 0,2, 1,3, 4,6, 5,7, 0,4, 1,5, 2,6, 3,7 };
		
		vertexBufferLifeCube = new VertexBuffer(typeof(CustomVertex.PositionColored), vertices.Length, visualization.device, Usage.WriteOnly, CustomVertex.PositionColored.Format, Pool.Managed);
		vertexBufferLifeCube.SetData(vertices, 0, LockFlags.None);
		indexBufferLifeCube = new IndexBuffer(typeof(int), edges.Length, visualization.device, Usage.WriteOnly, Pool.Managed);
		indexBufferLifeCube.SetData(edges, 0, LockFlags.None);
	}
}
