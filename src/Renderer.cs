using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;


public partial class Renderer
{
	
	//##################################################################################################
	//*****************************   members   ***********************************************************
	//##################################################################################################
	
	private Visualization visualization;
	private FrameBuffer frameBuffer; 
	
	// speed parameters
	private  float mouseSpeed       = 0.00080f;
	private float mouseSpeedFactor = 50.0f;
	private float keySpeed         = 0.00100f;
	private float keySpeedFactor   = 30.0f;
	
	// scans the input events of mouse and keyboard
	public int[] mouseValues = { 0, 0 };
	/// <summary>
	/// Indexed by Keys values, so every key code read in SetViewPoint must be below 155.
	/// </summary>
	public byte[]  keyValues = new byte [155];
	
	// view transformation
	private Vector3 position;
	private Vector3 velocity;
	private float yaw;
	private float yawVelocity;
	private float pitch;
	private float pitchVelocity;

	private Matrix viewMatrix;
	private Matrix viewOrientationMatrix;
	
	//room translation
	private Matrix roomMatrix;
	private Matrix roomOrientationMatrix;
	
	//CA place holders which displays their content on keypress
	public bool drawCellularAutomatFlag = false;
	private bool toggleCellularAutomat = false;
				
	// help and viewmodes
	public bool drawRoomFlag = false;   
	public bool drawAxisLinesFlag    = false;
	public bool drawLifeCubeFlag     = false;
	public bool shouldDrawHelp = false;	
	// screenshots
	public bool takeSnapshot = false;
	
	//cube length
	public int cubeLenght = 64;
	
	// buffers
	private VertexBuffer     vertexBuffer1;
	private IndexBuffer      indexBufferCubesIn1;
	private IndexBuffer      indexBufferCubesOut1;
	private IndexBuffer      indexBufferLines1;
			
	private VertexBuffer     vertexBuffer2;
	private IndexBuffer      indexBufferCubesIn2;
	private IndexBuffer      indexBufferCubesOut2;
	private IndexBuffer      indexBufferLines2;

	private VertexBuffer     vertexBufferAxisLines;
   	private VertexBuffer     vertexBufferRoom;
    private VertexBuffer     vertexBufferLifeCube;
    private IndexBuffer      indexBufferLifeCube;
	
	//room textures
	private Texture roomTextureFront;
	private Texture roomTextureBack;
	private Texture roomTextureTop;
	private Texture roomTextureBottom;
	private Texture roomTextureLeft;
	private Texture roomTextureRight;
	
	//vertex buffer parameter
	private int numVertices1 = 0; 
	private int primCountCubesIn1  = 0;
	private int primCountCubesOut1 = 0;
	private int primCountLines1    = 0;
	
	private int numVertices2 = 0; 
	private int primCountCubesIn2  = 0;
	private int primCountCubesOut2 = 0;
	private int primCountLines2    = 0;
	
	//vars
	//counter for save snapshots
	private int snapshotCounter = 0;
    public GraphicsFont drawingFontSmall;
    
    public void InitializeEnvironment(){
    	//buffer to display the full color spectrum
    	AxisLines();
    	
    	//buffer for creating a room with pictures
    	Room();
    	
    	//generate the life cube
    	InitializeLifeCube();
    }
    
    /// <summary>
    /// Lengths other than 8, 16, 32, 64 or 128 draw the 64 frame; cubeLenght itself keeps its
    /// value.
    /// </summary>
    public void InitializeLifeCube(){
    	switch(cubeLenght){
			case(8):
				LifeCube8();
				break;
			case(16):
				LifeCube16();
				break;
			case(32):
				LifeCube32();
				break;
			case(64):
				LifeCube64();
				break;
			case(128):
				LifeCube128();
				break;
			default:
			    LifeCube64();
				break;
		}
    }
    
    public void AxisLines()
    {
        // Three lines, each 2000 units long, through the origin: X is blue, Y is red and Z is
        // yellow.
        CustomVertex.PositionColored[] vertices = new CustomVertex.PositionColored[6];
        vertices[0].SetPosition(new Vector3(1000,0,0));vertices[0].Color= Color.Blue.ToArgb();
        vertices[1].SetPosition(new Vector3(-1000,0,0)); vertices[1].Color= Color.Blue.ToArgb();      
        vertices[2].SetPosition(new Vector3(0,1000,0)); vertices[2].Color= Color.Red.ToArgb();
        vertices[3].SetPosition(new Vector3(0,-1000,0)); vertices[3].Color= Color.Red.ToArgb(); 
        vertices[4].SetPosition(new Vector3(0,0,1000)); vertices[4].Color= Color.Yellow.ToArgb();
        vertices[5].SetPosition(new Vector3(0,0,-1000)); vertices[5].Color= Color.Yellow.ToArgb();
        
        // The managed pool keeps a copy in system memory, so the buffer survives a device reset.
        vertexBufferAxisLines = new VertexBuffer(typeof(CustomVertex.PositionColored), vertices.GetLength(0), visualization.device, Usage.WriteOnly, CustomVertex.PositionColored.Format, Pool.Managed);
        vertexBufferAxisLines.SetData(vertices, 0, LockFlags.None);
    }
    
    public void Render()
	{   
		//set the viewmatrix
		SetViewPoint();
		
		visualization.device.BeginScene();
		
		// clear color and depth-buffer
		visualization.device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, Color.Black, 1.0f, 0);
		

		//display the background texture for the room and rotate it like the viewmatrix
		if(drawRoomFlag){
			// The room gets a view without translation, so it turns with the camera but the camera
			// never reaches it.
			visualization.device.Transform.View = roomMatrix;
				visualization.device.VertexFormat = CustomVertex.PositionTextured.Format;
				visualization.device.SetStreamSource(0, vertexBufferRoom,0);
	   			// Each face is two separate triangles, six vertices, so the faces start at
	   			// vertices 0, 6, 12, 18, 24 and 30.
	   			visualization.device.SetTexture(0,roomTextureFront);
				visualization.device.DrawPrimitives(PrimitiveType.TriangleList,0,2);
				visualization.device.SetTexture(0,roomTextureBack);
				visualization.device.DrawPrimitives(PrimitiveType.TriangleList,6,2);
				visualization.device.SetTexture(0,roomTextureTop);
				visualization.device.DrawPrimitives(PrimitiveType.TriangleList,12,2);
				visualization.device.SetTexture(0,roomTextureBottom);
				visualization.device.DrawPrimitives(PrimitiveType.TriangleList,18,2);
				visualization.device.SetTexture(0,roomTextureLeft);
				visualization.device.DrawPrimitives(PrimitiveType.TriangleList,24,2);
				visualization.device.SetTexture(0,roomTextureRight);
				visualization.device.DrawPrimitives(PrimitiveType.TriangleList,30,2);
				//unciniciate the texture
				visualization.device.SetTexture(0,null);
		}     	
		
        // set rotation and translation of 3D-world
        visualization.device.Transform.View = viewMatrix;

		// set the vertex format, necessary when using a vertex buffer
		visualization.device.VertexFormat = CustomVertex.PositionColored.Format;
		
		//display axis lines in the color spectrum
		if(drawAxisLinesFlag){
			// select the vertex buffer
			visualization.device.SetStreamSource(0, vertexBufferAxisLines, 0);

			// draw the three lines
			visualization.device.DrawPrimitives(PrimitiveType.LineList, 0, 3); 
		}
		
		//draw the framework around the ca world
		if(drawLifeCubeFlag){
			// Eight corner vertices and twelve edges give the wire frame of the simulated cube.
			visualization.device.Indices = this.indexBufferLifeCube;
			visualization.device.SetStreamSource(0, this.vertexBufferLifeCube, 0);
			visualization.device.DrawIndexedPrimitives(
				PrimitiveType.LineList, 
				0,     // base vertex
				0,     // min index
				8,     // num vertices
				0,     // start index
				12     // prim count
			);
		}
		
        // draw the currently selected cellular automat buffers
        if(toggleCellularAutomat){
        	
			// select the vertex buffer
			visualization.device.SetStreamSource(0, vertexBuffer1, 0);

			// draw all primitive-elements   
			visualization.device.Indices = this.indexBufferCubesIn1;
			visualization.device.DrawIndexedPrimitives(
				PrimitiveType.TriangleList, 
				0,     // base vertex
				0,     // min index
				numVertices1,     // num vertices
				0,     // start index
				primCountCubesIn1     // prim count
			);
			visualization.device.Indices = this.indexBufferCubesOut1;
			visualization.device.DrawIndexedPrimitives(
				PrimitiveType.TriangleList, 
				0,     // base vertex
				0,     // min index
				numVertices1,     // num vertices
				0,     // start index
				primCountCubesOut1     // prim count
			);
			visualization.device.Indices = this.indexBufferLines1;
			visualization.device.DrawIndexedPrimitives(
				PrimitiveType.LineList, 
				0,     // base vertex
				0,     // min index
				numVertices1,     // num vertices
				0,     // start index
				primCountLines1     // prim count
			);
		}
		else
		{
			// select the vertex buffer
			visualization.device.SetStreamSource(0, vertexBuffer2, 0);
			
			// draw all primitive-elements   
			visualization.device.Indices = this.indexBufferCubesIn2;
			visualization.device.DrawIndexedPrimitives(
				PrimitiveType.TriangleList, 
				0,     // base vertex
				0,     // min index
				numVertices2,     // num vertices
				0,     // start index
				primCountCubesIn2     // prim count
			);
			visualization.device.Indices = this.indexBufferCubesOut2;
			visualization.device.DrawIndexedPrimitives(
				PrimitiveType.TriangleList, 
				0,     // base vertex
				0,     // min index
				numVertices2,     // num vertices
				0,     // start index
				primCountCubesOut2     // prim count
			);
			visualization.device.Indices = this.indexBufferLines2;
			visualization.device.DrawIndexedPrimitives(
				PrimitiveType.LineList, 
				0,     // base vertex
				0,     // min index
				numVertices2,     // num vertices
				0,     // start index
				primCountLines2     // prim count
			);
		}
			
			
		//help
		if(shouldDrawHelp){
			visualization.drawingFontSmall.DrawText(10, 60, Color.White, "Application Controls:");
			visualization.drawingFontSmall.DrawText(20, 80, Color.White, "Enable Mouse\nViewpoint\nForward/Backward\nRight/Left\nUp/Down\n\nClose Application\nReset\nPlay\nStep\nPause\nUpdate Interval\n\nReset Camera\nTake Snapshot\nToggle Fullscreen\nToggle Life Cube\nToggle Room\nToggle Axis Lines\n");
			visualization.drawingFontSmall.DrawText(210, 80, Color.White, "Hold Right Mouse Button\nMouse Movements\nW,S\nD,A\nQ,E\n\nESC\nY\nX\nC\nV\n+,-\n\nR\n2\nF\nZ\nT\nG");}
		else{
			visualization.drawingFontSmall.DrawText(10, 60, Color.White, "Press F1 for help");
		} 
		//snapshot
		if(takeSnapshot)
		{
			//catch the current image and save it 
		    Surface sur = visualization.device.GetBackBuffer(0,0,BackBufferType.Mono);
            // The counter only advances on snapshots, so files are named Screenshot0.jpg,
            // Screenshot1.jpg and so on, starting again from 0 for each Renderer.
            SurfaceLoader.Save("Screenshots\\Screenshot" + snapshotCounter + ".jpg", ImageFileFormat.Jpg, sur);
			sur.Dispose();
			snapshotCounter++;
			
			//reset flag
			takeSnapshot = false;
		}
				
		// end the scene
		visualization.device.EndScene();
	}

	public void SetViewPoint()
	{
		//##################################################################################################
		//*****************************   camera control   ****************************************************
		//##################################################################################################
		
		// calculate new velocities
		velocity *= 0.7f;
		// Held mouse motion settles at 0.0008 / 0.1 = 0.008; times mouseSpeedFactor 50, that is
		// 0.4 radians per frame.
		yawVelocity *= 0.9f;
		pitchVelocity *= 0.9f;
		
		int x = mouseValues[0];
		int y = mouseValues[1];
		  
		// Only the sign of the mouse delta counts, so slow and fast movements turn at the same
		// rate.
		if (x < 0)
		yawVelocity   -= mouseSpeed;
		if (x > 0)
		yawVelocity   += mouseSpeed;
		if (y < 0)
		pitchVelocity -= mouseSpeed;
		if (y > 0)
		pitchVelocity += mouseSpeed;
		if (keyValues[(int)Keys.A] != 0)
		velocity.X    -= keySpeed;
		if (keyValues[(int)Keys.D] != 0)
		velocity.X    += keySpeed;
		if (keyValues[(int)Keys.S] != 0)
		velocity.Z    -= keySpeed;
		if (keyValues[(int)Keys.W] != 0)
		velocity.Z    += keySpeed;
		if (keyValues[(int)Keys.Q] != 0)
		velocity.Y    += keySpeed;
		if (keyValues[(int)Keys.E] != 0)
		velocity.Y    -= keySpeed;
		
		// Transform the velocity normal from view space to world space 
	    Vector3 worldVelocity = velocity * keySpeedFactor;
		// TransformNormal applies rotation and the 1.25 scale but no translation. It uses last
		// frame's orientation, because the new orientation is built further down.
		worldVelocity = Vector3.TransformNormal(worldVelocity, viewOrientationMatrix);
		
		// Update the position by adding the current world-velocity 
	    position += worldVelocity;
	   	
	   	 // Keep the camera from going too far away
	    if( position.X > 350.0f ) position.X = 350.0f;
	    if( position.X < -350.0f ) position.X = -350.0f;
	    if( position.Y > 350.0f ) position.Y = 350.0f;
	    if( position.Y < -350.0f ) position.Y = -350.0f;
	    if( position.Z> 350.0f ) position.Z = 350.0f;
	    if( position.Z< -350.0f ) position.Z = -350.0f;
	    
		// Update the yaw by adding yawVelocity
	    yaw += mouseSpeedFactor * yawVelocity;
	     
		// Update the pitch by adding pitchVelocity
	    pitch += mouseSpeedFactor * pitchVelocity;
	     
		// Calculate the new orientation by rotating the world 0 degrees	
		// around its z-axis, then pitchVelocity around its x-axis, then
		// yawVelocity around its y-axis
	    Quaternion orientation = Quaternion.RotationYawPitchRoll(yaw, pitch, 0.0f);
	   
	   	// Set the new affine transformation
	    viewOrientationMatrix.AffineTransformation(1.25f, Vector3.Empty, orientation, position);
	    // Translation is left empty so the room turns with the camera but stays centred on it.
	    roomOrientationMatrix.AffineTransformation(1.25f, Vector3.Empty, orientation, Vector3.Empty);
	    
		// The view matrix is the inverse of the camera's world transform. The room uses the same
		// rotation with no translation, so flying moves the cubes but never the room.
		viewMatrix = Matrix.Invert(viewOrientationMatrix);
		roomMatrix = Matrix.Invert(roomOrientationMatrix);
		
		// reset the movement values
		mouseValues[0] = 0;
		mouseValues[1] = 0;
		
	}
	
    public void ShowNewFrame()
	{
		//dequeue the buffers
		if(!toggleCellularAutomat){
			this.frameBuffer.DequeueFrame(ref toggleCellularAutomat,ref numVertices1, ref primCountCubesIn1,ref primCountCubesOut1,ref primCountLines1,ref vertexBuffer1,ref indexBufferCubesIn1,ref indexBufferCubesOut1,ref indexBufferLines1);
		}else
		{
			this.frameBuffer.DequeueFrame(ref toggleCellularAutomat,ref numVertices2, ref primCountCubesIn2,ref primCountCubesOut2,ref primCountLines2,ref vertexBuffer2,ref indexBufferCubesIn2,ref indexBufferCubesOut2,ref indexBufferLines2);
		}
	}
}
