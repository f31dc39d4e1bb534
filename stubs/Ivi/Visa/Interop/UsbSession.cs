// Stand-in for a USB INSTR session of the VISA COM library (Ivi.Visa.Interop): the ids come from
// the resource name; the loopback instrument names itself and is IEEE 488.2 compliant.
using Agilent.TMFrameworkInternal.InstrumentIO;

namespace Ivi.Visa.Interop
{
	internal sealed class UsbSession : InstrSession, IUsb
	{
		/// <summary>
		/// resourceName is expanded: "USBn::manufacturer id::model code::serial::interface::INSTR".
		/// </summary>
		internal UsbSession(string resourceName)
			: base(resourceName, VisaInterfaceType.Usb)
		{
		}

		public short HardwareInterfaceNumber { get { return BoardNumber(m_parts[0]); } }
		public short ManufacturerID { get { return Number(m_parts[1]); } }
		public short ModelCode { get { return Number(m_parts[2]); } }
		public string UsbSerialNumber { get { return m_parts[3]; } }
		public short UsbInterfaceNumber { get { return Number(m_parts[4]); } }
		public string ManufacturerName { get { return "Stand-in loopback instruments"; } }
		public string ModelName { get { return "Loopback instrument"; } }
		public bool Is4882Compliant { get { return true; } }

		public void ControlREN(RENControlConst mode)
		{
			m_instrument.ControlRen(mode);
		}
	}
}
