/*
 * A bounded producer/consumer queue of rendered frames. EnqueueFrame stores each frame as eight
 * consecutive entries: four counts, then a vertex buffer and three index buffers. It blocks on
 * this object's monitor while the byte estimate reaches bufferSizeBytes or more than 300 frames
 * wait. DequeueFrame reads the entries back in the same order and pulses a waiting producer.
 * ClearBuffer disposes all queued buffers and zeroes the counters.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;


public class FrameBuffer
{
	/// <summary>
	/// Untyped queue; every reader must dequeue in the exact enqueue order, or the casts fail.
	/// </summary>
	private Queue buffer; 
	public int frameBufferCounter = 0;
	public int bufferPreFilledBytes= 0;
	public int bufferFilledBytes=0;
	public int bufferSizeBytes=30000000;

	public FrameBuffer()
	{
		buffer = new Queue();
	}


	public void EnqueueFrame(int numVertices, int primCountCubesIn, int primCountCubesOut, int primCountLines,
		VertexBuffer vertexBuffer, IndexBuffer indexBufferCubesIn, IndexBuffer indexBufferCubesOut, IndexBuffer indexBufferLines)
	{
		lock(this)
		{
			// The condition is rechecked after each Pulse. A set Controller reset or open flag
			// lets the frame in even when the buffer is full.
			while((bufferFilledBytes>=bufferSizeBytes || frameBufferCounter>300) && 
					Controller.requestResetCaFlag==false && Controller.requestOpenCaFlag==false)
				{
					if(Controller.requestResetCaFlag==true)
					{	
						System.Console.WriteLine("sdlfkj");
					}
					 Monitor.Wait(this);
				}
			
			buffer.Enqueue(numVertices);
			buffer.Enqueue(primCountCubesIn);
			buffer.Enqueue(primCountCubesOut);
			buffer.Enqueue(primCountLines);
			buffer.Enqueue(vertexBuffer);
			buffer.Enqueue(indexBufferCubesIn);
			buffer.Enqueue(indexBufferCubesOut);
			buffer.Enqueue(indexBufferLines);
			// Estimate is 16 bytes per vertex plus 4 per primitive, e.g. 1000 vertices and 500
			// in-cube primitives add 16000+2000=18000.
			bufferFilledBytes =bufferFilledBytes + numVertices*16+primCountCubesIn*4+primCountCubesOut*4+primCountLines*4;
			bufferPreFilledBytes = bufferFilledBytes;
			frameBufferCounter++;
		}
	}
	public void WakeUp()
	{
		lock(this)
		{
			Monitor.Pulse(this);
		}
	}

	public void DequeueFrame(ref bool toggleCellularAutomat,
	ref int numVertices, ref int primCountCubesIn, ref int primCountCubesOut, ref int primCountLines,
	ref VertexBuffer vertexBuffer, ref IndexBuffer indexBufferCubesIn, ref IndexBuffer indexBufferCubesOut,
	ref IndexBuffer indexBufferLines)
	{
		lock(this)
		{
			// On an empty queue the caller keeps its current buffers and toggle unchanged.
			if(frameBufferCounter>0)
			{
				// The caller owns the buffers of the frame it drew last, so they are released
				// before being replaced.
				if(vertexBuffer != null) {vertexBuffer.Dispose(); vertexBuffer=null;}
				if(indexBufferCubesIn != null) {indexBufferCubesIn.Dispose(); indexBufferCubesIn=null;}
				if(indexBufferCubesOut != null) {indexBufferCubesOut.Dispose(); indexBufferCubesOut=null;}
				if(indexBufferLines != null) {indexBufferLines.Dispose(); indexBufferLines=null;}

				numVertices				=	(int)buffer.Dequeue();
				primCountCubesIn		=	(int)buffer.Dequeue();
				primCountCubesOut		=	(int)buffer.Dequeue();
				primCountLines			=	(int)buffer.Dequeue();
				vertexBuffer			=	(VertexBuffer)buffer.Dequeue();
				indexBufferCubesIn		=	(IndexBuffer)buffer.Dequeue();
				indexBufferCubesOut		=	(IndexBuffer)buffer.Dequeue();
				indexBufferLines		=	(IndexBuffer)buffer.Dequeue();

				if(toggleCellularAutomat==true)
					toggleCellularAutomat=false;
				else toggleCellularAutomat=true;


				// Subtracts the same estimate EnqueueFrame added for this frame's counts.
				bufferFilledBytes = bufferFilledBytes - (numVertices*16+primCountCubesIn*4+primCountCubesOut*4+primCountLines*4);

				bufferPreFilledBytes = bufferFilledBytes;
				frameBufferCounter--;
				
				// Wakes one producer blocked in EnqueueFrame now that space is freed.
				Monitor.Pulse(this);
			}
		}
	}

	// Synchronized holds the lock(this) of EnqueueFrame and DequeueFrame for the whole clear.
	[MethodImpl(MethodImplOptions.Synchronized)]
	public void ClearBuffer()
	{
		// The four count entries are discarded; only the buffers need disposing.
		for(int i = frameBufferCounter; i>0; i--)
		{
			buffer.Dequeue();
			buffer.Dequeue();
			buffer.Dequeue();
			buffer.Dequeue();
			VertexBuffer vb = (VertexBuffer)buffer.Dequeue();
			if(vb!=null){ vb.Dispose();}
			IndexBuffer ic = (IndexBuffer)buffer.Dequeue();
			if(ic != null){ic.Dispose();}
			IndexBuffer io = (IndexBuffer)buffer.Dequeue();
			if(io!=null){ io.Dispose();}
			IndexBuffer il = (IndexBuffer)buffer.Dequeue();
			if(il!=null){ il.Dispose();}
		}

		buffer.Clear();
		frameBufferCounter = 0;
		bufferPreFilledBytes= 0;
		bufferFilledBytes=0;

		System.GC.Collect();
	}
}
