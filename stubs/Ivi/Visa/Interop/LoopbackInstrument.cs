// Stand-in for the instrument behind an INSTR session: a loopback device, one per resource name,
// shared by every session open on it. Each message it receives it queues and gives back when read.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Ivi.Visa.Interop
{
	internal sealed class LoopbackInstrument
	{
		private static readonly Dictionary<string, LoopbackInstrument> s_instruments = new Dictionary<string, LoopbackInstrument>();

		/// <summary>
		/// The bytes held for reading, each with whether it ended its message (END); guarded by
		/// m_sync, which readers also wait on.
		/// </summary>
		private readonly List<byte> m_output = new List<byte>();
		private readonly List<bool> m_ends = new List<bool>();
		private readonly object m_sync = new object();
		private bool m_requestingService;
		private int m_triggerCount;
		private LineState m_renState = LineState.STATE_ASSERTED;

		/// <summary>
		/// Raised, outside the device's lock, each time the device requests service.
		/// </summary>
		internal event EventHandler ServiceRequested;

		/// <summary>
		/// The device behind a resource name, made on first use.
		/// </summary>
		internal static LoopbackInstrument For(string resourceName)
		{
			lock (s_instruments)
			{
				LoopbackInstrument instrument;
				if (!s_instruments.TryGetValue(resourceName, out instrument))
				{
					instrument = new LoopbackInstrument();
					s_instruments.Add(resourceName, instrument);
				}
				return instrument;
			}
		}

		/// <summary>
		/// Takes count bytes of a write; a write ending with END completes a message, and the
		/// device requests service.
		/// </summary>
		internal void Receive(byte[] data, int count, bool end)
		{
			bool requestService = end && count > 0;
			lock (m_sync)
			{
				for (int i = 0; i < count; i++)
				{
					m_output.Add(data[i]);
					m_ends.Add(end && i == count - 1);
				}
				if (requestService) m_requestingService = true;
				Monitor.PulseAll(m_sync);
			}
			EventHandler handler = ServiceRequested;
			if (requestService && handler != null) handler(this, EventArgs.Empty);
		}

		/// <summary>
		/// Gives the next read's bytes (see VisaSession.ReadLength), waiting up to timeout for
		/// them; null on a timeout.
		/// </summary>
		internal byte[] Take(int count, int termChar, int timeout, out int status)
		{
			Stopwatch watch = Stopwatch.StartNew();
			lock (m_sync)
			{
				int length;
				while ((length = VisaSession.ReadLength(m_output, m_ends, count, termChar, out status)) < 0)
				{
					int left = VisaSession.TimeLeft(watch, timeout);
					if (left == 0) return null;
					Monitor.Wait(m_sync, left);
				}
				byte[] data = m_output.GetRange(0, length).ToArray();
				m_output.RemoveRange(0, length);
				m_ends.RemoveRange(0, length);
				return data;
			}
		}

		/// <summary>
		/// Serial poll: MAV (0x10) while output is held, RQS (0x40) while requesting service,
		/// which the poll clears.
		/// </summary>
		internal short ReadStatusByte()
		{
			lock (m_sync)
			{
				short statusByte = (short)((m_output.Count > 0 ? 0x10 : 0) | (m_requestingService ? 0x40 : 0));
				m_requestingService = false;
				return statusByte;
			}
		}

		/// <summary>
		/// Device clear: empties the output and the status byte.
		/// </summary>
		internal void Clear()
		{
			lock (m_sync)
			{
				DiscardOutput();
				m_requestingService = false;
			}
		}

		/// <summary>
		/// Drops the output not yet read.
		/// </summary>
		internal void DiscardOutput()
		{
			lock (m_sync)
			{
				m_output.Clear();
				m_ends.Clear();
			}
		}

		/// <summary>
		/// The bytes held for reading.
		/// </summary>
		internal int BytesAvailable
		{
			get { lock (m_sync) return m_output.Count; }
		}

		/// <summary>
		/// A trigger over a bus with a trigger line; the device counts it.
		/// </summary>
		internal void Trigger()
		{
			Interlocked.Increment(ref m_triggerCount);
		}

		/// <summary>
		/// The remote enable line: deasserted by modes 0 and 2, asserted by every other mode.
		/// </summary>
		internal LineState RenState
		{
			get { return m_renState; }
		}

		internal void ControlRen(RENControlConst mode)
		{
			m_renState = mode == RENControlConst.GPIB_REN_DEASSERT || mode == RENControlConst.GPIB_REN_GTL_AND_DEASSERT
				? LineState.STATE_UNASSERTED : LineState.STATE_ASSERTED;
		}
	}
}
