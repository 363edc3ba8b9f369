using System;

namespace WpfWebUpdaterMVVM.Utility
{
	/// <summary>
	/// The version extensions convert version strings like '2.13.5.0' into a .NET Version.
	/// </summary>
	public static class VersionExtensions
	{
		/// <summary>
		/// Converts the version.
		/// </summary>
		/// <param name="i_Version">The version string.</param>
		public static Version ToVersion(this string i_Version)
		{
			return new Version(i_Version);
		}
	}
}
