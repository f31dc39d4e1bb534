/*
 * Describes the attributes kept for a discovered instrument: a base interface whose bus type and
 * number are read-only and whose name is settable, extended by GPIB, TCP/IP, USB and VXI variants
 * whose members are all settable.
 */
namespace Agilent.TMFrameworkInternal.InstrumentIO.Discovery
{
	public interface IInstrAttributes
	{
		VisaInterfaceType InterfaceType { get; }

		int InterfaceNumber { get; }

		string TulipInterfaceName { get; set; }
	}

	public interface IGpibInstrAttributes : IInstrAttributes
	{
		short PrimaryAddress { get; set; }

		short SecondaryAddress { get; set; }
	}

	public interface ITcpipInstrAttributes : IInstrAttributes
	{
		string IpAddress { get; set; }

		string HostName { get; set; }

		string DeviceName { get; set; }

		AgVisaInterfaceProtocol InterfaceProtocol { get; set; }

		VisaInterfaceType RemoteInterfaceType { get; set; }
	}

	public interface IUsbInstrAttributes : IInstrAttributes
	{
		bool Is4882Compliant { get; set; }

		int ManufacturerID { get; set; }

		string ManufacturerName { get; set; }

		int ModelCode { get; set; }

		string ModelName { get; set; }

		short UsbInterfaceNumber { get; set; }

		string UsbSerialNumber { get; set; }
	}

	public interface IVxiInstrAttributes : IInstrAttributes
	{
		short MainframeLogicalAddress { get; set; }

		short LogicalAddress { get; set; }

		short SlotNumber { get; set; }

		VisaVxiDeviceClass DeviceClass { get; set; }

		/// <summary>
		/// These have the same names and types as the USB ManufacturerName and ModelName, so a
		/// class implementing both interfaces can satisfy each pair with one property.
		/// </summary>
		string ManufacturerName { get; set; }

		string ModelName { get; set; }

		string ModelDescription { get; set; }
	}
}
