/*
 * Checks DirectIO's formatted and raw I/O by writing to a loopback instrument and reading the same
 * data back. It covers status polling, trigger and clear, text with and without termination
 * handling, numbers, lists, IEEE blocks and unbuffered bytes. Write buffering, culture and byte
 * order are switched mid-test to show each setting's effect on what reaches the instrument and
 * what comes back.
 */
using System;
using System.Globalization;
using System.Text;
using Agilent.TMFrameworkInternal.InstrumentIO;
using Xunit;

namespace InstrumentIO.Tests
{
	// Each test talks to its own loopback instrument, which gives back what it was sent.
	public class IOTests
	{
		[Fact]
		public void TriggersClearsAndPolls()
		{
			using (var io = new DirectIO("GPIB0::5::INSTR"))
			{
				io.Timeout = 100;
				io.WriteLine("*IDN?");
				// The first poll after a write returns 0x50 and a repeat returns 0x10, so a poll
				// changes the status byte.
				Assert.Equal(0x50, io.ReadStatusByte());
				Assert.Equal(0x10, io.ReadStatusByte());
				io.AssertTrigger();
				// Clear drops the unread reply: the status byte becomes 0, and a read times out
				// after the 100 ms set above.
				io.Clear();
				Assert.Equal(0, io.ReadStatusByte());
				Assert.Throws<VisaException>(() => io.Read());
			}
			using (var serial = new DirectIO("ASRL5::INSTR"))
			{
				serial.AssertTrigger();
				// A serial link has no trigger line, so the trigger is sent as text and echoed
				// back.
				Assert.Equal("*TRG", serial.Read());
			}
		}

		[Fact]
		public void WritesAndReadsText()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			// German culture writes 1.5 as 1,5, so the expected V 1.5 shows that numbers are
			// formatted independently of the current culture.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				using (var io = new DirectIO("GPIB0::6::INSTR"))
				{
					io.Timeout = 200;
					io.WriteLine("V {0}", 1.5);
					Assert.Equal("V 1.5", io.Read());
					io.WriteLine("A");
					// Read(false) keeps the trailing newline.
					Assert.Equal("A\n", io.Read(false));

					io.AutoFlush = false;
					io.Write("B");
					io.WriteLine();
					// With AutoFlush off nothing has reached the instrument yet, so a raw read
					// fails until FlushWrite sends B and the newline.
					Assert.Throws<VisaException>(() => io.UnbufferedRead(10));
					io.FlushWrite();
					Assert.Equal("B", io.Read());

					io.SetReadBufferSize(2);
					io.WriteLine("longer");
					// A 2-byte read buffer still yields the whole line, so Read gathers the reply
					// across several fills.
					Assert.Equal("longer", io.Read());
					Assert.Throws<ArgumentOutOfRangeException>(() => io.SetReadBufferSize(-1));
					Assert.Throws<ArgumentOutOfRangeException>(() => io.SetWriteBufferSize(-1));
				}
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void ReadTrimsTheTerminationCharacterOnlyWhileEnabled()
		{
			using (var io = new DirectIO("GPIB0::16::INSTR"))
			{
				io.TerminationCharacter = ';';
				io.Write("x;");
				// With the termination character disabled, the read ends at the GPIB END and keeps
				// the semicolon.
				Assert.Equal("x;", io.Read());
				io.TerminationCharacterEnabled = true;
				io.Write("y;\r\n");
				// Once enabled, the read stops at the semicolon and drops it.
				Assert.Equal("y", io.Read());
			}
		}

		[Fact]
		public void WritesAndReadsNumbers()
		{
			using (var io = new DirectIO("GPIB0::7::INSTR"))
			{
				io.WriteNumber(42);
				Assert.Equal(42, io.ReadNumberAsInt32());
				io.WriteNumber(-2.5);
				Assert.Equal(-2.5, io.ReadNumberAsDouble());
				io.WriteNumber((object)-2.5f);
				// A boxed float goes through the object overload; -2.5 is exact in binary, so it
				// compares equal as a double.
				Assert.Equal(-2.5, io.ReadNumber());

				io.WriteLine("abc");
				Assert.Throws<VisaException>(() => io.ReadNumber());
			}
		}

		[Fact]
		public void WritesAndReadsLists()
		{
			using (var io = new DirectIO("GPIB0::8::INSTR"))
			{
				io.ListSeparator = ";";
				io.WriteList(new[] { 1.5, -2, 3e-3 });
				Assert.Equal(new[] { 1.5, -2, 3e-3 }, io.ReadListAsDoubleArray());
				io.WriteList(new object[] { 7, "x" });
				// ReadList gives numbers back as doubles, so 7 returns as 7.0, while text returns
				// as strings.
				Assert.Equal(new object[] { 7.0, "x" }, io.ReadList());
			}
		}

		[Fact]
		public void WritesAndReadsIeeeBlocks()
		{
			int[] data = { 1, -2, 65536 };
			using (var io = new DirectIO("GPIB0::9::INSTR"))
			{
				io.WriteIeeeBlock(data);
				Assert.Equal(data, io.ReadIeeeBlockAsInt32Array());
				io.WriteIeeeBlock(data);
				byte[] wire = io.UnbufferedRead(100);
				// Three 4-byte integers make 12 bytes, so the header is #, then 2 (the digit count
				// of 12), then 12.
				Assert.Equal("#212", Encoding.ASCII.GetString(wire, 0, 4));
				// By default the first integer, 1, is sent most significant byte first.
				Assert.Equal(new byte[] { 0, 0, 0, 1 }, wire[4..8]);

				io.InstrumentByteOrder = InstrumentByteOrder.LittleEndian;
				io.WriteIeeeBlock(data);
				Assert.Equal(data, io.ReadIeeeBlockAsInt32Array());

				// Without seeking the block must come first; seeking skips to it.
				io.AutoFlush = false;
				io.Write("HDR ");
				io.WriteIeeeBlock(data);
				io.FlushWrite();
				// The test expects this failing read to leave the block for the seeking read that
				// follows.
				Assert.Throws<VisaException>(() => io.ReadIeeeBlockAsInt32Array());
				Assert.Equal(data, io.ReadIeeeBlockAsInt32Array(true));
			}
		}

		[Fact]
		public void WritesAndReadsRawBytes()
		{
			using (var io = new DirectIO("GPIB0::10::INSTR"))
			{
				// Offset 1 and count 3 send bytes 2, 3 and 4, and the return value is the count
				// sent.
				Assert.Equal(3, io.UnbufferedWrite(new byte[] { 1, 2, 3, 4, 5 }, 1, 3));
				Assert.Equal(new byte[] { 2, 3, 4 }, io.UnbufferedRead(10));
				// A count of 0 and a range past the end of the array give ArgumentException; a
				// negative offset gives ArgumentOutOfRangeException.
				Assert.Throws<ArgumentException>(() => io.UnbufferedWrite(new byte[] { 1 }, 1, 0));
				Assert.Throws<ArgumentException>(() => io.UnbufferedWrite(new byte[] { 1, 2 }, 1, 2));
				Assert.Throws<ArgumentOutOfRangeException>(() => io.UnbufferedWrite(new byte[] { 1 }, -1, 1));
			}
		}
	}
}
