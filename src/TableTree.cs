using System;
using System.Collections;

/**
* The TableTree class holds the cell space, computes each new generation with the
* cellular automat and hands every state to the data preparation as a frame.
*/
public class TableTree
{
	private DataPreparation dataPreparation;
	private CellularAutomat cellularAutomat;
	private int cubeLenght;
	private bool[] neighborhoodMask;
	private byte[,,] cells;
	private byte[,,] nextCells;
	
	/// <summary>
	/// The neighbour mask index of each place in the 3×3×3 field, as PropertyReader sets it;
	/// -1 is the cell itself.
	/// </summary>
	private static readonly int[,,] maskIndex = {
		{ {20, 8, 21}, { 7, 0, 9}, {19, 6, 18} },
		{ {12, 3, 13}, { 5,-1, 4}, {11, 2, 10} },
		{ {24,16, 25}, {15, 1,17}, {23,14, 22} } };
	
	public TableTree(DataPreparation dataPreparation, CellularAutomat cellularAutomat)
	{
		this.dataPreparation = dataPreparation;
		this.cellularAutomat = cellularAutomat;
	}
	
	/**
	* Create a cube of cubeLenght³ cells, all in state 0.
	*/
	public void SetupTree(int cubeLenght, bool[] neighborhoodMask)
	{
		this.cubeLenght = cubeLenght;
		this.neighborhoodMask = neighborhoodMask;
		cells = new byte[cubeLenght, cubeLenght, cubeLenght];
		nextCells = new byte[cubeLenght, cubeLenght, cubeLenght];
	}
	
	/**
	* Set the cells to the genesys state and enqueue its frame.
	*/
	public void InitialStates(ArrayList initialStates)
	{
		Array.Clear(cells, 0, cells.Length);
		// Pairs: the state byte, then {X, XOffset, Y, YOffset, Z, ZOffset}.
		for(int i = 0; i + 1 < initialStates.Count; i += 2)
		{
			byte state = (byte)initialStates[i];
			int[] field = (int[])initialStates[i + 1];
			for(int x = field[0]; x < field[0] + field[1]; x++)
				for(int y = field[2]; y < field[2] + field[3]; y++)
					for(int z = field[4]; z < field[4] + field[5]; z++)
						cells[x, y, z] = state;
		}
		EnqueueFrame();
	}
	
	/**
	* Calculate the next generation of all cells together and enqueue its frame.
	* Returns false once no cell changed.
	*/
	public bool StartCycle()
	{
		bool changed = false;
		byte[,,] neigField = new byte[3, 3, 3];
		for(int x = 0; x < cubeLenght; x++)
			for(int y = 0; y < cubeLenght; y++)
				for(int z = 0; z < cubeLenght; z++)
				{
					for(int i = 0; i < 3; i++)
						for(int j = 0; j < 3; j++)
							for(int k = 0; k < 3; k++)
								neigField[i, j, k] = (maskIndex[i, j, k] < 0 || neighborhoodMask[maskIndex[i, j, k]]) ? StateAt(x + i - 1, y + j - 1, z + k - 1) : (byte)0;
					nextCells[x, y, z] = cellularAutomat.CalcNewState(neigField);
					changed |= nextCells[x, y, z] != cells[x, y, z];
				}
		byte[,,] old = cells;
		cells = nextCells;
		nextCells = old;
		EnqueueFrame();
		return changed;
	}
	
	/// <summary>
	/// A place outside the cube is in state 0.
	/// </summary>
	private byte StateAt(int x, int y, int z)
	{
		if(x < 0 || y < 0 || z < 0 || x >= cubeLenght || y >= cubeLenght || z >= cubeLenght)
			return 0;
		return cells[x, y, z];
	}
	
	/**
	* Build the faces between cells of different states, one of them not 0, and enqueue them.
	*/
	private void EnqueueFrame()
	{
		bool empty = true;
		foreach(byte state in cells)
			empty &= state == 0;
		if(empty)
		{
			dataPreparation.EnqueueEmptyFrame();
			return;
		}
		dataPreparation.InitializePointArray();
		int[,] corners = new int[4, 3];
		int[] pos = new int[3];
		for(int axis = 0; axis < 3; axis++)
		{
			// u and v span the face; u × v points along the axis.
			int u = (axis + 1) % 3;
			int v = (axis + 2) % 3;
			for(int plane = 0; plane <= cubeLenght; plane++)
				for(int i = 0; i < cubeLenght; i++)
					for(int j = 0; j < cubeLenght; j++)
					{
						pos[axis] = plane - 1; pos[u] = i; pos[v] = j;
						byte lower = StateAt(pos[0], pos[1], pos[2]);
						pos[axis] = plane;
						byte upper = StateAt(pos[0], pos[1], pos[2]);
						if(lower == upper)
							continue;
						// The front faces away from the non-0 cell: corners turn from u to v
						// for the lower cell, from v to u for the upper one.
						int first = lower != 0 ? u : v;
						int second = lower != 0 ? v : u;
						for(int c = 0; c < 4; c++)
						{
							corners[c, 0] = pos[0]; corners[c, 1] = pos[1]; corners[c, 2] = pos[2];
						}
						corners[1, first]++;
						corners[2, first]++;
						corners[2, second]++;
						corners[3, second]++;
						if(lower != 0)
							dataPreparation.CreateOrientedFaceWithEdges(corners, lower, upper);
						else
							dataPreparation.CreateOrientedFaceWithEdges(corners, upper, lower);
					}
		}
		dataPreparation.EnqueueFrame2Buffer();
	}
}
