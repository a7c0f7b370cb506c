/*
 * Two contracts: a provider exposing server time, its offset from local time, an error offset and
 * a confidence flag, with conversions both ways and change callbacks; and a manager that can also
 * trigger a check and update the offset from a server reading and its error.
 */
using System;

namespace Garravel
{
	public interface IServerTimeProvider
	{
		void RegisterForLastKnownServerTimeChange(Action<DateTime> handler);
		
		void UnregisterForLastKnownServerTimeChange(Action<DateTime> handler);
		
		TimeSpan ServerTimeOffset { get; }
		
		DateTime LastKnownServerTime { get; }
		
		bool IsLastKnownServerTimeConfident { get; }
		
		TimeSpan ErrorOffset { get; }
		
		DateTime TimeLocalToServer(DateTime value);
		
		DateTime TimeServerToLocal(DateTime value);
		
	}

	public interface IServerTimeManager : IServerTimeProvider
	{
		void CheckServerTime();
		
		void UpdateServerTimeOffset(DateTime currentServerTime, double error);
		
	}
}
