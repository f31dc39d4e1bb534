// Stand-in for a GPIB INSTR session of the VISA COM library (Ivi.Visa.Interop): the addresses come
// from the resource name, the REN line from the loopback instrument.
using Agilent.TMFrameworkInternal.InstrumentIO;

namespace Ivi.Visa.Interop
{
	internal sealed class GpibSession : InstrSession, IGpib
	{
		/// <summary>
		/// resourceName is expanded: "GPIBn::primary[::secondary]::INSTR".
		/// </summary>
		internal GpibSession(string resourceName)
			: base(resourceName, VisaInterfaceType.Gpib)
		{
		}

		public short HardwareInterfaceNumber { get { return BoardNumber(m_parts[0]); } }
		public short PrimaryAddress { get { return Number(m_parts[1]); } }
		public short SecondaryAddress { get { return m_parts.Length > 3 ? Number(m_parts[2]) : (short)-1; } }
		public LineState RENState { get { return m_instrument.RenState; } }
		public bool RepeatAddressingEnabled { get { return true; } }
		public bool UnaddressingEnabled { get { return false; } }

		public void ControlREN(RENControlConst mode)
		{
			m_instrument.ControlRen(mode);
		}
	}
}
