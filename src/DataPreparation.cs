using System;
using System.Collections;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Drawing;
using System.Threading;

/**
* This class holds all the methods to prepare the vertex, edge and triangle bufferes
* to be rendered.
*/
public class DataPreparation
{
	private Visualization visualization;
	private FrameBuffer frameBuffer;
	/// <summary>
	/// One grid per colour slot: slot 0 holds edge-colour vertices, slot k+1 the colour
	/// usedColor[k]. Each cell stores a vertexList index, 0 meaning no vertex yet.
	/// </summary>
	private int [][,,] pointArray;
	/// <summary>
	/// Vertices are shared per grid point and slot within one frame, so adjacent faces reuse
	/// corners.
	/// </summary>
	private ArrayList vertexList;
	private ArrayList triangleListOut;
	private ArrayList triangleListIn;
	private ArrayList edgeList;
	private byte[] usedColor;
	private int cubeLenght;
	public bool goFlag = false;
	/// <summary>
	/// Byte limit on frameBuffer.bufferPreFilledBytes; above it EnqueueFrame2Buffer waits.
	/// </summary>
	private int bufferSize = 30000000;
	
	/**
	* Colors used to render the cube.
	*/
	private int[] colarr = {
			Color.LightSkyBlue.ToArgb(),
			Color.Red.ToArgb(),
			Color.Yellow.ToArgb(),
			Color.Lime.ToArgb(),
			Color.Cyan.ToArgb(),
			Color.Blue.ToArgb(),
			Color.Magenta.ToArgb(),
			Color.LightSteelBlue.ToArgb(),
			Color.SteelBlue.ToArgb(),
			Color.RoyalBlue.ToArgb(),
			Color.CornflowerBlue.ToArgb(),
			Color.MediumSlateBlue.ToArgb(),
			Color.SlateBlue.ToArgb(),
			Color.DarkSlateBlue.ToArgb(),
			Color.MidnightBlue.ToArgb(),
			Color.Navy.ToArgb(),
			Color.DarkBlue.ToArgb(),
			Color.MediumBlue.ToArgb(),
			Color.DodgerBlue.ToArgb(),
			Color.DeepSkyBlue.ToArgb(),
			Color.LightSkyBlue.ToArgb(),
			Color.SkyBlue.ToArgb(),
			Color.LightBlue.ToArgb(),
			Color.PowderBlue.ToArgb(),
			Color.Azure.ToArgb(),
			Color.LightCyan.ToArgb(),
			Color.PaleTurquoise.ToArgb(),
			Color.DarkTurquoise.ToArgb(),
			Color.MediumTurquoise.ToArgb(),
			Color.Aqua.ToArgb(),
			Color.Turquoise.ToArgb(),
			Color.LightSeaGreen.ToArgb(),
			Color.DarkCyan.ToArgb(),
			Color.Teal.ToArgb(),
			Color.CadetBlue.ToArgb(),
			Color.Aquamarine.ToArgb(),
			Color.MediumAquamarine.ToArgb(),
			Color.MediumSeaGreen.ToArgb(),
			Color.SeaGreen.ToArgb(),
			Color.DarkGreen.ToArgb(),
			Color.Green.ToArgb(),
			Color.ForestGreen.ToArgb(),
			Color.LimeGreen.ToArgb(),
			Color.Chartreuse.ToArgb(),
			Color.LawnGreen.ToArgb(),
			Color.GreenYellow.ToArgb(),
			Color.PaleGreen.ToArgb(),
			Color.LightGreen.ToArgb(),
			Color.SpringGreen.ToArgb(),
			Color.MediumSpringGreen.ToArgb(),
			Color.DarkSeaGreen.ToArgb(),
			Color.DarkOliveGreen.ToArgb(),
			Color.OliveDrab.ToArgb(),
			Color.Olive.ToArgb(),
			Color.DarkKhaki.ToArgb(),
			Color.DarkGoldenrod.ToArgb(),
			Color.Goldenrod.ToArgb(),
			Color.Gold.ToArgb(),
			Color.Khaki.ToArgb(),
			Color.PaleGoldenrod.ToArgb(),
			Color.BlanchedAlmond.ToArgb(),
			Color.Moccasin.ToArgb(),
			Color.Wheat.ToArgb(),
			Color.NavajoWhite.ToArgb(),
			Color.BurlyWood.ToArgb(),
			Color.Tan.ToArgb(),
			Color.RosyBrown.ToArgb(),
			Color.Sienna.ToArgb(),
			Color.SaddleBrown.ToArgb(),
			Color.Chocolate.ToArgb(),
			Color.Peru.ToArgb(),
			Color.SandyBrown.ToArgb(),
			Color.DarkRed.ToArgb(),
			Color.Maroon.ToArgb(),
			Color.Brown.ToArgb(),
			Color.Firebrick.ToArgb(),
			Color.IndianRed.ToArgb(),
			Color.LightCoral.ToArgb(),
			Color.Salmon.ToArgb(),
			Color.DarkSalmon.ToArgb(),
			Color.LightSalmon.ToArgb(),
			Color.Coral.ToArgb(),
			Color.Tomato.ToArgb(),
			Color.DarkOrange.ToArgb(),
			Color.Orange.ToArgb(),
			Color.OrangeRed.ToArgb(),
			Color.Crimson.ToArgb(),
			Color.DeepPink.ToArgb(),
			Color.Fuchsia.ToArgb(),
			Color.HotPink.ToArgb(),
			Color.LightPink.ToArgb(),
			Color.Pink.ToArgb(),
			Color.PaleVioletRed.ToArgb(),
			Color.MediumVioletRed.ToArgb(),
			Color.Purple.ToArgb(),
			Color.DarkMagenta.ToArgb(),
			Color.MediumPurple.ToArgb(),
			Color.BlueViolet.ToArgb(),
			Color.Indigo.ToArgb(),
			Color.DarkViolet.ToArgb(),
			Color.DarkOrchid.ToArgb(),
			Color.MediumOrchid.ToArgb(),
			Color.Orchid.ToArgb(),
			Color.Violet.ToArgb(),
			Color.Plum.ToArgb(),
			Color.Thistle.ToArgb(),
			Color.Lavender.ToArgb(),
			Color.GhostWhite.ToArgb(),
			Color.AliceBlue.ToArgb(),
			Color.MintCream.ToArgb(),
			Color.Honeydew.ToArgb(),
			Color.LightGoldenrodYellow.ToArgb(),
			Color.LemonChiffon.ToArgb(),
			Color.Cornsilk.ToArgb(),
			Color.LightYellow.ToArgb(),
			Color.Ivory.ToArgb(),
			Color.FloralWhite.ToArgb(),
			Color.Linen.ToArgb(),
			Color.OldLace.ToArgb(),
			Color.AntiqueWhite.ToArgb(),
			Color.Bisque.ToArgb(),
			Color.PeachPuff.ToArgb(),
			Color.PapayaWhip.ToArgb(),
			Color.SeaShell.ToArgb(),
			Color.LavenderBlush.ToArgb(),
			Color.MistyRose.ToArgb(),
			Color.Snow.ToArgb(),
			Color.White.ToArgb(),
			Color.WhiteSmoke.ToArgb(),
			Color.Gainsboro.ToArgb(),
			Color.LightGray.ToArgb(),
			Color.Silver.ToArgb(),
			Color.DarkGray.ToArgb(),
			Color.Gray.ToArgb(),
			Color.DimGray.ToArgb(),
			Color.DarkSlateGray.ToArgb(),
			Color.SlateGray.ToArgb(),
			Color.LightSlateGray.ToArgb(),
			Color.Black.ToArgb()
		};
	
		
		
	/// <summary>
	/// The ghost vertex at index 0 makes every real index at least 1, so 0 can mark an empty
	/// pointArray cell; it is removed before upload, hence the - 1 on every stored index.
	/// </summary>
	public DataPreparation(Visualization visualization, FrameBuffer frameBuffer)
	{
        this.visualization = visualization;
		this.frameBuffer = frameBuffer;
		vertexList = new ArrayList();
		triangleListIn = new ArrayList();
		triangleListOut = new ArrayList();
		edgeList = new ArrayList();
		//add ghost vertex at index 0
		vertexList.Add(new CustomVertex.PositionColored(new Vector3(1,1,1), Color.LightSteelBlue.ToArgb()));
    }
	
	/**
	* Add one vertex to the vertex list should this vertex be not alrady in the list.
	* The vertex is either added to the default point array or to the point array with the correct color index.
	*/
	private void CreateVertex(int x, int y, int z, int color, int pointArrayIndex)
	{
		//in case no vertex is stored at this position yet, create and store one
		if(pointArray[pointArrayIndex][x, y, z] == 0)
		{		
			// reference is negative one, because first vertex is a ghostvertex 						
			pointArray[pointArrayIndex][x, y, z] = vertexList.Add( new CustomVertex.PositionColored(new Vector3(x,y,z),colarr[color])); 
		}	
	}
	
	/**
	* Create and a front and a backface and on count wrong side the faces of the sourrounding edges.
	* The front and backface of a lifecube are of different colors, they are rendered to visualize
	* when a cube is added, how and at the edges it corresponds to what lays underneath. 
	* The provided colors are the colors on either side of the face.
	*/
	public void CreateOrientedFaceWithEdges(int[,] cornerPoints, int colorMe, int colorNb)
	{
		//find bufferoffset of the colors so we have the correct pointarray
		int colorMeOffset = (Array.BinarySearch(usedColor, (byte)colorMe))+1;
		// BinarySearch needs usedColor sorted and both colours present; the +1 skips slot 0,
		// reserved for the edge colour.
		int colorNbOffset = (Array.BinarySearch(usedColor, (byte)colorNb))+1;
		
		// in both arrays we have to create the point, because we do not want to
		// create a triangle with a point with a reference to 0 (which would be
		// the ghostpoint
		
		// default color is for bounding edges
		for(int i = 0; i < 4; i++)
		{
			// 138 is the last colarr entry, Black, used for every bounding edge. Rule colours
			// index colarr as well, so they must lie in 0..138.
			CreateVertex(cornerPoints[i,0],cornerPoints[i,1],cornerPoints[i,2],138, 0);
		}
		//create vertex to our color
		CreateVertex(cornerPoints[0,0],cornerPoints[0,1],cornerPoints[0,2],colorMe, colorMeOffset);
		//crete vertex to oponent color
		CreateVertex(cornerPoints[0,0],cornerPoints[0,1],cornerPoints[0,2],colorNb, colorNbOffset);
		
		
		//create edge around face
		for(int i = 0; i < 4; i++)
		{
			// Four segments around the face, the last closing corner 3 back to corner 0; edges
			// shared with neighbouring faces are added once per face.
			edgeList.Add( pointArray[0][cornerPoints[i,0],cornerPoints[i,1],cornerPoints[i,2]] - 1);
			edgeList.Add( pointArray[0][cornerPoints[(i + 1)%4,0],cornerPoints[ (i + 1)%4,1],cornerPoints[ (i + 1)%4,2]] - 1);
		}
		
		//create front face
		triangleListOut.Add(pointArray[colorMeOffset][cornerPoints[0,0],cornerPoints[0,1],cornerPoints[0,2]] - 1);
		// Two triangles, 0-1-2 and 0-2-3; only corner 0 comes from the colour slot, so it alone
		// carries the face colour.
		for(int i = 1; i < 3; i++)
		{
			triangleListOut.Add(pointArray[0][cornerPoints[i,0],cornerPoints[i,1],cornerPoints[i,2]] - 1);
		}
		
		triangleListOut.Add( pointArray[colorMeOffset][cornerPoints[0,0],cornerPoints[0,1],cornerPoints[0,2]] - 1);
		for(int i = 2; i < 4; i++)
		{
			triangleListOut.Add(pointArray[0][cornerPoints[i,0],cornerPoints[i,1],cornerPoints[i,2]] - 1);
		}
		
		//create back face
		
		triangleListIn.Add( pointArray[colorNbOffset][cornerPoints[0,0],cornerPoints[0,1],cornerPoints[0,2]] - 1);
		// The back face uses 0-3-2 and 0-2-1, the opposite winding to the front face.
		for(int i = 3; i > 1; i--)
		{
			triangleListIn.Add(pointArray[0][cornerPoints[i,0],cornerPoints[i,1],cornerPoints[i,2]] - 1);
		}
		
		triangleListIn.Add( pointArray[colorNbOffset][cornerPoints[0,0],cornerPoints[0,1],cornerPoints[0,2]] - 1);
		for(int i = 2; i > 0; i--)
		{
			triangleListIn.Add(pointArray[0][cornerPoints[i,0],cornerPoints[i,1],cornerPoints[i,2]] - 1);
		}
	}
		
	/**
	* Store all the colors used in the actual rule set and the cube length.
	*/
	public void FirstInitializePointArray(int cubeLenght, ArrayList usedColor)
	{
		//copy object array to byte array
		this.usedColor = new byte[usedColor.Count];
		this.cubeLenght = cubeLenght;
		for(int i = 0; i < usedColor.Count; i++)
		{
			// Items must be boxed bytes; unboxing any other type throws InvalidCastException.
			this.usedColor[i] = (byte)usedColor[i];			
		}
		//sort the used colors for the binary search
		Array.Sort(this.usedColor);
		
		
	}
	/**
	* Initialize the point arrays again, when a new rule set was submitted, as we cannot assume that the same amount of colors are used.
	*/
	public void InitializePointArray()
	{
		//create pointArray per color					
		pointArray = new int[usedColor.GetLength(0) + 1][,,]; 
				
		// One grid per used colour plus slot 0, each (cubeLenght+1)³ so corners 0..cubeLenght fit;
		// e.g. 3 colours and length 20 give 4 × 9261 ints.
		for(int i = 0; i< usedColor.GetLength(0) + 1;i++)
		{
			pointArray[i] = new int[cubeLenght + 1, cubeLenght + 1, cubeLenght + 1];
		}
		// Re-adds the ghost vertex that EnqueueFrame2Buffer removed, so this must run before each
		// new frame is built.
		vertexList.Add( new CustomVertex.PositionColored(new Vector3(1,1,1), Color.LightSteelBlue.ToArgb()));
	}
	
	/**
	* The cube to add is empty, store an empty frame on the bufer
	*/
	public void EnqueueEmptyFrame()
	{
		// An empty frame has zero counts and no buffers.
		frameBuffer.EnqueueFrame(0 ,0 ,0 ,0 , null, null,null,null);
	}
	
	/**
	* Enqueue all created buffers in a bufferobject on the framebuffer. 
	*/
	public void EnqueueFrame2Buffer()
	{
		// Size estimate: 16 bytes per PositionColored vertex (three floats and a colour) plus 4
		// per int index; e.g. 1000 vertices and 6000 indices add 40,000 bytes. With goFlag false
		// the frame is dropped, but the lists are still cleared below.
		if(goFlag)
		{
			//remove ghostvertex
			vertexList.RemoveAt(0);
			//get size of bufferarrays
			
			frameBuffer.bufferPreFilledBytes += vertexList.Count *16 + triangleListIn.Count * 4 + triangleListOut.Count* 4 + edgeList.Count* 4;
			//stall if buffer is too full
			while(true)
			{
				// A pending reset or open skips the wait, so a full buffer cannot hold up the
				// request; otherwise it retries every second.
				if(frameBuffer.bufferPreFilledBytes < bufferSize || Controller.requestResetCaFlag || Controller.requestOpenCaFlag)
				{
					// An empty list gets no Direct3D buffer, and null is enqueued in its place.
					VertexBuffer vertexBuffer = null;
					IndexBuffer triangleIndexBufferIn = null;
					IndexBuffer triangleIndexBufferOut = null;
					IndexBuffer edgeIndexBuffer = null;
					//create the buffers and transfer data to them
					
					if(vertexList.Count > 0)
					{
						vertexBuffer = new VertexBuffer(typeof(CustomVertex.PositionColored), vertexList.Count, visualization.device, Usage.WriteOnly, CustomVertex.PositionColored.Format, Pool.Default);
						
					}
					if(triangleListIn.Count > 0)
					{
						triangleIndexBufferIn = new IndexBuffer(typeof(int), triangleListIn.Count, visualization.device, Usage.WriteOnly, Pool.Default);
						
					}
					if(triangleListOut.Count > 0)
					{
						triangleIndexBufferOut = new IndexBuffer (typeof(int), triangleListOut.Count, visualization.device, Usage.WriteOnly, Pool.Default );
						
					}
					if(edgeList.Count > 0)
					{
						edgeIndexBuffer = new IndexBuffer (typeof(int), edgeList.Count, visualization.device, Usage.WriteOnly, Pool.Default );
						
					}
					if(vertexBuffer != null)
					{
						vertexBuffer.SetData(vertexList.ToArray(typeof(CustomVertex.PositionColored)), 0, LockFlags.None);
					}
					if(triangleIndexBufferIn != null)
					{
						triangleIndexBufferIn.SetData(triangleListIn.ToArray(typeof(int)), 0, LockFlags.None);
					}
					if(triangleIndexBufferOut != null)
					{
						triangleIndexBufferOut.SetData(triangleListOut.ToArray(typeof(int)), 0, LockFlags.None);
					}
					if(edgeIndexBuffer != null)
					{
						edgeIndexBuffer.SetData(edgeList.ToArray(typeof(int)), 0, LockFlags.None);
					}
					// create renderobject and enqueue it
					// Counts are primitives: three indices per triangle, two per edge line.
					frameBuffer.EnqueueFrame(vertexList.Count,
						triangleListIn.Count/3,
						triangleListOut.Count/3,
						edgeList.Count/2,
						vertexBuffer,
						triangleIndexBufferIn,
						triangleIndexBufferOut,
						edgeIndexBuffer);
					break;
				}
				Thread.Sleep(1000);
			}
			
		}
		//Garbage collection must be set before initializing new point arrays
		//clear lists before constructing stuff again
		vertexList.Clear();
		triangleListIn.Clear();
		triangleListOut.Clear();
		edgeList.Clear();
		// pointArray is null afterwards, so InitializePointArray must run before the next
		// CreateOrientedFaceWithEdges.
		pointArray = null;
		GC.Collect();
	}
}
