// Stand-in for an INSTR session of the VISA COM library (Ivi.Visa.Interop): a message-based
// session on the loopback instrument behind its resource name.
using Agilent.TMFrameworkInternal.InstrumentIO;

namespace Ivi.Visa.Interop
{
	internal class InstrSession : VisaSession
	{
		protected readonly LoopbackInstrument m_instrument;

		internal InstrSession(string resourceName, VisaInterfaceType interfaceType)
			: base(resourceName, interfaceType)
		{
			m_instrument = LoopbackInstrument.For(resourceName);
		}

		/// <summary>
		/// Whether a write can end its message with END; a serial link has none.
		/// </summary>
		protected virtual bool CarriesEnd { get { return true; } }

		/// <summary>
		/// Whether a read stops at the termination character.
		/// </summary>
		protected virtual bool ReadEndsAtTermChar { get { return m_termCharEnabled; } }

		public override int Write(ref byte[] buffer, int count)
		{
			m_instrument.Receive(buffer, count, m_sendEnd && CarriesEnd);
			m_lastStatus = 0;
			return count;
		}

		public override byte[] Read(int count)
		{
			int status;
			byte[] data = m_instrument.Take(count, ReadEndsAtTermChar ? m_termChar : -1, Timeout, out status);
			if (data == null) throw Fail(VisaStatus.ErrorTimeout);
			m_lastStatus = status;
			return data;
		}

		public override void AssertTrigger(TriggerProtocol protocol)
		{
			m_instrument.Trigger();
			m_lastStatus = 0;
		}

		public override void Clear()
		{
			m_instrument.Clear();
			m_lastStatus = 0;
		}

		public override short ReadSTB()
		{
			m_lastStatus = 0;
			return m_instrument.ReadStatusByte();
		}
	}
}
