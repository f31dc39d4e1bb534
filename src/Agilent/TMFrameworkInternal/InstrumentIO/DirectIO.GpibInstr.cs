/*
 * Exposes GPIB-specific attributes and remote-enable control of a DirectIO session through a thin
 * wrapper that holds only a reference to its parent. Every property and method follows one path:
 * the parent's disposed check, a cast of the parent's shared message object to the GPIB interface,
 * one COM call, and conversion of any COMException by the parent. The wrapper keeps no state of
 * its own, so each value is read from the session at the moment of the call. The three methods
 * that drive the REN line end in the same COM method and differ only in the constant passed.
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
		/// <include file='DirectIO.GpibInstr.doc.xml' path='doc/class[@name="GpibInstr"]/*' />
		[SuppressMessage(
			"Microsoft.Naming",
			"CA1711:IdentifiersShouldNotHaveIncorrectSuffix",
			Justification="These should be nested classes for the vendor extensions.")]
		public sealed class GpibInstr
		{
			/// <summary>
			/// The owning session. The parent's Gpib property creates this wrapper only when that
			/// object implements IGpib, so the casts below find the interface while the parent is
			/// open.
			/// </summary>
			private DirectIO m_parent;

			internal GpibInstr(DirectIO parent)
			{
				m_parent = parent;
			}


			/// <include file='DirectIO.GpibInstr.doc.xml' path='doc/property[@name="HardwareInterfaceNumber"]/*' />
			public Int16 HardwareInterfaceNumber
			{
				get
				{
					// Runs before the cast and the try, so a disposed session raises
					// ObjectDisposedException, which never passes through the COM conversion.
					m_parent.VerifyNotDisposed();

					InteropVisa.IGpib gpib_iMessage
						= m_parent.m_iMessage as InteropVisa.IGpib;

					try
					{
						return gpib_iMessage.HardwareInterfaceNumber;
					}
					catch (COMException ex)
					{
						// A COMException whose HRESULT has facility 4 and an error field below
						// 0xFF becomes a VisaException; for example, 0x80040011 gives status
						// 0xBFFF0011. Any other HRESULT comes back as the same object, and the
						// bare throw rethrows it with its original stack.
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
			}


			/// <include file='DirectIO.GpibInstr.doc.xml' path='doc/property[@name="PrimaryAddress"]/*' />
			public Int16 PrimaryAddress
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.IGpib gpib_iMessage
						= m_parent.m_iMessage as InteropVisa.IGpib;

					try
					{
						return gpib_iMessage.PrimaryAddress;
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


			/// <include file='DirectIO.GpibInstr.doc.xml' path='doc/property[@name="SecondaryAddress"]/*' />
			public Int16 SecondaryAddress
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.IGpib gpib_iMessage
						= m_parent.m_iMessage as InteropVisa.IGpib;

					try
					{
						return gpib_iMessage.SecondaryAddress;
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


			/// <include file='DirectIO.GpibInstr.doc.xml' path='doc/property[@name="RenState"]/*' />
			public VisaLineState RenState
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.IGpib gpib_iMessage
						= m_parent.m_iMessage as InteropVisa.IGpib;

					try
					{
						// Numeric cast between the two enumerations, so a value with no named
						// member is passed on unchecked.
						return (VisaLineState)gpib_iMessage.RENState;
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


			/// <include file='DirectIO.GpibInstr.doc.xml' path='doc/property[@name="RepeatAddressing"]/*' />
			public Boolean RepeatAddressing
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.IGpib gpib_iMessage
						= m_parent.m_iMessage as InteropVisa.IGpib;

					try
					{
						return gpib_iMessage.RepeatAddressingEnabled;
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


			/// <include file='DirectIO.GpibInstr.doc.xml' path='doc/property[@name="Unaddressing"]/*' />
			public Boolean Unaddressing
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.IGpib gpib_iMessage
						= m_parent.m_iMessage as InteropVisa.IGpib;

					try
					{
						return gpib_iMessage.UnaddressingEnabled;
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


			/// <include file='DirectIO.GpibInstr.doc.xml' path='doc/method[@name="ControlRen(System.Int16)"]/*' />
			public void SendLocalLockout()
			{
				m_parent.VerifyNotDisposed();

				InteropVisa.IGpib gpib_iMessage
					= m_parent.m_iMessage as InteropVisa.IGpib;

				try
				{
					// Asks VISA to address the device and send local lockout in one call;
					// ControlRen reaches the same COM method with any mode the caller picks.
					gpib_iMessage.ControlREN(
						InteropVisa.RENControlConst.GPIB_REN_ADDRESS_AND_LLO);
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


			/// <summary>
			/// Sends go-to-local through the same ControlREN call as SendLocalLockout, differing
			/// only in the constant.
			/// </summary>
			[SuppressMessage(
				"Microsoft.Design",
				"CA1024:UsePropertiesWhereAppropriate",
				Justification="Transform/Method pair with ControlRen")]
			/// <include file='DirectIO.GpibInstr.doc.xml' path='doc/method[@name="SendGoToLocal"]/*' />
			public void SendGoToLocal()
			{
				m_parent.VerifyNotDisposed();

				InteropVisa.IGpib gpib_iMessage
					= m_parent.m_iMessage as InteropVisa.IGpib;

				try
				{
					gpib_iMessage.ControlREN(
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


			/// <include file='DirectIO.GpibInstr.doc.xml' path='doc/method[@name="ControlRemoteEnableLine(System.ControlRemoteEnableLineMode)"]/*' />
			public void ControlRen(
				VisaRenControl mode)
			{
				m_parent.VerifyNotDisposed();

				InteropVisa.IGpib gpib_iMessage
					= m_parent.m_iMessage as InteropVisa.IGpib;

				try
				{
					// The VisaRenControl value is cast to the interop constant by number, so both
					// enumerations must keep matching values; an unmatched value reaches VISA as
					// is, and any rejection comes back through the conversion below.
					gpib_iMessage.ControlREN((InteropVisa.RENControlConst)mode);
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
