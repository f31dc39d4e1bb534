// Stand-in for a session of the VISA COM library (Ivi.Visa.Interop): what every message-based
// session shares, namely its attributes, its status and the process-wide exclusive locks.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using Agilent.TMFrameworkInternal.InstrumentIO;

namespace Ivi.Visa.Interop
{
	internal abstract class VisaSession : IMessage
	{
		/// <summary>
		/// The session holding the exclusive lock on each resource name; also the monitor that
		/// waiting sessions sleep on.
		/// </summary>
		private static readonly Dictionary<string, VisaSession> s_lockOwners = new Dictionary<string, VisaSession>();

		private readonly string m_resourceName;

		/// <summary>
		/// The parts of the expanded resource name, such as "GPIB0", "22" and "INSTR".
		/// </summary>
		protected readonly string[] m_parts;
		private readonly short m_interfaceType;
		private int m_timeout = 2000;
		protected byte m_termChar = 0x0A;
		protected bool m_termCharEnabled;
		protected bool m_sendEnd = true;
		protected int m_lastStatus;

		protected VisaSession(string resourceName, VisaInterfaceType interfaceType)
		{
			m_resourceName = resourceName;
			m_parts = resourceName.Split(new string[] { "::" }, StringSplitOptions.None);
			m_interfaceType = (short)interfaceType;
		}

		public string ResourceName { get { return m_resourceName; } }
		public short HardwareInterfaceType { get { return m_interfaceType; } }
		public int Timeout { get { return m_timeout; } set { m_timeout = value; } }
		public int LastStatus { get { return m_lastStatus; } }
		public byte TerminationCharacter { get { return m_termChar; } set { m_termChar = value; } }
		public bool TerminationCharacterEnabled { get { return m_termCharEnabled; } set { m_termCharEnabled = value; } }
		public bool SendEndEnabled { get { return m_sendEnd; } set { m_sendEnd = value; } }

		public LockState LockState
		{
			get
			{
				lock (s_lockOwners)
				{
					VisaSession owner;
					return s_lockOwners.TryGetValue(m_resourceName, out owner) && owner == this
						? LockState.VI_EXCLUSIVE_LOCK : LockState.VI_NO_LOCK;
				}
			}
		}

		/// <summary>
		/// Takes the exclusive lock on this resource name, waiting up to lockTimeout for another
		/// session to give it up.
		/// </summary>
		public void LockRsrc(AccessMode type, int lockTimeout, string requestedKey)
		{
			Stopwatch watch = Stopwatch.StartNew();
			lock (s_lockOwners)
			{
				VisaSession owner;
				while (s_lockOwners.TryGetValue(m_resourceName, out owner) && owner != this)
				{
					int left = TimeLeft(watch, lockTimeout);
					if (left == 0) throw Fail(VisaStatus.ErrorResourceLocked);
					Monitor.Wait(s_lockOwners, left);
				}
				s_lockOwners[m_resourceName] = this;
				m_lastStatus = 0;
			}
		}

		public void UnlockRsrc()
		{
			lock (s_lockOwners)
			{
				if (LockState != LockState.VI_EXCLUSIVE_LOCK) throw Fail(VisaStatus.ErrorSessionNotLocked);
				s_lockOwners.Remove(m_resourceName);
				Monitor.PulseAll(s_lockOwners);
				m_lastStatus = 0;
			}
		}

		/// <summary>
		/// Ends the session; a lock it holds is given up.
		/// </summary>
		public virtual void Close()
		{
			lock (s_lockOwners)
			{
				if (LockState == LockState.VI_EXCLUSIVE_LOCK) UnlockRsrc();
			}
		}

		public abstract void AssertTrigger(TriggerProtocol protocol);
		public abstract void Clear();
		public abstract short ReadSTB();
		public abstract byte[] Read(int count);
		public abstract int Write(ref byte[] buffer, int count);

		/// <summary>
		/// Sends "*TRG\n", the trigger of links that have no trigger line.
		/// </summary>
		protected void WriteTriggerCommand()
		{
			byte[] command = System.Text.Encoding.ASCII.GetBytes("*TRG\n");
			Write(ref command, command.Length);
		}

		/// <summary>
		/// The board number that ends the first part of a resource name, such as 0 in "GPIB0".
		/// </summary>
		protected static short BoardNumber(string firstPart)
		{
			return short.Parse(firstPart.Substring(firstPart.TrimEnd("0123456789".ToCharArray()).Length));
		}

		/// <summary>
		/// A number part of a resource name, decimal or 0x-hexadecimal.
		/// </summary>
		protected static short Number(string part)
		{
			int value;
			VisaResourceName.TryParseNumber(part, out value);
			return unchecked((short)value);
		}

		/// <summary>
		/// The IP address of host, looked up by DNS: its first IPv4 address where it has one.
		/// </summary>
		protected string HostAddress(string host)
		{
			try
			{
				IPAddress[] addresses = Dns.GetHostAddresses(host);
				return (Array.Find(addresses, a => a.AddressFamily == AddressFamily.InterNetwork) ?? addresses[0]).ToString();
			}
			catch (SocketException)
			{
				throw Fail(VisaStatus.ErrorResourceNotFound);
			}
		}

		/// <summary>
		/// Records a failed call's status and gives the COMException that reports it.
		/// </summary>
		protected COMException Fail(VisaStatus status)
		{
			m_lastStatus = (int)status;
			return Error(status);
		}

		/// <summary>
		/// The COMException by which VISA COM reports a status: HResult 0x80040000 with the
		/// status's low 16 bits.
		/// </summary>
		internal static COMException Error(VisaStatus status)
		{
			return new COMException("VISA error " + status, unchecked((int)0x80040000) | ((int)status & 0xFFFF));
		}

		/// <summary>
		/// Milliseconds left of timeout since watch started: 0 once it has run out,
		/// Timeout.Infinite for a negative timeout.
		/// </summary>
		internal static int TimeLeft(Stopwatch watch, int timeout)
		{
			if (timeout < 0) return System.Threading.Timeout.Infinite;
			long left = timeout - watch.ElapsedMilliseconds;
			return left > 0 ? (int)left : 0;
		}

		/// <summary>
		/// How many of the held bytes the next read takes: up to the first byte marked END (when
		/// ends is given), the first termination character (termChar 0 to 255), or count; -1 while
		/// none is reached. status is the read's completion code.
		/// </summary>
		internal static int ReadLength(List<byte> data, List<bool> ends, int count, int termChar, out int status)
		{
			for (int i = 0; i < data.Count && i < count; i++)
			{
				if (ends != null && ends[i]) { status = 0; return i + 1; }
				if (data[i] == termChar) { status = (int)VisaStatus.SuccessTerminationChar; return i + 1; }
			}
			status = (int)VisaStatus.SuccessMaxCount;
			return data.Count >= count ? count : -1;
		}
	}
}
