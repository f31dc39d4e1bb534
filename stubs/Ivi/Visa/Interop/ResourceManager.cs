// Stand-in for the resource manager of the VISA COM library (Ivi.Visa.Interop): opens a session
// of the stand-in for the resource name it is given.
using Agilent.TMFrameworkInternal.InstrumentIO;

namespace Ivi.Visa.Interop
{
	/// <summary>
	/// Only SOCKET names and GPIB, ASRL, TCPIP or USB INSTR names open in this stub; VISA COM also
	/// opens other interfaces that its installed drivers provide.
	/// </summary>
	public class ResourceManager : IResourceManager3
	{
		public IMessage Open(string resourceName, AccessMode mode, int openTimeout, string optionString)
		{
			VisaResourceName name = VisaResourceName.TryParse(resourceName);
			if (name == null) throw VisaSession.Error(VisaStatus.ErrorInvalidResourceName);
			string expandedName = name.UnaliasedExpandedResourceName;

			VisaSession session;
			if (name.ResourceType == VisaResourceType.Socket) session = new SocketSession(expandedName, openTimeout);
			else if (name.ResourceType != VisaResourceType.Instr) throw VisaSession.Error(VisaStatus.ErrorResourceNotFound);
			else if (name.InterfaceType == VisaInterfaceType.Gpib) session = new GpibSession(expandedName);
			else if (name.InterfaceType == VisaInterfaceType.Asrl) session = new SerialSession(expandedName);
			else if (name.InterfaceType == VisaInterfaceType.TcpIp) session = new TcpipInstrSession(expandedName);
			else if (name.InterfaceType == VisaInterfaceType.Usb) session = new UsbSession(expandedName);
			else throw VisaSession.Error(VisaStatus.ErrorResourceNotFound);

			if (mode == AccessMode.EXCLUSIVE_LOCK)
			{
				try
				{
					session.LockRsrc(mode, openTimeout, null);
				}
				catch
				{
					session.Close();
					throw;
				}
			}
			return session;
		}
	}
}
