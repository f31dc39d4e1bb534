// Stand-in for a TCPIP SOCKET session of the VISA COM library (Ivi.Visa.Interop): a real TCP
// connection to the host and port of its resource name. TCP has no END, so a read stops at the
// termination character, the count or the timeout.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using Agilent.TMFrameworkInternal.InstrumentIO;

namespace Ivi.Visa.Interop
{
	internal sealed class SocketSession : VisaSession, ITcpipSocket
	{
		private readonly Socket m_socket = new Socket(SocketType.Stream, ProtocolType.Tcp);

		/// <summary>
		/// Bytes received and not yet read.
		/// </summary>
		private readonly List<byte> m_input = new List<byte>();

		/// <summary>
		/// resourceName is expanded: "TCPIPn::host::port::SOCKET". Connects within openTimeout.
		/// </summary>
		internal SocketSession(string resourceName, int openTimeout)
			: base(resourceName, VisaInterfaceType.TcpIp)
		{
			m_termCharEnabled = true;
			try
			{
				if (m_socket.ConnectAsync(HostName, (ushort)Port).Wait(openTimeout)) return;
			}
			catch (AggregateException)
			{
			}
			m_socket.Dispose();
			throw Error(VisaStatus.ErrorResourceNotFound);
		}

		public string Address { get { return HostAddress(HostName); } }
		public string HostName { get { return m_parts[1]; } }
		public short Port { get { return Number(m_parts[2]); } }

		public bool KeepAlive
		{
			get { return (int)m_socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive) != 0; }
			set { m_socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, value); }
		}

		public bool NoDelay { get { return m_socket.NoDelay; } set { m_socket.NoDelay = value; } }

		public void SetBufferSize(BufferMask mask, int size)
		{
			if ((mask & BufferMask.IO_IN_BUF) != 0) m_socket.ReceiveBufferSize = size;
			if ((mask & BufferMask.IO_OUT_BUF) != 0) m_socket.SendBufferSize = size;
		}

		/// <summary>
		/// Discarding the input buffer drops the bytes received and not yet read; writes leave at
		/// once, so the output buffer is always empty.
		/// </summary>
		public void Flush(BufferMask mask, bool discard)
		{
			if (!discard || (mask & BufferMask.IO_IN_BUF) == 0) return;
			m_input.Clear();
			while (m_socket.Available > 0) m_socket.Receive(new byte[m_socket.Available]);
		}

		public override int Write(ref byte[] buffer, int count)
		{
			m_socket.Send(buffer, 0, count, SocketFlags.None);
			m_lastStatus = 0;
			return count;
		}

		public override byte[] Read(int count)
		{
			Stopwatch watch = Stopwatch.StartNew();
			int status;
			int length;
			while ((length = ReadLength(m_input, null, count, m_termCharEnabled ? m_termChar : -1, out status)) < 0)
			{
				int left = TimeLeft(watch, Timeout);
				if (left == 0 || !m_socket.Poll(TimeSpan.FromMilliseconds(left), SelectMode.SelectRead))
				{
					throw Fail(VisaStatus.ErrorTimeout);
				}
				byte[] received = new byte[4096];
				int receivedCount = m_socket.Receive(received);
				if (receivedCount == 0) throw Fail(VisaStatus.ErrorConnectionLost);
				m_input.AddRange(new ArraySegment<byte>(received, 0, receivedCount));
			}
			byte[] data = m_input.GetRange(0, length).ToArray();
			m_input.RemoveRange(0, length);
			m_lastStatus = status;
			return data;
		}

		/// <summary>
		/// A socket has no trigger line.
		/// </summary>
		public override void AssertTrigger(TriggerProtocol protocol)
		{
			WriteTriggerCommand();
		}

		/// <summary>
		/// A device clear over a socket drops the input not yet read.
		/// </summary>
		public override void Clear()
		{
			Flush(BufferMask.IO_IN_BUF, true);
			m_lastStatus = 0;
		}

		/// <summary>
		/// A socket has no serial poll.
		/// </summary>
		public override short ReadSTB()
		{
			throw Fail(VisaStatus.ErrorNonSupportedOperation);
		}

		public override void Close()
		{
			m_socket.Close();
			base.Close();
		}
	}
}
