/*
 * Exposes the address, host name and device name of a TCPIP INSTR session of a DirectIO as
 * read-only strings. Each getter checks that the parent is not disposed, casts the parent's
 * message object to ITcpipInstr, reads one string from VISA, and lets the parent convert a
 * COMException whose HRESULT maps to a VISA status.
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
		/// <include file='DirectIO.TcpipInstr.doc.xml' path='doc/class[@name="TcpipInstr"]/*' />
		[SuppressMessage(
			"Microsoft.Naming",
			"CA1711:IdentifiersShouldNotHaveIncorrectSuffix",
			Justification="These should be nested classes for the vendor extensions.")]
		public sealed class TcpipInstr
		{
			/// <summary>
			/// The owning session. The parent's Tcpip property returns this wrapper only when its
			/// message object implements ITcpipInstr, so the casts below succeed while the parent
			/// is open.
			/// </summary>
			private DirectIO m_parent;

			internal TcpipInstr(DirectIO parent) { m_parent = parent; }

			/// <include file='DirectIO.TcpipInstr.doc.xml' path='doc/property[@name="IpAddress"]/*' />
			public String IpAddress
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ITcpipInstr tcpipinstr_iMessage
						= m_parent.m_iMessage as InteropVisa.ITcpipInstr;

					try
					{
						// Intentionally maps the Address attribute to our reimplementation as IpAddress
						return tcpipinstr_iMessage.Address;
					}
					catch (COMException ex)
					{
						// For example, HRESULT 0x80040011 becomes a VisaException with status
						// 0xBFFF0011; an HRESULT outside facility 4 is rethrown unchanged with its
						// stack.
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
			}


			/// <include file='DirectIO.TcpipInstr.doc.xml' path='doc/property[@name="HostName"]/*' />
			public String HostName
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ITcpipInstr tcpipinstr_iMessage
						= m_parent.m_iMessage as InteropVisa.ITcpipInstr;

					try
					{
						// Returned as VISA reports it; this wrapper does no name lookup of its
						// own.
						return tcpipinstr_iMessage.HostName;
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


			/// <include file='DirectIO.TcpipInstr.doc.xml' path='doc/property[@name="DeviceName"]/*' />
			public String DeviceName
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ITcpipInstr tcpipinstr_iMessage
						= m_parent.m_iMessage as InteropVisa.ITcpipInstr;

					try
					{
						return tcpipinstr_iMessage.DeviceName;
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
