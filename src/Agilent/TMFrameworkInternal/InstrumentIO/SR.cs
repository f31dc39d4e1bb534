using System;
using System.Globalization;
using System.Resources;

namespace Agilent.TMFrameworkInternal.InstrumentIO
{
	/// <summary>
	/// The library's message strings, read by name from SR.resx beside this file.
	/// </summary>
	internal static class SR
	{
		/// <summary>
		/// SR.resx is embedded under this class's full name, so the type finds it.
		/// </summary>
		private static readonly ResourceManager s_resources = new ResourceManager(typeof(SR));

		/// <summary>
		/// The string stored under name, in the current UI culture.
		/// </summary>
		internal static String GetString(String name)
		{
			return s_resources.GetString(name, CultureInfo.CurrentUICulture);
		}
	}
}
