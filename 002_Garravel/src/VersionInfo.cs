using UnityEngine;

namespace Garravel
{
	/// <summary>
	/// The running build's identity.
	/// </summary>
	public class VersionInfo
	{
		public string bundleIdentifier;

		public static VersionInfo GetDefaultVersionInfo()
		{
			return new VersionInfo { bundleIdentifier = Application.identifier };
		}
	}
}
