/*
 * Builds a TableTree with its DataPreparation and FrameBuffer the way the program opens an
 * automaton. The tests step it with StartCycle and dequeue each frame to check face counts, face
 * direction and colour, the point where nothing changes any more, and the frame buffer's lock. In
 * these tests, each InitialStates call and each StartCycle leaves one frame queued, so Next is
 * called once per queued frame, in order.
 */
using System.Collections;
using System.Drawing;
using System.Threading;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Xunit;

public class TableTreeTests
{
	private class Frame
	{
		public int vertices, trianglesIn, trianglesOut, lines;
		public VertexBuffer vertexBuffer;
		public IndexBuffer indicesIn, indicesOut, indicesLines;
	}

	private FrameBuffer frameBuffer;
	private CellularAutomat automat = new CellularAutomat();
	private TableTree tree;

	/// <summary>As Controller.OpenCa sets up an automaton; the first state is enqueued.</summary>
	private void Open(int cubeLenght, bool[] mask, ArrayList rules, ArrayList initialStates, params byte[] colors)
	{
		Renderer renderer;
		frameBuffer = new FrameBuffer();
		DataPreparation dataPreparation = new DataPreparation(Helpers.NewVisualization(frameBuffer, out renderer), frameBuffer);
		tree = new TableTree(dataPreparation, automat);
		automat.AddRuleset2CA(rules);
		tree.SetupTree(cubeLenght, mask);
		dataPreparation.FirstInitializePointArray(cubeLenght, new ArrayList(colors));
		dataPreparation.goFlag = true;
		tree.InitialStates(initialStates);
	}

	private Frame Next()
	{
		Frame frame = new Frame();
		bool toggle = false;
		// Fails rather than dequeuing from an empty buffer.
		Assert.True(frameBuffer.frameBufferCounter > 0);
		frameBuffer.DequeueFrame(ref toggle, ref frame.vertices, ref frame.trianglesIn, ref frame.trianglesOut, ref frame.lines,
			ref frame.vertexBuffer, ref frame.indicesIn, ref frame.indicesOut, ref frame.indicesLines);
		return frame;
	}

	private static ArrayList Cell(byte state, int x, int y, int z)
	{
		// The state comes first, then x, y and z, each paired with 1.
		return new ArrayList { state, new[] { x, 1, y, 1, z, 1 } };
	}

	[Fact]
	public void InitialStatesShowOneFaceBetweenEachPairOfDifferentCells()
	{
		ArrayList cells = Cell(1, 1, 1, 1);
		cells.AddRange(Cell(2, 2, 1, 1));
		Open(4, new bool[26], new ArrayList(), cells, 0, 1, 2);
		Frame frame = Next();
		// 5 + 5 outer faces and the one between them, two triangles and four lines each
		Assert.Equal(22, frame.trianglesOut);
		Assert.Equal(22, frame.trianglesIn);
		Assert.Equal(44, frame.lines);

		// An empty list still queues a frame, with every count zero and no vertex buffer.
		tree.InitialStates(new ArrayList());
		frame = Next();
		Assert.Equal(0, frame.vertices + frame.trianglesOut + frame.trianglesIn + frame.lines);
		Assert.Null(frame.vertexBuffer);
	}

	private static Vector3 Position(CustomVertex.PositionColored vertex)
	{
		return new Vector3(vertex.X, vertex.Y, vertex.Z);
	}

	[Fact]
	public void OutFacesFaceAwayFromTheirCellInItsColour()
	{
		Open(4, new bool[26], new ArrayList(), Cell(1, 1, 1, 1), 0, 1);
		Frame frame = Next();
		CustomVertex.PositionColored[] vertices = (CustomVertex.PositionColored[])frame.vertexBuffer.Data;
		foreach (bool outside in new[] { true, false })
		{
			int[] indices = (int[])(outside ? frame.indicesOut : frame.indicesIn).Data;
			// A lone cell has six faces, so 12 triangles and 36 indices, both in the out list and
			// in the in list.
			Assert.Equal(36, indices.Length);
			for (int i = 0; i < indices.Length; i += 3)
			{
				CustomVertex.PositionColored a = vertices[indices[i]], b = vertices[indices[i + 1]], c = vertices[indices[i + 2]];
				// The test takes (1.5, 1.5, 1.5) as the middle of the cell at (1, 1, 1).
				float away = Helpers.Facing(Position(a), Position(b), Position(c), new Vector3(1.5f, 1.5f, 1.5f));
				Assert.True(outside ? away > 0 : away < 0);
				// The colour is checked on the first vertex of each triangle: red for out faces,
				// light sky blue for in faces.
				Assert.Equal((outside ? Color.Red : Color.LightSkyBlue).ToArgb(), a.Color);
			}
		}
	}

	[Fact]
	public void CyclesFollowTheRulesUntilTheSpaceIsStill()
	{
		ArrayList initialStates, rules, colors = new ArrayList(), messages = new ArrayList();
		bool[] mask = new bool[26];
		string name = null;
		int cubeLenght = 0;
		// With no arguments Helpers.Preset gives the preset unchanged; one messages list is passed
		// for both message parameters.
		Assert.True(new PropertyReader().ReadPropertyFile(Helpers.Preset(), out initialStates, out rules, ref mask, ref name, ref cubeLenght, ref colors, ref messages, ref messages));
		Open(cubeLenght, mask, rules, initialStates, (byte[])colors.ToArray(typeof(byte)));
		// As in ProgramTests, the first state has 96 out triangles.
		Assert.Equal(96, Next().trianglesOut);
		// Faces of each generation, counted by hand from the preset's two rules.
		int[] faces = { 64, 100, 116, 148, 164, 196, 212, 244, 260, 292, 308, 340 };
		foreach (int count in faces)
		{
			Assert.True(tree.StartCycle());
			Assert.Equal(2 * count, Next().trianglesOut);
		}
		// After the twelfth generation nothing changes: StartCycle returns false, yet a frame with
		// the same 680 triangles is still queued.
		Assert.False(tree.StartCycle());
		Assert.Equal(2 * 340, Next().trianglesOut);
	}

	[Fact]
	public void ClearingWaitsWhileAFrameIsTaken()
	{
		Open(4, new bool[26], new ArrayList(), Cell(1, 0, 0, 0), 0, 1);
		Thread clear = new Thread(frameBuffer.ClearBuffer);
		// Held as DequeueFrame holds it on the timer's thread.
		lock (frameBuffer)
		{
			clear.Start();
			// The join timing out shows ClearBuffer is blocked on the lock, and the one initial
			// frame is still queued.
			Assert.False(clear.Join(300));
			Assert.Equal(1, frameBuffer.frameBufferCounter);
		}
		Assert.True(clear.Join(5000));
		// Once the lock is released, the clear runs and empties the buffer.
		Assert.Equal(0, frameBuffer.frameBufferCounter);
	}

	[Fact]
	public void NeighboursOutsideTheCubeOrTheMaskAreZero()
	{
		// An empty cell whose left neighbour is 1 becomes 1.
		Rule grow = new Rule();
		grow.AddNeibCondition2Rule(new[] { 0, 1, 1 }, 1);
		grow.AddNeibCondition2Rule(new[] { 1, 1, 1 }, 0);
		grow.ReturnState = 1;
		bool[] mask = new bool[26];
		Open(4, mask, new ArrayList { grow }, Cell(1, 0, 0, 0), 0, 1);
		// With every mask entry false, the cell never sees its neighbour, so no cell changes.
		Assert.False(tree.StartCycle());

		// Setting mask[0] is what lets the rule see the neighbour, so the row can grow.
		mask[0] = true;
		Open(4, mask, new ArrayList { grow }, Cell(1, 0, 0, 0), 0, 1);
		for (int step = 0; step < 3; step++)
			Assert.True(tree.StartCycle());
		// Three growths reach the edge of the four-long cube, and after that no growth is
		// possible.
		Assert.False(tree.StartCycle());
		// These take the initial frame and the three growth frames; the next one comes from the
		// final, unchanged cycle.
		Next(); Next(); Next(); Next();
		// a row of four cells
		Assert.Equal(2 * 18, Next().trianglesOut);
	}
}
