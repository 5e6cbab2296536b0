/*
 * Drives the whole program the way a user would. One RunningProgram fixture starts Controller.Main
 * on its own thread and hands the window, renderer, interval timer and frame buffer to
 * ProgramTests. Its jobs send keys and menu clicks on the window's thread, then poll the
 * renderer's triangle count, the timer or open forms. ByNameOrderer runs the jobs in name order,
 * and they depend on it: Job04 resets the preset opened before, and Job10 ends the program, so it
 * must come last. With parallelization off, no other test class runs while the window is up.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.DirectX;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The program started by Controller.Main, once for all of ProgramTests.</summary>
public class RunningProgram
{
	public Thread main;
	public Visualization visualization;
	public Renderer renderer;
	public System.Timers.Timer timer;
	public FrameBuffer frameBuffer;

	public RunningProgram()
	{
		Helpers.EnterProgramFolder();
		// Main is non-public, so it is reached by reflection and given an empty argument array;
		// the apartment is set before Start because it cannot be changed once the thread runs.
		main = new Thread(() => typeof(Controller).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new string[0] }));
		main.SetApartmentState(ApartmentState.STA);
		main.Start();
		// The fields are read only after the window's handle exists, since Invoke on a control
		// without a handle throws and every test uses Invoke.
		Assert.True(Helpers.WaitFor(() => Helpers.Field(typeof(Controller), "visualization") != null && ((Visualization)Helpers.Field(typeof(Controller), "visualization")).IsHandleCreated));
		visualization = (Visualization)Helpers.Field(typeof(Controller), "visualization");
		renderer = (Renderer)Helpers.Field(typeof(Controller), "renderer");
		timer = (System.Timers.Timer)Helpers.Field(typeof(Controller), "intervalTimer");
		frameBuffer = (FrameBuffer)Helpers.Field(typeof(Controller), "frameBuffer");
	}
}

public class ByNameOrderer : ITestCaseOrderer
{
	public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase
	{
		// Sorting by method name is what makes the JobNN prefixes set the run order.
		return testCases.OrderBy(test => test.TestMethod.Method.Name);
	}
}

/// <summary>Each job as the user does it: the menu, the slider and the keys of the main window.</summary>
[TestCaseOrderer("ByNameOrderer", "Tests")]
public class ProgramTests : IClassFixture<RunningProgram>
{
	private RunningProgram program;
	private Visualization window;
	private Renderer renderer;

	public ProgramTests(RunningProgram program)
	{
		this.program = program;
		window = program.visualization;
		renderer = program.renderer;
	}

	private void Key(Keys key, bool up = false)
	{
		// Invoke blocks until the protected handler has run on the window's thread, so a test can
		// check the handler's direct effects as soon as Key returns.
		window.Invoke(new MethodInvoker(() => typeof(Control).GetMethod(up ? "OnKeyUp" : "OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(window, new object[] { new KeyEventArgs(key) })));
	}

	/// <summary>Out triangles of the frame the renderer shows.</summary>
	private int Shown()
	{
		// toggleCellularAutomat decides which of the renderer's two out counts is read.
		return (int)Helpers.Field(renderer, (bool)Helpers.Field(renderer, "toggleCellularAutomat") ? "primCountCubesOut1" : "primCountCubesOut2");
	}

	/// <summary>C, once the calculation thread has queued the next frame.</summary>
	private void Step()
	{
		// Asserts that a frame gets queued within WaitFor's limit before C is sent.
		Assert.True(Helpers.WaitFor(() => program.frameBuffer.frameBufferCounter > 0));
		Key(Keys.C);
	}

	private void OpenShippedPreset()
	{
		// Waiting for both request flags to clear keeps this open from overlapping an open or
		// reset that is still being handled.
		Assert.True(Helpers.WaitFor(() => !Controller.requestOpenCaFlag && !Controller.requestResetCaFlag));
		Controller.RequestOpenCa(Path.Combine("Presets", "Curtain.xml"));
		// 96 out triangles, 48 faces at two triangles each, is the preset's first state, so this
		// wait also shows the frame reached the renderer.
		Assert.True(Helpers.WaitFor(() => !Controller.requestOpenCaFlag && Shown() == 96));
	}

	private static Form OpenForm(Func<Form, bool> match)
	{
		Form found = null;
		// The assignment inside the predicate keeps the match; if WaitFor gives up, found stays
		// null, which is why callers assert NotNull.
		Helpers.WaitFor(() => (found = Application.OpenForms.Cast<Form>().FirstOrDefault(match)) != null);
		return found;
	}

	[Fact]
	public void Job01_StartShowsTheWindowWithMenuAndSlider()
	{
		Assert.True(window.mainWindow.Created);
		Assert.Equal(new[] { "&File", "&Help" }, window.Menu.MenuItems.Cast<MenuItem>().Select(item => item.Text));
		Assert.Equal(0, window.interval.Minimum);
		Assert.Equal(20, window.interval.Maximum);
		// A slider value of 4 goes with a 2000 ms timer; Job05 traces the rest of the mapping.
		Assert.Equal(4, window.interval.Value);
		Assert.Equal(2000, program.timer.Interval);
	}

	[Fact]
	public void Job02_OpenShowsTheFirstStateAndAfterAFaultyFileAnother()
	{
		// The replacement makes XOffset the non-number x, so parsing fails and the program shows a
		// box titled Parsing Exception.
		Controller.RequestOpenCa(Helpers.Preset("<XOffset>4</XOffset>", "<XOffset>x</XOffset>"));
		Form box = OpenForm(form => form.Text == "Parsing Exception");
		Assert.NotNull(box);
		// After the box is closed on its own thread, the shipped preset must still open and show
		// its first state.
		box.Invoke(new MethodInvoker(box.Close));
		OpenShippedPreset();
	}

	[Fact]
	public void Job03_StepPlayAndPause()
	{
		OpenShippedPreset();
		Step();
		// One step grows the preset from 96 to 128 out triangles.
		Assert.True(Helpers.WaitFor(() => Shown() == 128));
		// Interval 0 gives the shortest period, 100 ms, so X plays fast enough to pass 200
		// triangles quickly.
		Controller.SetUpdateIntervalGui(0);
		Key(Keys.X);
		Assert.True(Helpers.WaitFor(() => Shown() > 200));
		Key(Keys.V);
		Assert.False(program.timer.Enabled);
		int paused = Shown();
		// Half a second is five periods at 100 ms, so an unchanged count shows that V stopped the
		// frames.
		Thread.Sleep(500);
		Assert.Equal(paused, Shown());
	}

	[Fact]
	public void Job04_ResetReturnsToTheFirstState()
	{
		// C moves away from the first state, so getting back to 96 shows that Y reset it.
		Key(Keys.C);
		Key(Keys.Y);
		Assert.True(Helpers.WaitFor(() => !Controller.requestResetCaFlag && Shown() == 96));
		Step();
		Assert.True(Helpers.WaitFor(() => Shown() == 128));
	}

	[Fact]
	public void Job05_KeysAndSliderSetTheInterval()
	{
		Controller.SetUpdateIntervalGui(4);
		Key(Keys.Oemplus);
		// Each slider step is 500 ms: value 5 gives 2500.
		Assert.Equal(2500, program.timer.Interval);
		Assert.Equal(5, window.interval.Value);
		// From 5, five presses reach 0, where the interval is 100 rather than 0; the sixth shows
		// the slider stays at its minimum.
		for (int i = 0; i < 6; i++) Key(Keys.Subtract);
		Assert.Equal(100, program.timer.Interval);
		Assert.Equal(0, window.interval.Value);
		// 25 presses would pass 20, so this checks the upper clamp at 10000 ms.
		for (int i = 0; i < 25; i++) Key(Keys.Add);
		Assert.Equal(10000, program.timer.Interval);
		Assert.Equal(20, window.interval.Value);
		window.Invoke(new MethodInvoker(() =>
		{
			window.interval.Value = 7;
			// Setting Value alone raises no Scroll event, so OnScroll is called as a drag would
			// call it; value 7 gives 3500 ms.
			typeof(TrackBar).GetMethod("OnScroll", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(window.interval, new object[] { EventArgs.Empty });
		}));
		Assert.Equal(3500, program.timer.Interval);
	}

	[Fact]
	public void Job06_CameraMovesWhileAKeyIsHeldAndResets()
	{
		// Starting from R makes the start view the reset view; the sleeps give the renderer time
		// to draw with the new key state.
		Key(Keys.R);
		Thread.Sleep(200);
		Matrix start = window.device.Transform.View;
		Key(Keys.W);
		// keyValues is indexed by the key code: 1 while W is held, 0 after its key-up.
		Assert.Equal(1, renderer.keyValues[(int)Keys.W]);
		Thread.Sleep(300);
		Key(Keys.W, true);
		Assert.Equal(0, renderer.keyValues[(int)Keys.W]);
		Thread.Sleep(300);
		Assert.NotEqual(start, window.device.Transform.View);
		Key(Keys.R);
		Thread.Sleep(200);
		Assert.Equal(start, window.device.Transform.View);
	}

	[Fact]
	public void Job07_SnapshotSavesAPicture()
	{
		Directory.CreateDirectory("Screenshots");
		string path = Path.Combine("Screenshots", "Screenshot0.jpg");
		// Deleting first means File.Exists can only turn true through this snapshot.
		File.Delete(path);
		Key(Keys.D2);
		Assert.True(Helpers.WaitFor(() => File.Exists(path)));
		Thread.Sleep(200);
		// The picture has to match the client area, not the window with its border.
		using (Image picture = Image.FromFile(path))
			Assert.Equal(window.ClientSize, picture.Size);
	}

	[Fact]
	public void Job08_Toggles()
	{
		Key(Keys.F);
		Assert.Equal(FormBorderStyle.None, window.FormBorderStyle);
		Key(Keys.F);
		Assert.Equal(FormBorderStyle.Sizable, window.FormBorderStyle);
		bool[] before = { renderer.drawLifeCubeFlag, renderer.drawRoomFlag, renderer.drawAxisLinesFlag, renderer.shouldDrawHelp };
		Key(Keys.Z); Key(Keys.T); Key(Keys.G); Key(Keys.F1);
		// Each of Z, T, G and F1 flips exactly one of the four flags.
		Assert.Equal(before.Select(flag => !flag), new[] { renderer.drawLifeCubeFlag, renderer.drawRoomFlag, renderer.drawAxisLinesFlag, renderer.shouldDrawHelp });
		Thread.Sleep(200);
		Assert.True(program.main.IsAlive);
	}

	[Fact]
	public void Job09_AboutOpensAndOkClosesIt()
	{
		MenuItem about = window.Menu.MenuItems[1].MenuItems[0];
		// BeginInvoke returns at once, so the test thread is free to look for the dialog while the
		// click is still being handled.
		window.BeginInvoke(new MethodInvoker(about.PerformClick));
		Form dialog = OpenForm(form => form is About);
		Assert.NotNull(dialog);
		Button ok = dialog.Controls.OfType<Button>().Single();
		dialog.BeginInvoke(new MethodInvoker(ok.PerformClick));
		Assert.True(Helpers.WaitFor(() => !dialog.Visible));
	}

	[Fact]
	public void Job10_EscapeClosesTheProgram()
	{
		Key(Keys.Escape);
		// Join returns false if Main has not ended within ten seconds.
		Assert.True(program.main.Join(10000));
		// goCalculationThread being false shows the calculation loop was told to stop as well.
		Assert.False((bool)Helpers.Field(typeof(Controller), "goCalculationThread"));
	}
}
