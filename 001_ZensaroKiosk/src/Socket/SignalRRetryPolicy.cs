/*
 * Makes SignalR retry reconnecting every ten seconds without end, since the delay is fixed and
 * never null.
 */
using System;
using Microsoft.AspNetCore.SignalR.Client;

namespace Zensaro.Kiosk.Socket
{
	public class SignalRRetryPolicy : IRetryPolicy
	{
		private const int ReconnectionWaitSeconds = 10;

		public TimeSpan? NextRetryDelay(RetryContext retryContext)
		{
			return TimeSpan.FromSeconds(10.0);
		}
	}
}
