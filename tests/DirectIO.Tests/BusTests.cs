/*
 * Exercises DirectIO's per-interface views and its service-request event against the stub's
 * loopback instruments, and its socket view against a TCP echo server that the test runs itself.
 * Each test opens its own resource name and checks three things: the attributes parsed from that
 * name, the line states the loopback derives from one another, and that views for other interfaces
 * are null. Service requests are checked for arrival, for the thread they arrive on, for
 * marshaling through a synchronizing object, and for stopping once the handler is removed.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Agilent.TMFrameworkInternal.InstrumentIO;
using Xunit;

namespace InstrumentIO.Tests
{
	public class BusTests
	{
		/// <summary>
		/// Marshals as a UI thread's synchronizing object would, counting the calls.
		/// </summary>
		private sealed class CountingSynchronizer : ISynchronizeInvoke
		{
			public int Invokes;
			/// <summary>
			/// Always true, so DirectIO is expected to deliver each service request through Invoke,
			/// which runs the handler at once on the calling thread and counts the call.
			/// </summary>
			public bool InvokeRequired { get { return true; } }
			public object Invoke(Delegate method, object[] args) { Invokes++; return method.DynamicInvoke(args); }
			/// <summary>
			/// BeginInvoke and EndInvoke throw, so only the synchronous Invoke path is meant to be
			/// used.
			/// </summary>
			public IAsyncResult BeginInvoke(Delegate method, object[] args) { throw new NotSupportedException(); }
			public object EndInvoke(IAsyncResult result) { throw new NotSupportedException(); }
		}

		[Fact]
		public void CallsServiceRequestHandlers()
		{
			using (var io = new DirectIO("GPIB0::11::INSTR"))
			{
				var called = new SemaphoreSlim(0);
				short statusByte = 0;
				Thread handlerThread = null;
				ServiceRequestEventHandler handler = (sender, e) =>
				{
					statusByte = e.StatusByte;
					handlerThread = Thread.CurrentThread;
					called.Release();
				};
				io.ServiceRequest += handler;
				io.WriteLine("x");
				Assert.True(called.Wait(2000));
				// The second wait shows that one write raises one service request, not a stream of
				// them.
				Assert.False(called.Wait(200));
				Assert.Equal(0x50, statusByte);
				// Without a synchronizing object the handler runs on a thread other than the
				// test's.
				Assert.NotSame(Thread.CurrentThread, handlerThread);

				var synchronizer = new CountingSynchronizer();
				io.SynchronizingObject = synchronizer;
				io.WriteLine("y");
				Assert.True(called.Wait(2000));
				// The request raised by writing y went through the synchronizer exactly once.
				Assert.Equal(1, synchronizer.Invokes);

				io.ServiceRequest -= handler;
				io.WriteLine("z");
				// After the handler is removed, no call arrives within 300 ms.
				Assert.False(called.Wait(300));
			}
		}

		[Fact]
		public void ReadsAndDrivesTheGpibBus()
		{
			// Board 1, primary address 7 and secondary address 9 all come from the parts of the
			// name.
			using (var io = new DirectIO("GPIB1::7::9::INSTR"))
			{
				DirectIO.GpibInstr gpib = io.Gpib;
				Assert.Equal(1, gpib.HardwareInterfaceNumber);
				Assert.Equal(7, gpib.PrimaryAddress);
				Assert.Equal(9, gpib.SecondaryAddress);
				Assert.True(gpib.RepeatAddressing);
				Assert.False(gpib.Unaddressing);
				gpib.ControlRen(VisaRenControl.Deassert);
				Assert.Equal(VisaLineState.Unasserted, gpib.RenState);
				// Local lockout asserts REN again after it was deasserted.
				gpib.SendLocalLockout();
				Assert.Equal(VisaLineState.Asserted, gpib.RenState);
				Assert.Null(io.Serial);
				Assert.Null(io.Usb);
			}
			using (var io = new DirectIO("GPIB0::13"))
			{
				// A name without a secondary address reports -1.
				Assert.Equal(-1, io.Gpib.SecondaryAddress);
			}
		}

		[Fact]
		public void SetsUpTheSerialPort()
		{
			using (var io = new DirectIO("ASRL14::INSTR"))
			{
				DirectIO.SerialInstr serial = io.Serial;
				Assert.Null(io.Gpib);
				// These defaults match the serial stub's fields: 9600 baud, and input ending at
				// the termination character.
				Assert.Equal(9600, serial.BaudRate);
				Assert.Equal(VisaSerialEnd.TermChar, serial.EndIn);
				serial.BaudRate = 19200;
				serial.DataBits = 7;
				serial.Parity = VisaSerialParity.Even;
				serial.StopBits = VisaSerialStopBits.Two;
				serial.FlowControl = VisaSerialFlowControlModes.RtsCtsAndXonXoff;
				serial.EndOut = VisaSerialEnd.TermChar;
				serial.XonCharacter = 'a';
				serial.XoffCharacter = 'b';
				serial.ReplacementCharacter = '?';
				Assert.Equal(19200, serial.BaudRate);
				Assert.Equal(7, serial.DataBits);
				Assert.Equal(VisaSerialParity.Even, serial.Parity);
				Assert.Equal(VisaSerialStopBits.Two, serial.StopBits);
				Assert.Equal(VisaSerialFlowControlModes.RtsCtsAndXonXoff, serial.FlowControl);
				Assert.Equal(VisaSerialEnd.TermChar, serial.EndOut);
				Assert.Equal("ab?", "" + serial.XonCharacter + serial.XoffCharacter + serial.ReplacementCharacter);

				// The loopback plug ties DSR and DCD to DTR, so they follow it to unasserted. CTS
				// follows RTS, which stays asserted by default, and RI is never asserted.
				serial.DataTerminalReadyState = VisaLineState.Unasserted;
				Assert.Equal(VisaLineState.Unasserted, serial.DataSetReadyState);
				Assert.Equal(VisaLineState.Unasserted, serial.DataCarrierDetectState);
				Assert.Equal(VisaLineState.Asserted, serial.ClearToSendState);
				Assert.Equal(VisaLineState.Unasserted, serial.RingIndicatorState);

				// The loopback instrument holds the four bytes until they are read, so they count
				// as available until the input buffer is discarded.
				io.UnbufferedWrite(new byte[] { 1, 2, 3, 4 });
				Assert.Equal(4, serial.BytesAvailable);
				serial.Flush(VisaIoBuffers.In, true);
				Assert.Equal(0, serial.BytesAvailable);
				// The serial stub's SetBufferSize does nothing, so the test expects the negative
				// size to be rejected before the call reaches it.
				Assert.Throws<ArgumentOutOfRangeException>(() => serial.SetBufferSize(VisaIoBuffers.Both, -1));
			}
		}

		[Fact]
		public void ReadsTcpipInstrumentAttributes()
		{
			using (var io = new DirectIO("TCPIP0::localhost::inst1::INSTR"))
			{
				// The address comes from a DNS lookup that prefers an IPv4 address, so localhost
				// gives 127.0.0.1.
				Assert.Equal("127.0.0.1", io.Tcpip.IpAddress);
				Assert.Equal("localhost", io.Tcpip.HostName);
				Assert.Equal("inst1", io.Tcpip.DeviceName);
				Assert.Null(io.Socket);
			}
		}

		[Fact]
		public void TalksOverATcpipSocket()
		{
			// Port 0 lets the system pick a free port, which is then read back from the endpoint.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			var echo = new Thread(() =>
			{
				using (TcpClient client = listener.AcceptTcpClient())
				{
					NetworkStream stream = client.GetStream();
					byte[] buffer = new byte[256];
					// Echoes until the client closes the connection; Read then returns 0 and the
					// thread ends, which the Join below relies on.
					for (int count; (count = stream.Read(buffer, 0, buffer.Length)) > 0; ) stream.Write(buffer, 0, count);
				}
			});
			echo.Start();
			try
			{
				using (var io = new DirectIO("TCPIP0::127.0.0.1::" + port + "::SOCKET"))
				{
					// The socket session enables the termination character when it connects, so
					// each read ends at the echoed newline, which Read leaves out.
					Assert.True(io.TerminationCharacterEnabled);
					io.WriteLine("*IDN?");
					Assert.Equal("*IDN?", io.Read());
					// A socket has no trigger line, so the trigger goes out as the text *TRG and a
					// newline, which the server echoes back.
					io.AssertTrigger();
					Assert.Equal("*TRG", io.Read());

					DirectIO.TcpipSocket socket = io.Socket;
					// Port is a short, so a port above 32767 wraps (50000 reads back as -15536);
					// the unchecked cast keeps the comparison exact.
					Assert.Equal(unchecked((short)port), socket.Port);
					Assert.Equal("127.0.0.1", socket.IpAddress);
					socket.NoDelay = true;
					Assert.True(socket.NoDelay);
					Assert.Null(io.Tcpip);

					// A socket has neither a serial poll nor service requests.
					Assert.Throws<NotSupportedException>(() => io.ReadStatusByte());
					Assert.Throws<NotSupportedException>(() => io.ServiceRequest += delegate { });
				}
				// Disposing the session closed the socket, which ends the echo loop.
				Assert.True(echo.Join(2000));
			}
			finally
			{
				listener.Stop();
			}
		}

		[Fact]
		public void ReadsUsbInstrumentAttributes()
		{
			using (var io = new DirectIO("USB0::0x0957::0x1755::MY123::INSTR"))
			{
				DirectIO.UsbInstr usb = io.Usb;
				Assert.Equal(0x0957, usb.ManufacturerID);
				Assert.Equal(0x1755, usb.ModelCode);
				Assert.Equal("MY123", usb.UsbSerialNumber);
				// The name has no interface number, so expansion adds 0; the hardware interface
				// number 0 comes from USB0.
				Assert.Equal(0, usb.UsbInterfaceNumber);
				Assert.Equal(0, usb.HardwareInterfaceNumber);
				Assert.True(usb.Is4882Compliant);
				// Local lockout and go to local are only expected not to throw.
				usb.SendLocalLockout();
				usb.SendGoToLocal();
				Assert.Null(io.Gpib);
			}
		}
	}
}
