// Stand-in for Managed DirectX's DirectInput mouse (Microsoft.DirectX.DirectInput): it reports the
// real mouse, polled from Control.MousePosition and Control.MouseButtons, and sets the notification
// event when either changes.
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.DirectX.DirectInput
{
	[Flags] public enum CooperativeLevelFlags { NonExclusive = 2, Background = 8 }

	public static class SystemGuid
	{
		public static readonly Guid Mouse = new Guid("6f1d2b60-d5a0-11cf-bfc7-444553540000");
	}

	public class DeviceProperties
	{
		public bool AxisModeAbsolute;
	}

	public struct MouseState
	{
		public int X, Y;
		internal byte[] buttons;

		/// <summary>Index 0 left, 1 right, 2 middle; 0x80 while pressed.</summary>
		public byte[] GetMouseButtons() { return buttons; }
	}

	public class Device
	{
		public DeviceProperties Properties = new DeviceProperties();
		private WaitHandle notification;
		private Thread poller;
		private Point lastRead;
		private Point lastPolled;
		private MouseButtons lastButtons;

		public Device(Guid deviceGuid) { }

		/// <summary>
		/// The cooperative level is ignored in this stub, unlike DirectInput, which applies it.
		/// </summary>
		public void SetCooperativeLevel(Control parent, CooperativeLevelFlags flags) { }

		public void SetEventNotification(WaitHandle deviceEvent) { notification = deviceEvent; }

		public void Acquire()
		{
			lastRead = lastPolled = Control.MousePosition;
			lastButtons = Control.MouseButtons;
			poller = new Thread(Poll);
			poller.IsBackground = true;
			poller.Start();
		}

		private void Poll()
		{
			while (true)
			{
				Thread.Sleep(10);
				Point position = Control.MousePosition;
				MouseButtons buttons = Control.MouseButtons;
				if ((position != lastPolled || buttons != lastButtons) && notification is EventWaitHandle)
					((EventWaitHandle)notification).Set();
				lastPolled = position;
				lastButtons = buttons;
			}
		}

		/// <summary>Relative axes give the movement since the previous read.</summary>
		public MouseState CurrentMouseState
		{
			get
			{
				Point position = Control.MousePosition;
				MouseButtons buttons = Control.MouseButtons;
				MouseState state = new MouseState();
				// Relative values here are the change of the cursor position, which stops at the
				// screen edge, unlike DirectInput, which reports the mouse's own movement.
				state.X = Properties.AxisModeAbsolute ? position.X : position.X - lastRead.X;
				state.Y = Properties.AxisModeAbsolute ? position.Y : position.Y - lastRead.Y;
				lastRead = position;
				state.buttons = new byte[] {
					(byte)((buttons & MouseButtons.Left) != 0 ? 0x80 : 0),
					(byte)((buttons & MouseButtons.Right) != 0 ? 0x80 : 0),
					(byte)((buttons & MouseButtons.Middle) != 0 ? 0x80 : 0) };
				return state;
			}
		}
	}
}
