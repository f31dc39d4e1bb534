// Stand-in for the formatted I/O object of the VISA COM library (Ivi.Visa.Interop): buffered
// text, number, list and IEEE 488.2 definite-length block I/O over its IO session.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using Agilent.TMFrameworkInternal.InstrumentIO;

namespace Ivi.Visa.Interop
{
	public class FormattedIO488 : IFormattedIO488
	{
		private IMessage m_io;
		private bool m_bigEndian = true;
		private int m_writeBufferSize = 1000;
		private int m_readBufferSize = 1000;
		private readonly List<byte> m_writeBuffer = new List<byte>();

		/// <summary>
		/// Input read from IO and not yet taken, from m_readPos on; m_readEnd is the status of the
		/// read that gave it, which tells whether its last byte ended a message.
		/// </summary>
		private byte[] m_readBuffer = new byte[0];
		private int m_readPos;
		private int m_readEnd = (int)VisaStatus.SuccessMaxCount;

		public IMessage IO { get { return m_io; } set { m_io = value; } }

		public bool InstrumentBigEndian { get { return m_bigEndian; } set { m_bigEndian = value; } }

		public void SetBufferSize(BufferMask mask, int size)
		{
			if ((mask & BufferMask.IO_IN_BUF) != 0) m_readBufferSize = size;
			if ((mask & BufferMask.IO_OUT_BUF) != 0) m_writeBufferSize = size;
		}

		// Writes ////////////////////////////////////////////////////////////

		public void WriteString(string data, bool flushAndEND)
		{
			Append(Encoding.ASCII.GetBytes(data));
			if (flushAndEND) FlushWrite(true);
		}

		public void WriteNumber(object data, IEEEASCIIType type, bool flushAndEND)
		{
			WriteString(FormatNumber(data, type), flushAndEND);
		}

		public void WriteList(ref object data, IEEEASCIIType type, string listSeparator, bool flushAndEND)
		{
			List<string> items = new List<string>();
			foreach (object item in (Array)data) items.Add(FormatNumber(item, type));
			WriteString(string.Join(listSeparator, items), flushAndEND);
		}

		/// <summary>
		/// Writes command, then the elements of data as a definite-length block: '#', the count of
		/// length digits, the byte length, then the bytes in the instrument's byte order.
		/// </summary>
		public void WriteIEEEBlock(string command, object data, bool flushAndEND)
		{
			Array elements = (Array)data;
			byte[] bytes = new byte[Buffer.ByteLength(elements)];
			Buffer.BlockCopy(elements, 0, bytes, 0, bytes.Length);
			ToInstrumentOrder(bytes, Marshal.SizeOf(elements.GetType().GetElementType()));
			string length = bytes.Length.ToString(CultureInfo.InvariantCulture);
			Append(Encoding.ASCII.GetBytes(command + "#" + length.Length + length));
			Append(bytes);
			if (flushAndEND) FlushWrite(true);
		}

		/// <summary>
		/// Sends the buffered output, with END after it when sendEND is true.
		/// </summary>
		public void FlushWrite(bool sendEND)
		{
			if (m_writeBuffer.Count == 0) return;
			byte[] data = m_writeBuffer.ToArray();
			m_writeBuffer.Clear();
			bool sendEndEnabled = m_io.SendEndEnabled;
			m_io.SendEndEnabled = sendEND;
			try
			{
				m_io.Write(ref data, data.Length);
			}
			finally
			{
				m_io.SendEndEnabled = sendEndEnabled;
			}
		}

		/// <summary>
		/// Adds bytes to the output buffer; a full buffer is sent without END.
		/// </summary>
		private void Append(byte[] bytes)
		{
			foreach (byte b in bytes)
			{
				if (m_writeBuffer.Count >= Math.Max(m_writeBufferSize, 1)) FlushWrite(false);
				m_writeBuffer.Add(b);
			}
		}

		/// <summary>
		/// Integers plainly, reals in round-trip form, all in the invariant culture; R4 and R8
		/// convert the value first, Any formats it by its own type.
		/// </summary>
		private static string FormatNumber(object value, IEEEASCIIType type)
		{
			if (type == IEEEASCIIType.ASCIIType_R4) value = Convert.ToSingle(value, CultureInfo.InvariantCulture);
			else if (type == IEEEASCIIType.ASCIIType_R8) value = Convert.ToDouble(value, CultureInfo.InvariantCulture);
			if (value is float || value is double) return ((IFormattable)value).ToString("R", CultureInfo.InvariantCulture);
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		// Reads /////////////////////////////////////////////////////////////

		/// <summary>
		/// One message, up to and including its END byte or termination character.
		/// </summary>
		public string ReadString()
		{
			BeginRead();
			return ReadRest();
		}

		/// <summary>
		/// The next number of the message, as a double; flushToEND drops the rest of the message.
		/// </summary>
		public object ReadNumber(IEEEASCIIType type, bool flushToEND)
		{
			BeginRead();
			while (PeekByte(false) >= 0 && char.IsWhiteSpace((char)PeekByte(false))) m_readPos++;
			StringBuilder text = new StringBuilder();
			for (int b; (b = PeekByte(false)) >= 0 && "+-.0123456789eE".IndexOf((char)b) >= 0; m_readPos++)
			{
				text.Append((char)b);
			}
			double value = ParseNumber(text.ToString());
			if (flushToEND) ReadRest();
			return value;
		}

		/// <summary>
		/// The rest of the message split at listSeparator, as an array of the requested type; Any
		/// gives each item as a number where it is one, else as its text.
		/// </summary>
		public object ReadList(IEEEASCIIType type, string listSeparator)
		{
			BeginRead();
			string text = ReadRest().Trim();
			string[] items = text.Length == 0
				? new string[0]
				: Array.ConvertAll(text.Split(new string[] { listSeparator }, StringSplitOptions.None), item => item.Trim());
			switch (type)
			{
				case IEEEASCIIType.ASCIIType_UI1: return Array.ConvertAll(items, item => (byte)ParseNumber(item));
				case IEEEASCIIType.ASCIIType_I2: return Array.ConvertAll(items, item => (short)ParseNumber(item));
				case IEEEASCIIType.ASCIIType_I4: return Array.ConvertAll(items, item => (int)ParseNumber(item));
				case IEEEASCIIType.ASCIIType_R4: return Array.ConvertAll(items, item => (float)ParseNumber(item));
				case IEEEASCIIType.ASCIIType_R8: return Array.ConvertAll(items, item => ParseNumber(item));
				case IEEEASCIIType.ASCIIType_BSTR: return items;
				default:
					return Array.ConvertAll(items, item =>
					{
						double number;
						return double.TryParse(item, NumberStyles.Float, CultureInfo.InvariantCulture, out number)
							? (object)number : item;
					});
			}
		}

		/// <summary>
		/// Reads a definite-length block, skipping to its '#' when seekToBlock (else '#' must come
		/// first), and gives its elements in the instrument's byte order; flushToEND drops the
		/// rest of the message.
		/// </summary>
		public object ReadIEEEBlock(IEEEBinaryType type, bool seekToBlock, bool flushToEND)
		{
			BeginRead();
			int b = NextByte(false);
			while (seekToBlock && b >= 0 && b != '#') b = NextByte(false);
			if (b != '#') throw VisaSession.Error(VisaStatus.ErrorInvalidFormat);
			int digits = NextByte(false) - '0';
			if (digits < 1 || digits > 9) throw VisaSession.Error(VisaStatus.ErrorInvalidFormat);
			int length = 0;
			for (int i = 0; i < digits; i++)
			{
				int digit = NextByte(false) - '0';
				if (digit < 0 || digit > 9) throw VisaSession.Error(VisaStatus.ErrorInvalidFormat);
				length = length * 10 + digit;
			}

			Type elementType;
			switch (type)
			{
				case IEEEBinaryType.BinaryType_I2: elementType = typeof(short); break;
				case IEEEBinaryType.BinaryType_I4: elementType = typeof(int); break;
				case IEEEBinaryType.BinaryType_R4: elementType = typeof(float); break;
				case IEEEBinaryType.BinaryType_R8: elementType = typeof(double); break;
				default: elementType = typeof(byte); break;
			}
			int elementSize = Marshal.SizeOf(elementType);
			if (length % elementSize != 0) throw VisaSession.Error(VisaStatus.ErrorInvalidFormat);

			// The block's bytes may hold the termination character, so only END stops them.
			byte[] bytes = new byte[length];
			for (int i = 0; i < length; i++)
			{
				int next = NextByte(true);
				if (next < 0) throw VisaSession.Error(VisaStatus.ErrorInvalidFormat);
				bytes[i] = (byte)next;
			}
			ToInstrumentOrder(bytes, elementSize);
			Array elements = Array.CreateInstance(elementType, length / elementSize);
			Buffer.BlockCopy(bytes, 0, elements, 0, length);
			if (flushToEND) ReadRest();
			return elements;
		}

		/// <summary>
		/// Drops the buffered input.
		/// </summary>
		public void FlushRead()
		{
			m_readBuffer = new byte[0];
			m_readPos = 0;
			m_readEnd = (int)VisaStatus.SuccessMaxCount;
		}

		/// <summary>
		/// Starts a read: pending output goes out with END, and once the buffered input is used
		/// up the next byte starts a new message.
		/// </summary>
		private void BeginRead()
		{
			FlushWrite(true);
			if (m_readPos == m_readBuffer.Length) m_readEnd = (int)VisaStatus.SuccessMaxCount;
		}

		/// <summary>
		/// The next input byte, read from IO when the buffer is used up; -1 at the end of the
		/// message, which is END, or the termination character when not binary.
		/// </summary>
		private int PeekByte(bool binary)
		{
			if (m_readPos == m_readBuffer.Length)
			{
				if (m_readEnd == 0 || (m_readEnd == (int)VisaStatus.SuccessTerminationChar && !binary)) return -1;
				m_readBuffer = m_io.Read(Math.Max(m_readBufferSize, 1));
				m_readPos = 0;
				m_readEnd = m_io.LastStatus;
			}
			return m_readBuffer[m_readPos];
		}

		private int NextByte(bool binary)
		{
			int b = PeekByte(binary);
			if (b >= 0) m_readPos++;
			return b;
		}

		/// <summary>
		/// The rest of the current message as text.
		/// </summary>
		private string ReadRest()
		{
			StringBuilder text = new StringBuilder();
			for (int b; (b = NextByte(false)) >= 0; ) text.Append((char)b);
			return text.ToString();
		}

		private static double ParseNumber(string text)
		{
			double value;
			if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			{
				throw VisaSession.Error(VisaStatus.ErrorInvalidFormat);
			}
			return value;
		}

		/// <summary>
		/// Swaps each element's bytes where the instrument's byte order differs from this
		/// machine's; the same swap serves both directions.
		/// </summary>
		private void ToInstrumentOrder(byte[] bytes, int elementSize)
		{
			if (m_bigEndian != BitConverter.IsLittleEndian) return;
			for (int i = 0; i + elementSize <= bytes.Length; i += elementSize) Array.Reverse(bytes, i, elementSize);
		}
	}
}
