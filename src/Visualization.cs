using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

/**
* The main window: it holds the Direct3D device, the menu and the update interval slider,
* and passes the user's keys on to the controller and the renderer.
*/
public class Visualization : Form
{
	public Device device;
	public GraphicsFont drawingFontSmall;
	public TrackBar interval;
	public bool ready = false;
	public Form mainWindow;
	private Renderer renderer;
	/// <summary>
	/// The camera keys, which move it while they are down.
	/// </summary>
	private static readonly Keys[] heldKeys = { Keys.W, Keys.S, Keys.A, Keys.D, Keys.Q, Keys.E };
	
	public Visualization()
	{
		mainWindow = this;
		Text = "Cellular Automat 3D";
		ClientSize = new Size(800, 600);
		KeyPreview = true;
		
		MenuItem open = new MenuItem("&Open...", new EventHandler(OpenClick));
		MenuItem about = new MenuItem("&About", new EventHandler(AboutClick));
		Menu = new MainMenu(new MenuItem[] { new MenuItem("&File", new MenuItem[] { open }), new MenuItem("&Help", new MenuItem[] { about }) });
		
		// Slider value = interval / 500 ms, 0 meaning 100 ms; 4 is the timer's 2000 ms start.
		interval = new TrackBar();
		interval.Minimum = 0;
		interval.Maximum = 20;
		interval.Value = 4;
		interval.Dock = DockStyle.Bottom;
		interval.TabStop = false;
		interval.Scroll += new EventHandler(IntervalScroll);
		Controls.Add(interval);
	}
	
	public void SetRefs(Renderer renderer)
	{
		this.renderer = renderer;
	}
	
	/**
	* Create the device, the projection and the font, then the renderer's environment.
	*/
	public void CreateGraphicsSample()
	{
		PresentParameters presentParams = new PresentParameters();
		presentParams.Windowed = true;
		presentParams.SwapEffect = SwapEffect.Discard;
		presentParams.EnableAutoDepthStencil = true;
		presentParams.AutoDepthStencilFormat = DepthFormat.D16;
		// The calculation thread creates buffers while the render thread draws.
		device = new Device(0, DeviceType.Hardware, this, CreateFlags.SoftwareVertexProcessing | CreateFlags.MultiThreaded, presentParams);
		device.Transform.Projection = Matrix.PerspectiveFovLH((float)Math.PI / 4, (float)ClientSize.Width / ClientSize.Height, 1.0f, 3000.0f);
		device.RenderState.Lighting = false;
		
		drawingFontSmall = new GraphicsFont("Arial", FontStyle.Bold);
		drawingFontSmall.InitializeDeviceObjects(device);
		
		renderer.InitializeEnvironment();
		ready = true;
	}
	
	public void Run()
	{
		Application.Run(this);
	}
	
	public void FullRender()
	{
		if(ready)
		{
			renderer.Render();
			device.Present();
		}
	}
	
	protected override void OnClosed(EventArgs e)
	{
		Controller.CloseApplication();
		base.OnClosed(e);
	}
	
	private void OpenClick(object sender, EventArgs e)
	{
		OpenFileDialog dialog = new OpenFileDialog();
		dialog.InitialDirectory = Path.Combine(Application.StartupPath, "Presets");
		dialog.Filter = "Presets (*.xml)|*.xml";
		if(dialog.ShowDialog(this) == DialogResult.OK)
		{
			Controller.RequestOpenCa(dialog.FileName);
		}
		// Mono leaves the keyboard with no window once a dialog closes.
		Focus();
	}
	
	private void AboutClick(object sender, EventArgs e)
	{
		new About().ShowDialog(this);
		Focus();
	}
	
	private void IntervalScroll(object sender, EventArgs e)
	{
		Controller.SetUpdateIntervalGui(interval.Value);
	}
	
	protected override void OnKeyDown(KeyEventArgs e)
	{
		base.OnKeyDown(e);
		if(Array.IndexOf(heldKeys, e.KeyCode) >= 0)
			renderer.keyValues[(int)e.KeyCode] = 1;
		switch(e.KeyCode)
		{
			case Keys.Escape: Close(); break;
			case Keys.Y: Controller.RequestResetCa(); break;
			case Keys.X: Controller.PlayCa(); break;
			case Keys.C: Controller.StepCa(); break;
			case Keys.V: Controller.PauseCa(); break;
			case Keys.Add: case Keys.Oemplus: Controller.SetUpdateIntervalConsole(1); break;
			case Keys.Subtract: case Keys.OemMinus: Controller.SetUpdateIntervalConsole(0); break;
			case Keys.R: renderer.ResetCamera(); break;
			case Keys.D2: case Keys.NumPad2: Controller.TakeSnapshot(); break;
			case Keys.F: ToggleFullscreen(); break;
			case Keys.Z: Controller.ShowLifeCube(); break;
			case Keys.T: renderer.drawRoomFlag = !renderer.drawRoomFlag; break;
			case Keys.G: renderer.drawAxisLinesFlag = !renderer.drawAxisLinesFlag; break;
			case Keys.F1: renderer.shouldDrawHelp = !renderer.shouldDrawHelp; break;
		}
	}
	
	protected override void OnKeyUp(KeyEventArgs e)
	{
		base.OnKeyUp(e);
		if(Array.IndexOf(heldKeys, e.KeyCode) >= 0)
			renderer.keyValues[(int)e.KeyCode] = 0;
	}
	
	/**
	* Fullscreen fills the screen with the window, without its border; the second press brings
	* the window back.
	*/
	private void ToggleFullscreen()
	{
		bool fullscreen = FormBorderStyle != FormBorderStyle.None;
		FormBorderStyle = fullscreen ? FormBorderStyle.None : FormBorderStyle.Sizable;
		WindowState = fullscreen ? FormWindowState.Maximized : FormWindowState.Normal;
	}
}
