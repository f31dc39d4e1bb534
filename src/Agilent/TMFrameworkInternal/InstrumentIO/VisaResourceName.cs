using System;
using System.Globalization;

namespace Agilent.TMFrameworkInternal.InstrumentIO
{
	/// <summary>
	/// A parsed VISA resource name, such as "GPIB0::22::INSTR" or "TCPIP0::host::5025::SOCKET".
	/// Only names given in full are known; no aliases are defined, so Alias is always empty.
	/// </summary>
	public sealed class VisaResourceName
	{
		/// <summary>
		/// Interface names as they start a resource name; GPIB-VXI comes before GPIB so that the
		/// longer name is matched first.
		/// </summary>
		private static readonly String[] s_interfaceNames = { "GPIB-VXI", "GPIB", "VXI", "ASRL", "TCPIP", "USB" };
		private static readonly VisaInterfaceType[] s_interfaceTypes =
			{ VisaInterfaceType.GpibVxi, VisaInterfaceType.Gpib, VisaInterfaceType.Vxi, VisaInterfaceType.Asrl, VisaInterfaceType.TcpIp, VisaInterfaceType.Usb };

		/// <summary>
		/// Each valid form: the parts between the board and the class, 'N' for a number and 'T'
		/// for text, of which at least Fewest must be given; a missing last part takes Default
		/// where there is one.
		/// </summary>
		private static readonly (VisaInterfaceType Interface, VisaResourceType Type, Int32 Fewest, String Parts, String Default)[] s_forms =
		{
			(VisaInterfaceType.Gpib, VisaResourceType.Instr, 1, "NN", null),
			(VisaInterfaceType.Gpib, VisaResourceType.Intfc, 0, "", null),
			(VisaInterfaceType.Gpib, VisaResourceType.Servant, 0, "", null),
			(VisaInterfaceType.Vxi, VisaResourceType.Instr, 1, "N", null),
			(VisaInterfaceType.Vxi, VisaResourceType.Memacc, 0, "", null),
			(VisaInterfaceType.Vxi, VisaResourceType.Backplane, 0, "N", null),
			(VisaInterfaceType.Vxi, VisaResourceType.Servant, 0, "", null),
			(VisaInterfaceType.GpibVxi, VisaResourceType.Instr, 1, "N", null),
			(VisaInterfaceType.GpibVxi, VisaResourceType.Memacc, 0, "", null),
			(VisaInterfaceType.GpibVxi, VisaResourceType.Backplane, 0, "N", null),
			(VisaInterfaceType.Asrl, VisaResourceType.Instr, 0, "", null),
			(VisaInterfaceType.TcpIp, VisaResourceType.Instr, 1, "TT", "inst0"),
			(VisaInterfaceType.TcpIp, VisaResourceType.Socket, 2, "TN", null),
			(VisaInterfaceType.TcpIp, VisaResourceType.Servant, 0, "", null),
			(VisaInterfaceType.Usb, VisaResourceType.Instr, 3, "NNTN", "0"),
		};

		private VisaInterfaceType m_interfaceType;
		private VisaResourceType m_resourceType;
		private String m_expandedName;

		private VisaResourceName(VisaInterfaceType interfaceType, VisaResourceType resourceType, String expandedName)
		{
			m_interfaceType = interfaceType;
			m_resourceType = resourceType;
			m_expandedName = expandedName;
		}

		/// <summary>
		/// The bus the resource is on.
		/// </summary>
		public VisaInterfaceType InterfaceType
		{
			get { return m_interfaceType; }
		}

		/// <summary>
		/// The resource class; INSTR where the name leaves it out.
		/// </summary>
		public VisaResourceType ResourceType
		{
			get { return m_resourceType; }
		}

		/// <summary>
		/// Empty, because every name is given in full.
		/// </summary>
		public String Alias
		{
			get { return String.Empty; }
		}

		/// <summary>
		/// The canonical form: upper-case interface with its board number, defaults filled in and
		/// the class at the end, for example "GPIB0::22::INSTR" for "gpib::22".
		/// </summary>
		public String UnaliasedExpandedResourceName
		{
			get { return m_expandedName; }
		}

		/// <summary>
		/// Parses a resource name; null when the string is no VISA resource name.
		/// </summary>
		public static VisaResourceName TryParse(String resourceName)
		{
			if (String.IsNullOrEmpty(resourceName)) return null;
			String[] parts = resourceName.Trim().Split(new String[] { "::" }, StringSplitOptions.None);

			// The first part is the interface name, followed by an optional decimal board number.
			Int32 index = Array.FindIndex(s_interfaceNames,
				name => parts[0].StartsWith(name, StringComparison.OrdinalIgnoreCase));
			if (index < 0) return null;
			String boardText = parts[0].Substring(s_interfaceNames[index].Length);
			Int32 board = 0;
			if (boardText.Length > 0
				&& !Int32.TryParse(boardText, NumberStyles.None, CultureInfo.InvariantCulture, out board))
			{
				return null;
			}

			// The last part names the class when it is one of the class names; else it is INSTR.
			VisaResourceType resourceType = VisaResourceType.Instr;
			Int32 partCount = parts.Length - 1;
			String className = Array.Find(Enum.GetNames(typeof(VisaResourceType)),
				name => String.Equals(name, parts[parts.Length - 1], StringComparison.OrdinalIgnoreCase));
			if (partCount > 0 && className != null)
			{
				resourceType = (VisaResourceType)Enum.Parse(typeof(VisaResourceType), className);
				partCount--;
			}

			VisaInterfaceType interfaceType = s_interfaceTypes[index];
			var form = Array.Find(s_forms, f => f.Interface == interfaceType && f.Type == resourceType);
			if (form.Parts == null || partCount < form.Fewest || partCount > form.Parts.Length) return null;

			String expandedName = s_interfaceNames[index] + board.ToString(CultureInfo.InvariantCulture);
			for (Int32 i = 0; i < partCount; i++)
			{
				String part = parts[i + 1];
				Int32 number;
				if (part.Length == 0 || (form.Parts[i] == 'N' && !TryParseNumber(part, out number))) return null;
				expandedName += "::" + part;
			}
			if (partCount < form.Parts.Length && form.Default != null) expandedName += "::" + form.Default;
			expandedName += "::" + resourceType.ToString().ToUpperInvariant();

			return new VisaResourceName(interfaceType, resourceType, expandedName);
		}

		/// <summary>
		/// Reads a number part of a resource name: decimal, or hexadecimal after "0x".
		/// </summary>
		internal static Boolean TryParseNumber(String text, out Int32 value)
		{
			if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
			{
				return Int32.TryParse(text.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value);
			}
			return Int32.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out value);
		}
	}
}
