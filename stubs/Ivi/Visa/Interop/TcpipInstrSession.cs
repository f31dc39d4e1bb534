// Stand-in for a TCPIP INSTR session of the VISA COM library (Ivi.Visa.Interop): host and LAN
// device name come from the resource name, the host's IP address from DNS.
using Agilent.TMFrameworkInternal.InstrumentIO;

namespace Ivi.Visa.Interop
{
	internal sealed class TcpipInstrSession : InstrSession, ITcpipInstr
	{
		/// <summary>
		/// resourceName is expanded: "TCPIPn::host::device name::INSTR".
		/// </summary>
		internal TcpipInstrSession(string resourceName)
			: base(resourceName, VisaInterfaceType.TcpIp)
		{
		}

		public string Address { get { return HostAddress(m_parts[1]); } }
		public string HostName { get { return m_parts[1]; } }
		public string DeviceName { get { return m_parts[2]; } }
	}
}
