// Stand-in for a serial (ASRL INSTR) session of the VISA COM library (Ivi.Visa.Interop): a serial
// link to the loopback instrument, with no END and no trigger line. The port's settings are kept
// and read back; its lines follow a loopback plug.
using Agilent.TMFrameworkInternal.InstrumentIO;

namespace Ivi.Visa.Interop
{
	internal sealed class SerialSession : InstrSession, ISerial
	{
		private int m_baudRate = 9600;
		private short m_dataBits = 8;
		private SerialParity m_parity = SerialParity.ASRL_PAR_NONE;
		private SerialStopBits m_stopBits = SerialStopBits.ASRL_STOP_ONE;
		private SerialFlowControl m_flowControl = SerialFlowControl.ASRL_FLOW_NONE;
		private SerialEndConst m_endIn = SerialEndConst.END_TERMCHAR;
		private SerialEndConst m_endOut = SerialEndConst.END_NONE;
		private byte m_replacementCharacter;
		private byte m_xonCharacter = 0x11;
		private byte m_xoffCharacter = 0x13;
		private LineState m_dtrState = LineState.STATE_ASSERTED;
		private LineState m_rtsState = LineState.STATE_ASSERTED;

		internal SerialSession(string resourceName)
			: base(resourceName, VisaInterfaceType.Asrl)
		{
		}

		protected override bool CarriesEnd { get { return false; } }

		/// <summary>
		/// With no END on the link, a read stops at the termination character.
		/// </summary>
		protected override bool ReadEndsAtTermChar
		{
			get { return m_termCharEnabled || m_endIn == SerialEndConst.END_TERMCHAR; }
		}

		public override void AssertTrigger(TriggerProtocol protocol)
		{
			WriteTriggerCommand();
		}

		public int BytesAvailable { get { return m_instrument.BytesAvailable; } }
		public int BaudRate { get { return m_baudRate; } set { m_baudRate = value; } }
		public short DataBits { get { return m_dataBits; } set { m_dataBits = value; } }
		public SerialParity Parity { get { return m_parity; } set { m_parity = value; } }
		public SerialStopBits StopBits { get { return m_stopBits; } set { m_stopBits = value; } }
		public SerialFlowControl FlowControl { get { return m_flowControl; } set { m_flowControl = value; } }
		public SerialEndConst EndIn { get { return m_endIn; } set { m_endIn = value; } }
		public SerialEndConst EndOut { get { return m_endOut; } set { m_endOut = value; } }
		public byte ReplacementCharacter { get { return m_replacementCharacter; } set { m_replacementCharacter = value; } }
		public byte XONCharacter { get { return m_xonCharacter; } set { m_xonCharacter = value; } }
		public byte XOFFCharacter { get { return m_xoffCharacter; } set { m_xoffCharacter = value; } }

		// A loopback plug ties CTS to RTS, and DSR and DCD to DTR; RI stays unasserted.
		public LineState DataTerminalReadyState { get { return m_dtrState; } set { m_dtrState = value; } }
		public LineState RequestToSendState { get { return m_rtsState; } set { m_rtsState = value; } }
		public LineState ClearToSendState { get { return m_rtsState; } }
		public LineState DataSetReadyState { get { return m_dtrState; } }
		public LineState DataCarrierDetectState { get { return m_dtrState; } }
		public LineState RingIndicatorState { get { return LineState.STATE_UNASSERTED; } }

		/// <summary>
		/// The loopback link has no buffers of a fixed size, so there is nothing to resize.
		/// </summary>
		public void SetBufferSize(BufferMask mask, int size)
		{
		}

		/// <summary>
		/// Discarding the input buffer drops what the instrument sent and was not read; writes
		/// leave at once, so the output buffer is always empty.
		/// </summary>
		public void Flush(BufferMask mask, bool discard)
		{
			if (discard && (mask & BufferMask.IO_IN_BUF) != 0) m_instrument.DiscardOutput();
		}
	}
}
