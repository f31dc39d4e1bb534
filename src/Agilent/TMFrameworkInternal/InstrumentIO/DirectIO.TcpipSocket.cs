/*
 * Exposes the connection details and socket options of a TCPIP SOCKET session of a DirectIO, along
 * with control of its driver buffers. Each property, SetBufferSize and the three-argument Flush
 * run the same path: the parent's disposed check, a cast of the parent's shared message object to
 * ITcpipSocket, one COM call, and conversion by the parent of a COMException into a VisaException
 * when its HRESULT maps to a VISA status. KeepAlive and NoDelay are read and written straight
 * through to VISA. The shorter Flush overloads end in the three-argument one.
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
		/// <include file='DirectIO.TcpipSocket.doc.xml' path='doc/class[@name="TcpipSocket"]/*' />
		[SuppressMessage(
			"Microsoft.Naming",
			"CA1711:IdentifiersShouldNotHaveIncorrectSuffix",
			Justification="These should be nested classes for the vendor extensions.")]
		public sealed class TcpipSocket
		{
			/// <summary>
			/// The owning session. The parent's Socket property creates this wrapper only when the
			/// message object implements ITcpipSocket, so the casts below find the interface while
			/// the session is open.
			/// </summary>
			private DirectIO m_parent;

			internal TcpipSocket(DirectIO parent) { m_parent = parent; }

			/// <include file='DirectIO.TcpipSocket.doc.xml' path='doc/property[@name="HostName"]/*' />
			public String HostName
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ITcpipSocket socket_iMessage
						= m_parent.m_iMessage as InteropVisa.ITcpipSocket;

					try
					{
						return socket_iMessage.HostName;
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


			/// <include file='DirectIO.TcpipSocket.doc.xml' path='doc/property[@name="IpAddress"]/*' />
			public String IpAddress
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ITcpipSocket socket_iMessage
						= m_parent.m_iMessage as InteropVisa.ITcpipSocket;

					try
					{
						// Intentionally maps the Address attribute to our reimplementation as IpAddress
						return socket_iMessage.Address;
					}
					catch (COMException ex)
					{
						// 0x80040011, for example, has facility 4 and error 0x11, so it becomes
						// status 0xBFFF0011 in a new VisaException; other HRESULTs are rethrown as
						// they are.
						Exception exceptionToThrow = m_parent.ConvertCOMExceptionToVisaException(ex);
						if (exceptionToThrow != ex)
							throw exceptionToThrow;
						else
							throw;
					}
				}
			}


			/// <include file='DirectIO.TcpipSocket.doc.xml' path='doc/property[@name="Port"]/*' />
			public Int16 Port
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ITcpipSocket socket_iMessage
						= m_parent.m_iMessage as InteropVisa.ITcpipSocket;

					try
					{
						// Returned with no conversion, so the interop value is already a 16-bit
						// signed number.
						return socket_iMessage.Port;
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


			/// <include file='DirectIO.TcpipSocket.doc.xml' path='doc/property[@name="KeepAlive"]/*' />
			public Boolean KeepAlive
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ITcpipSocket socket_iMessage
						= m_parent.m_iMessage as InteropVisa.ITcpipSocket;

					try
					{
						return socket_iMessage.KeepAlive;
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
				set
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ITcpipSocket socket_iMessage
						= m_parent.m_iMessage as InteropVisa.ITcpipSocket;

					try
					{
						// The new option value goes to VISA at once. Nothing is stored in this
						// wrapper, so the getter reads VISA's current setting each time.
						socket_iMessage.KeepAlive = value;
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


			/// <include file='DirectIO.TcpipSocket.doc.xml' path='doc/property[@name="NoDelay"]/*' />
			public Boolean NoDelay
			{
				get
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ITcpipSocket socket_iMessage
						= m_parent.m_iMessage as InteropVisa.ITcpipSocket;

					try
					{
						return socket_iMessage.NoDelay;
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
				set
				{
					m_parent.VerifyNotDisposed();

					InteropVisa.ITcpipSocket socket_iMessage
						= m_parent.m_iMessage as InteropVisa.ITcpipSocket;

					try
					{
						// Sent straight to VISA like KeepAlive; a value the socket cannot take
						// fails as a COMException, which is converted below.
						socket_iMessage.NoDelay = value;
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

			/// <include file='DirectIO.TcpipSocket.doc.xml' path='doc/method[@name="SetBufferSize(System.VisaIoBuffers, System.Int32)"]/*' />
			public void SetBufferSize(
				VisaIoBuffers buffers,
				Int32 size)
			{
				m_parent.VerifyNotDisposed();
				// Only negatives are rejected, before the cast and any COM call; a size of 0 is
				// passed on to VISA.
				if (size < 0)	// size must be nonnegative
				{
					String message = Agilent.TMFrameworkInternal.InstrumentIO.SR.GetString("Arg_MustBeGreaterThanZero");
					throw new ArgumentOutOfRangeException("size",
														size,
														message);
				}

				InteropVisa.ITcpipSocket socket_iMessage
					= m_parent.m_iMessage as InteropVisa.ITcpipSocket;

				try
				{
					// The buffer choice is cast by number to the interop mask, so VisaIoBuffers
					// members must match its values.
					socket_iMessage.SetBufferSize((InteropVisa.BufferMask)buffers, size);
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

			/// <include file='DirectIO.TcpipSocket.doc.xml' path='doc/method[@name="Flush()"]/*' />
			public void Flush()
			{
				// Uses both buffers with no discard. The two shorter overloads only fill in
				// defaults for the three-argument one.
				Flush(VisaIoBuffers.Both, false);
			}

			/// <include file='DirectIO.TcpipSocket.doc.xml' path='doc/method[@name="Flush(VisaIoBuffers)"]/*' />
			public void Flush(
				VisaIoBuffers buffers)
			{
				Flush(buffers, false);
			}

			/// <include file='DirectIO.TcpipSocket.doc.xml' path='doc/method[@name="Flush(VisaIoBuffers, Boolean)"]/*' />
			public void Flush(
				VisaIoBuffers buffers,
				Boolean discard)
			{
				m_parent.VerifyNotDisposed();

				InteropVisa.ITcpipSocket socket_iMessage
					= m_parent.m_iMessage as InteropVisa.ITcpipSocket;

				try
				{
					// The discard flag is passed straight to VISA; both shorter overloads pass
					// false.
					socket_iMessage.Flush((InteropVisa.BufferMask)buffers, discard);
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
