/*
 * Exposes USB INSTR details of a DirectIO session, such as manufacturer and model codes and names,
 * interface numbers, serial number and 488.2 compliance. It also lets the caller drive
 * remote/local state with the same REN constants the GPIB wrapper uses. Every member checks that
 * the parent is not disposed, casts the parent's shared message object to IUsb, makes one COM
 * call, and has the parent convert a COMException into a VisaException when the HRESULT maps to a
 * VISA status. No value is cached, so each read goes to VISA.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

#pragma warning disable 0618
using InteropVisa = Ivi.Visa.Interop;
#pragma warning restore 0618

namespace Agilent.TMFrameworkInternal.InstrumentIO
{
	public sealed partial class DirectIO
	{
		/// <include file='DirectIO.UsbInstr.doc.xml' path='doc/class[@name="UsbInstr"]/*' />
		[SuppressMessage(
			"Microsoft.Naming",
			"CA1711:IdentifiersShouldNotHaveIncorrectSuffix",
			Justification="These classes are meant to be nested within the main DirectIO class.")]
		public sealed class UsbInstr
		{
			/// <summary>
			/// The owning session. The parent's Usb property returns this wrapper only when its
			/// message object implements IUsb, and it hands out a new wrapper on each access.
			/// </summary>
			private DirectIO m_parent;

			internal UsbInstr(DirectIO parent) { m_parent = parent; }


			/// <include file='DirectIO.UsbInstr.doc.xml' path='doc/method[@name="ControlRen(System.Int16)"]/*' />
			public void SendLocalLockout()
			{
				// Checked before the cast, so once Dispose has cleared the parent's message
				// object, a call here throws ObjectDisposedException rather than touching VISA.
				m_parent.VerifyNotDisposed();

				InteropVisa.IUsb usb_iMessage
					= m_parent.m_iMessage as InteropVisa.IUsb;

				try
				{
					// The GPIB-named constant is passed through the USB interface as well; it asks
					// for addressing plus local lockout in one call.
					usb_iMessage.ControlREN(
						InteropVisa.RENControlConst.GPIB_REN_ADDRESS_AND_LLO);
				}
				catch (COMException ex)
				{
					// An HRESULT with facility 4 and an error field under 0xFF, such as
					// 0x80040011, is rewritten to status 0xBFFF0011 and wrapped in a new
					// VisaException with the COMException as its inner exception. Any other code
					// comes back as the same object, and the bare throw keeps its stack.
					Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
					if (exceptionToThrow != ex)
						throw exceptionToThrow;
					else
						throw;
				}
			}


			/// <summary>
			/// Go-to-local uses the same ControlREN call as SendLocalLockout, with only the
			/// constant changed.
			/// </summary>
			[SuppressMessage(
				"Microsoft.Design",
				"CA1024:UsePropertiesWhereAppropriate",
				Justification="Write/Transform pair with ControlRen()")]
			/// <include file='DirectIO.UsbInstr.doc.xml' path='doc/method[@name="SendGoToLocal"]/*' />
			public void SendGoToLocal()
			{
				m_parent.VerifyNotDisposed();

				InteropVisa.IUsb usb_iMessage
					= m_parent.m_iMessage as InteropVisa.IUsb;

				try
				{
					usb_iMessage.ControlREN(
						InteropVisa.RENControlConst.GPIB_REN_GTL);
				}
				catch (COMException ex)
				{
					Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
					if (exceptionToThrow != ex)
						throw exceptionToThrow;
					else
						throw;
				}
			}


			/// <include file='DirectIO.UsbInstr.doc.xml' path='doc/method[@name="ControlRemoteEnableLine(System.ControlRemoteEnableLineMode)"]/*' />
			public void ControlRen(
				VisaRenControl mode)
			{
				m_parent.VerifyNotDisposed();

				InteropVisa.IUsb usb_iMessage
					= m_parent.m_iMessage as InteropVisa.IUsb;

				try
				{
					// VisaRenControl is cast to the interop constant by number, so each member
					// must hold the same value as its RENControlConst counterpart; a value without
					// a match reaches VISA unchecked.
					usb_iMessage.ControlREN((InteropVisa.RENControlConst)mode);
				}
				catch (COMException ex)
				{
					Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
					if (exceptionToThrow != ex)
						throw exceptionToThrow;
					else
						throw;
				}
			}


			/// <include file='DirectIO.UsbInstr.doc.xml' path='doc/property[@name="Is4882Compliant"]/*' />
			public Boolean Is4882Compliant
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.IUsb usb_iMessage
						= m_parent.m_iMessage as InteropVisa.IUsb;

					try
					{
						// Read from VISA on each access; the wrapper keeps no copy.
						return usb_iMessage.Is4882Compliant;
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
			}


			/// <include file='DirectIO.UsbInstr.doc.xml' path='doc/property[@name="ManufacturerId"]/*' />
			public Int16 ManufacturerID
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.IUsb usb_iMessage
						= m_parent.m_iMessage as InteropVisa.IUsb;

					try
					{
						return usb_iMessage.ManufacturerID;
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
			}


			/// <include file='DirectIO.UsbInstr.doc.xml' path='doc/property[@name="ManufacturerName"]/*' />
			public String ManufacturerName
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.IUsb usb_iMessage
						= m_parent.m_iMessage as InteropVisa.IUsb;

					try
					{
						return usb_iMessage.ManufacturerName;
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
			}


			/// <include file='DirectIO.UsbInstr.doc.xml' path='doc/property[@name="ModelCode"]/*' />
			public Int16 ModelCode
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.IUsb usb_iMessage
						= m_parent.m_iMessage as InteropVisa.IUsb;

					try
					{
						// ModelCode, like ManufacturerID, comes back as Int16 with no conversion,
						// each from its own VISA attribute.
						return usb_iMessage.ModelCode;
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
			}


			/// <include file='DirectIO.UsbInstr.doc.xml' path='doc/property[@name="ModelName"]/*' />
			public String ModelName
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.IUsb usb_iMessage
						= m_parent.m_iMessage as InteropVisa.IUsb;
					try
					{
						return usb_iMessage.ModelName;
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
			}


			/// <include file='DirectIO.UsbInstr.doc.xml' path='doc/property[@name="HardwareInterfaceNumber"]/*' />
			public Int16 HardwareInterfaceNumber
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.IUsb usb_iMessage
						= m_parent.m_iMessage as InteropVisa.IUsb;

					try
					{
						// HardwareInterfaceNumber and UsbInterfaceNumber are separate VISA
						// attributes and are read independently of each other.
						return usb_iMessage.HardwareInterfaceNumber;
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
			}


			/// <include file='DirectIO.UsbInstr.doc.xml' path='doc/property[@name="UsbInterfaceNumber"]/*' />
			public Int16 UsbInterfaceNumber
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.IUsb usb_iMessage
						= m_parent.m_iMessage as InteropVisa.IUsb;

					try
					{
						return usb_iMessage.UsbInterfaceNumber;
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
			}


			/// <include file='DirectIO.UsbInstr.doc.xml' path='doc/property[@name="UsbSerialNumber"]/*' />
			public String UsbSerialNumber
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.IUsb usb_iMessage
						= m_parent.m_iMessage as InteropVisa.IUsb;

					try
					{
						// The serial number string is passed on exactly as VISA returns it.
						return usb_iMessage.UsbSerialNumber;
					}
					catch (COMException ex)
					{
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
			}
		}
	}
}
