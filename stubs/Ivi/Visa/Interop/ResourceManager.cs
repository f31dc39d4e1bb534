// Stand-in for the resource manager of the VISA COM library (Ivi.Visa.Interop): opens a session
// of the stand-in for the resource name it is given.
using Agilent.TMFrameworkInternal.InstrumentIO;

namespace Ivi.Visa.Interop
{
	public class ResourceManager : IResourceManager3
	{
		public IMessage Open(string resourceName, AccessMode mode, int openTimeout, string optionString)
		{
			VisaResourceName name = VisaResourceName.TryParse(resourceName);
			if (name == null) throw VisaSession.Error(VisaStatus.ErrorInvalidResourceName);
			string expandedName = name.UnaliasedExpandedResourceName;

			VisaSession session;
			if (name.ResourceType != VisaResourceType.Instr)
			{
				throw VisaSession.Error(VisaStatus.ErrorResourceNotFound);
			}
			switch (name.InterfaceType)
			{
				case VisaInterfaceType.Asrl:
					session = new SerialSession(expandedName);
					break;
				case VisaInterfaceType.Gpib:
				case VisaInterfaceType.TcpIp:
				case VisaInterfaceType.Usb:
					session = new InstrSession(expandedName, name.InterfaceType);
					break;
				default:
					throw VisaSession.Error(VisaStatus.ErrorResourceNotFound);
			}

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
