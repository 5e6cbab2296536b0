using System;
using System.Threading;
using System.Windows.Forms;
using System.Collections;
using Microsoft.DirectX;
using Microsoft.DirectX.DirectInput;
using System.Timers;

/**
* The Controller class implements the functionality to synchronize the calculation 
* of a new state and the rendering of the current state within different threads.
*/

public class Controller
{
	private static Device mouseDevice;
	private static AutoResetEvent deviceUpdated;
	private static ManualResetEvent appShutdown;
	private static Thread threadCalculation;
    private static Thread threadRender;
	private static Thread threadMouse;
	private static System.Timers.Timer intervalTimer;
	private static CellularAutomat cellularAutomata;
	private static TableTree tableTree;
	private static PropertyReader propertyReader;
	private static FrameBuffer frameBuffer;
	private static DataPreparation dataPreparation;
	private static Visualization visualization;
	private static Renderer renderer;
	
	
	private static bool runCalculationThread = false;
	private static bool goCalculationThread = true;
	private static bool goRenderThread = true;
	private static bool goMouseThread = true;
	private static bool playing = false;
	private static double updateInterval = 2000;
	private static string cellularAutomatName;
	private static string cellularAutomatPath;
	private static ArrayList initialStates = new ArrayList();
	public static bool requestOpenCaFlag = false;
	public static bool requestResetCaFlag = false;
	private static bool cellularAutomatIsValid = false;
	
	
	/// <summary>
	/// Windows Forms requires the main thread to be a single-threaded apartment.
	/// </summary>
	[STAThread]
	static void Main(string[] args)
	{
		StartUp();
	}
	
    /**
	* Initialize all subcomponents
	*/
	private static void StartUp()
	{
		frameBuffer = new FrameBuffer();
		visualization = new Visualization();
		propertyReader = new PropertyReader();
		cellularAutomata = new CellularAutomat();
		// DataPreparation and Renderer share one visualization and frame buffer, and TableTree
		// needs dataPreparation, so this order is required.
		dataPreparation = new DataPreparation(visualization, frameBuffer);
		renderer = new Renderer(visualization, frameBuffer);
		
		tableTree = new TableTree(dataPreparation, cellularAutomata);
		// A System.Timers.Timer is created stopped, so frames are requested on a timer only after
		// PlayCa.
		intervalTimer = new System.Timers.Timer(updateInterval);
		intervalTimer.Elapsed += new ElapsedEventHandler(ElapsedTimerEvent);
		
		visualization.SetRefs(renderer);
		visualization.CreateGraphicsSample();
		
		
		// Needs the visualization window created above as its cooperative-level owner.
		InitializeInputWithThread();
		
		threadCalculation = new Thread(new ThreadStart(CalculationThread));
		threadCalculation.IsBackground = true;
		threadRender = new Thread(new ThreadStart(RenderThread));
		threadRender.IsBackground = true;
		
		threadCalculation.Start();
		threadRender.Start();
		
		visualization.Run();
	}
	
	
	
	/**
	* Request to reset the current cellular automata space to the genesys state.
	*/
	public static void RequestResetCa()
	{
		// Only one request may be pending; further open or reset calls are ignored until the
		// calculation thread clears the flag. Without a valid automaton there is nothing to reset,
		// so only the renderer and goFlag are restarted.
		if(!requestResetCaFlag && !requestOpenCaFlag)
		{
			if(cellularAutomatIsValid)
			{
				// StopApplication runs before the flag is set, so the loop stops starting cycles
				// and frames are discarded instead of enqueued while the request waits.
				StopApplication();
				requestResetCaFlag = true;
				frameBuffer.WakeUp();
			}
			else
			{
				StartApplication();
			}			
		}
	}
	/**
	* Reset the current cellular automata space to the genesys state.
	*/
	public static void ResetCa()
	{
		frameBuffer.ClearBuffer();
		StartApplication();
		tableTree.InitialStates(initialStates);
		requestResetCaFlag = false;
		runCalculationThread = true;
		renderer.ShowNewFrame();
	}
	
	/**
	* Request to open another cellular automata.
	*/
	public static void RequestOpenCa(string path)
	{
		
		if(!requestResetCaFlag && !requestOpenCaFlag)
		{
			StopApplication();
			cellularAutomatPath = path;
			requestOpenCaFlag = true;
			frameBuffer.WakeUp();
		}
	}
	/**
	* Open a new cellular automata.
	*/
	public static void OpenCa()
	{
		//reset Framebuffer from old values
		frameBuffer.ClearBuffer();
		initialStates.Clear();
		//propertyReader
		ArrayList ruleSet = null;
		bool[] neighborhoodMask = new bool[26];
		int cubeLenght = 0;
		ArrayList usedColors = new ArrayList();
		ArrayList parserErrors = new ArrayList();
		ArrayList parserErrorsLines = new ArrayList();
		bool parseSuccess = false;
		
		parseSuccess = propertyReader.ReadPropertyFile(cellularAutomatPath, out initialStates, 
			out ruleSet, ref neighborhoodMask, ref cellularAutomatName,
			ref cubeLenght, ref usedColors, ref parserErrorsLines, ref parserErrors);
		
		if(parseSuccess)
		{
			// Order matters: rules, tree and colours are set up before StartApplication re-enables
			// frame enqueuing, and InitialStates runs only after the renderer knows the cube
			// length.
			cellularAutomata.AddRuleset2CA(ruleSet);
			tableTree.SetupTree(cubeLenght, neighborhoodMask);
			dataPreparation.FirstInitializePointArray(cubeLenght, usedColors);
			StartApplication();
			renderer.cubeLenght = cubeLenght;
			renderer.InitializeLifeCube();
			tableTree.InitialStates(initialStates);
			runCalculationThread = true;
			//render first state
			renderer.ShowNewFrame();
			cellularAutomatIsValid = true;
		}
		else
		{
			cellularAutomatIsValid = false;
			string errors = "";
			foreach(string s in parserErrors)
			{
				errors = errors + s + "\r\n";
			}
			errors+="\r\n\r\n";
			foreach(string s in parserErrorsLines)
			{
				errors = errors + s + "\r\n";
			}
			// Shown on the calculation thread, which blocks here until the box is closed; the text
			// lists the messages, a blank gap, then the reported lines.
			MessageBox.Show(errors,"Parsing Exception",MessageBoxButtons.OK,MessageBoxIcon.Error);
		}
		// Cleared on both paths, so after a parse failure another file can still be opened.
		requestOpenCaFlag = false;
	}
	
	/**
	* Process flag for showing the Life cube.
	*/
	public static void ShowLifeCube()
	{
		
		if(renderer.drawLifeCubeFlag == true)
		{
			renderer.drawLifeCubeFlag = false;	
		}
		else
		{
			renderer.drawLifeCubeFlag = true;
		}
	}
	
	/**
	* Request a new frame to render.
	*/
	private static void ElapsedTimerEvent(object sender, ElapsedEventArgs arg)
	{
		// Stopping first keeps Elapsed from firing again while ShowNewFrame runs on the timer's
		// pool thread, so the interval counts from when the frame was requested. It starts again
		// only while playing, so a pause, step, reset or open during ShowNewFrame holds.
		intervalTimer.Stop();
		renderer.ShowNewFrame();
		lock(intervalTimer)
		{
			if(playing) intervalTimer.Start();
		}
	}
	
	/**
	* Thread method to execute a new cycle.
	*/
	public static void CalculationThread()
	{
		Thread.Sleep(1000);
		while(goCalculationThread)
		{
			if(runCalculationThread)
			{
				// StartCycle's result decides whether the next iteration computes again; false
				// leaves the automaton idle until StartApplication, a reset or an open sets it
				// again.
				runCalculationThread = tableTree.StartCycle();
			}
			else
			{
				Thread.Sleep(100);
			}
			// Requests are handled between cycles, so an open or reset waits for a running
			// StartCycle to return.
			if(requestOpenCaFlag)
			{
				OpenCa();
			}
			if(requestResetCaFlag)
			{
				ResetCa();
			}
		}
	}
	
	public static void RenderThread()
	{
		Thread.Sleep(1000);
		while(goRenderThread)
		{
			if(visualization.mainWindow.Created)
			{
				// Limits redrawing to roughly one FullRender per 30 ms once the main window
				// exists.
				Thread.Sleep(30);
				visualization.FullRender();
			}
		}
	}
	
	
	
	public static void InitializeInputWithThread()
	{
		mouseDevice = new Device(SystemGuid.Mouse);
		// Background plus NonExclusive: mouse data arrives even without focus, and other
		// applications keep the mouse.
		mouseDevice.SetCooperativeLevel(visualization, CooperativeLevelFlags.Background | CooperativeLevelFlags.NonExclusive);
		// Relative mode: X and Y are movement since the previous read, not screen positions.
		mouseDevice.Properties.AxisModeAbsolute = false;
		
		// Create an event so we can be notified of mouse events
		deviceUpdated = new AutoResetEvent(false);
		appShutdown = new ManualResetEvent(false);
		mouseDevice.SetEventNotification(deviceUpdated);
        
		// Create the mouse thread
		threadMouse = new Thread(new ThreadStart(MouseThread));
        // Background threads do not keep the process alive; MouseThread rechecks goMouseThread
        // only after WaitAny returns.
        threadMouse.IsBackground = true;
        threadMouse.Start();
        
		// Start getting input from the devices
		mouseDevice.Acquire();
	}
	
	/**
	* Manage mouse interaction with the ca space.
	*/
	static void MouseThread()
	{
		// Create a wait handle containing the event, for later use
		WaitHandle[] waitHandles = { deviceUpdated, appShutdown };
		while(goMouseThread)
		{
			int h = WaitHandle.WaitAny(waitHandles);

			if (h == 0) // Device was updated
			{
				MouseState mouseState = mouseDevice.CurrentMouseState;
				byte[] mouseButtons = mouseState.GetMouseButtons();
				// DirectInput sets the high bit 0x80 for a pressed button; deltas reach the
				// renderer only while the second button is held.
				if(mouseButtons[1] == 0x80)
				{
					renderer.mouseValues[0] = mouseState.X;
					renderer.mouseValues[1] = mouseState.Y;               
				}
			}
			else if (h == 1) // Our app is shutting down
				break;
		}
	}
	
	/**
	* Process flag to take a screenshot.
	*/
	public static void TakeSnapshot()
	{
		renderer.takeSnapshot = true;
	}
	
	/**
	* Change the update intervall from the console.
	*/
	public static void SetUpdateIntervalConsole(int direction)
	{
		// Direction 0 shortens the interval by 500 ms, 1 lengthens it; the slider shows
		// interval/500, e.g. 2000 → 1500 ms, slider 3. At 500 ms or less it drops to the 100 ms
		// floor, slider 0.
		if(direction == 0)
		{
			if(intervalTimer.Interval <= 500)
			{
				intervalTimer.Interval = 100;
				visualization.interval.Value = 0;
			}
			else
			{
				intervalTimer.Interval = intervalTimer.Interval - 500;
				visualization.interval.Value = (int)intervalTimer.Interval/500;
			}
		}
		else if(direction == 1)
		{
			if(intervalTimer.Interval >= 10000)
			{
				intervalTimer.Interval = 10000;
				visualization.interval.Value = 20;
			}
			else
			{
				intervalTimer.Interval = intervalTimer.Interval + 500;
				visualization.interval.Value = (int)(intervalTimer.Interval)/500;
			}
		}
					
	}
		
	/**
	* Change the update intervall from the GUI.
	*/
	public static void SetUpdateIntervalGui(int updateInterval)
	{
		if(updateInterval == 0)
		{
			//unlimited
			intervalTimer.Interval = 100;
		}
		else 
		{
			// Each slider step is 500 ms: value 4 gives 2000 ms, the startup interval.
			intervalTimer.Interval = updateInterval * 500;
		}
	}
	
	/**
	* Start the application.
	*/
	public static void StartApplication()
	{
		dataPreparation.goFlag = true;
		if(cellularAutomatIsValid)
		{
			runCalculationThread = true;
		}
		StartRenderer();
	}
	/**
	* Stop the application.
	*/
	public static void StopApplication()
	{
		runCalculationThread = false;
		dataPreparation.goFlag = false;
		PauseCa();
		StopRenderer();
		// Waits 100 ms, the idle period of the calculation loop, before the caller continues.
		Thread.Sleep(100);
	}
	
	public static void StartVisualization()
	{
		StartRenderer();
	}
	public static void StopVisualization()
	{
		PauseCa();
		StopRenderer();
	}
	/**
	* Start the renderer.
	*/
	public static void StartRenderer()
	{
		visualization.ready = true;
	}
	
	/**
	* Stop the renderer.
	*/
	public static void StopRenderer()
	{
		visualization.ready = false;
	}
	
	/**
	* Pause.
	*/
	public static void PauseCa()
	{
		lock(intervalTimer)
		{
			playing = false;
			intervalTimer.Stop();
		}
	}
	/**
	* Resume from pause.
	*/
	public static void PlayCa()
	{
		// The immediate ShowNewFrame avoids waiting a full interval for the first frame.
		if(!requestResetCaFlag && !requestOpenCaFlag)
		{
			renderer.ShowNewFrame();
			playing = true;
			intervalTimer.Start();
		}
	}
	/**
	* Process only one turn, then pause.
	*/
	public static void StepCa()
	{
		if(!requestResetCaFlag && !requestOpenCaFlag)
		{
			// The timer is stopped first so exactly one frame is requested.
			PauseCa();
			renderer.ShowNewFrame();
		}
	}
	/**
	* End the games.
	*/
	public static void CloseApplication()
	{
		StopApplication();
		dataPreparation.goFlag = false;
		// Each loop exits at its next check of its flag.
		goCalculationThread = false;
		goRenderThread = false;
		goMouseThread = false;
	}
	
}
