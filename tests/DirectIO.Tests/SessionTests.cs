/*
 * Checks how DirectIO opens, closes and locks sessions, and how VisaResourceName parses, expands
 * and rejects names. Names are parsed case-insensitively and expanded with defaults such as board
 * 0 and class INSTR; DirectIO rejects names that parse but name no supported resource. Locks are
 * exclusive per resource name, wait up to a timeout, and end when their session closes. VISA
 * failures reach the caller as VisaException, with the status in HResult and LastStatus.
 */
using System;
using Agilent.TMFrameworkInternal.InstrumentIO;
using Xunit;

namespace InstrumentIO.Tests
{
	// Each test opens its own resource names: the stand-in's loopback instruments and locks are
	// shared by name across the process.
	public class SessionTests
	{
		[Fact]
		public void OpensAndClosesASession()
		{
			var io = new DirectIO("gpib0::22");
			// The lower-case short name comes back in canonical form: upper case, with the class
			// INSTR added.
			Assert.Equal("GPIB0::22::INSTR", io.Address);
			io.Close();
			// After Close, members throw an ObjectDisposedException that names DirectIO, and a
			// second Close is allowed.
			var disposed = Assert.Throws<ObjectDisposedException>(() => io.Timeout);
			Assert.Contains("DirectIO", disposed.Message);
			io.Close();

			Assert.Throws<ArgumentNullException>(() => new DirectIO(null));
			var unrecognized = Assert.Throws<ArgumentException>(() => new DirectIO("nonsense"));
			Assert.Contains("'nonsense'", unrecognized.Message);
			// A name that parses but has an unsupported class blames the address parameter.
			var unsupported = Assert.Throws<ArgumentException>(() => new DirectIO("GPIB0::INTFC"));
			Assert.Equal("address", unsupported.ParamName);
		}

		[Fact]
		public void ChecksResourceNames()
		{
			foreach (string name in new[] { "GPIB0::1::INSTR", "ASRL1::INSTR", "USB0::1::2::S::INSTR", "TCPIP0::h::INSTR", "TCPIP0::h::5025::SOCKET" })
			{
				Assert.True(DirectIO.SupportsVisaResourceName(name), name);
			}
			// VXI and INTFC names parse but are unsupported, and x does not parse at all; each
			// gives false, not an exception.
			foreach (string name in new[] { "VXI0::1::INSTR", "GPIB0::INTFC", "x" })
			{
				Assert.False(DirectIO.SupportsVisaResourceName(name), name);
			}
			// This overload takes a name that is already parsed; usb with no board or class still
			// counts as a supported name.
			Assert.True(DirectIO.SupportsVisaResourceName(VisaResourceName.TryParse("usb::1::2::S")));
			Assert.Throws<ArgumentNullException>(() => DirectIO.SupportsVisaResourceName((string)null));
			Assert.Throws<ArgumentNullException>(() => DirectIO.SupportsVisaResourceName((VisaResourceName)null));
		}

		[Fact]
		public void ResourceNamesExpandToTheirCanonicalForm()
		{
			Assert.Equal("GPIB1::7::9::INSTR", VisaResourceName.TryParse("gpib1::7::9").UnaliasedExpandedResourceName);
			Assert.Equal("ASRL3::INSTR", VisaResourceName.TryParse("asrl3").UnaliasedExpandedResourceName);
			// Missing parts take defaults: board 0, TCPIP device name inst0 and USB interface 0.
			// The host keeps its case while the class is upper-cased.
			Assert.Equal("TCPIP0::Host::inst0::INSTR", VisaResourceName.TryParse("tcpip::Host").UnaliasedExpandedResourceName);
			Assert.Equal("USB0::0x0957::0x1755::MY1::0::INSTR", VisaResourceName.TryParse("USB::0x0957::0x1755::MY1::instr").UnaliasedExpandedResourceName);

			VisaResourceName socket = VisaResourceName.TryParse("TCPIP0::h::5025::socket");
			Assert.Equal(VisaResourceType.Socket, socket.ResourceType);
			Assert.Equal(VisaInterfaceType.TcpIp, socket.InterfaceType);
			Assert.Equal("", socket.Alias);
			// A GPIB-VXI backplane parses with its own interface type and expands to itself.
			VisaResourceName backplane = VisaResourceName.TryParse("GPIB-VXI2::BACKPLANE");
			Assert.Equal(VisaInterfaceType.GpibVxi, backplane.InterfaceType);
			Assert.Equal("GPIB-VXI2::BACKPLANE", backplane.UnaliasedExpandedResourceName);
		}

		[Fact]
		public void RejectsMalformedResourceNames()
		{
			// A part that is no number, a bad hex number, a bad board, an empty part, too few or
			// too many parts, and a class the interface does not have.
			foreach (string name in new[] { "GPIB0::x::INSTR", "GPIB0::0xZZ", "GPIBx::1", "TCPIP0::::INSTR", "USB0::1::2", "GPIB0::1::2::3::INSTR", "ASRL1::SOCKET", "TCPIP0::h::port::SOCKET" })
			{
				// TryParse reports a malformed name by returning null, not by throwing.
				Assert.Null(VisaResourceName.TryParse(name));
			}
		}

		[Fact]
		public void ReadsSessionAttributes()
		{
			using (var gpib = new DirectIO("GPIB0::3::INSTR"))
			using (var serial = new DirectIO("ASRL3::INSTR"))
			{
				Assert.Equal(VisaInterfaceType.Gpib, gpib.HardwareInterfaceType);
				Assert.Equal(VisaInterfaceType.Asrl, serial.HardwareInterfaceType);
				Assert.False(gpib.TerminationCharacterEnabled);
				// A serial session enables the termination character by default; a GPIB session
				// does not.
				Assert.True(serial.TerminationCharacterEnabled);
				Assert.Equal('\n', gpib.TerminationCharacter);
				gpib.Timeout = 500;
				Assert.Equal(500, gpib.Timeout);

				// A GPIB read ends at END, a serial read at the termination character.
				gpib.WriteLine("x");
				gpib.Read();
				Assert.Equal((VisaStatus)0, gpib.LastStatus);
				serial.WriteLine("x");
				serial.Read();
				Assert.Equal(VisaStatus.SuccessTerminationChar, serial.LastStatus);
			}
		}

		[Fact]
		public void LocksTheInstrument()
		{
			using (var a = new DirectIO("GPIB0::4::INSTR", true))
			using (var b = new DirectIO("GPIB0::4::INSTR"))
			{
				Assert.True(a.Locked);
				Assert.False(b.Locked);
				// b waits at most 100 ms before failing, and the VISA status becomes the HResult.
				var locked = Assert.Throws<VisaException>(() => b.Lock(100));
				Assert.Equal((int)VisaStatus.ErrorResourceLocked, locked.HResult);
				a.Unlock();
				// Once a unlocks, b takes the lock without waiting.
				b.Lock();
				Assert.True(b.Locked);
				// a no longer holds the lock, so unlocking fails.
				var notLocked = Assert.Throws<VisaException>(() => a.Unlock());
				Assert.Equal((int)VisaStatus.ErrorSessionNotLocked, notLocked.HResult);

				// Opening locked waits for the lock, and closing gives it up.
				Assert.Throws<VisaException>(() => new DirectIO("GPIB0::4::INSTR", true, 100));
				// Closing b gives up its lock, so a can take it within 100 ms.
				b.Close();
				a.Lock(100);
			}
		}

		[Fact]
		public void VisaErrorsReachTheCaller()
		{
			using (var io = new DirectIO("GPIB0::12::INSTR"))
			{
				io.Timeout = 100;
				// Nothing was written, so the read waits out the 100 ms timeout and fails;
				// LastStatus keeps the failing status.
				var timeout = Assert.Throws<VisaException>(() => io.Read());
				Assert.Equal((int)VisaStatus.ErrorTimeout, timeout.HResult);
				Assert.Equal(VisaStatus.ErrorTimeout, io.LastStatus);
			}
		}
	}
}
