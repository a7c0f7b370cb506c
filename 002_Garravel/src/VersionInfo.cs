using UnityEngine;

namespace Garravel
{
	/// <summary>
	/// The running build's identity.
	/// </summary>
	public class VersionInfo
	{
		public string bundleIdentifier;
		public string version;

		public static VersionInfo GetDefaultVersionInfo()
		{
			return new VersionInfo { bundleIdentifier = Application.identifier, version = Application.version };
		}
	}
}
