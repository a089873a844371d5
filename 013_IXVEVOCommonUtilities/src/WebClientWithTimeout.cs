using System;
using System.Net;

namespace IXVEVO.Common.Utilities
{
	/// <summary>
	/// WebClient whose requests give up after the given time (milliseconds).
	/// </summary>
	public class WebClientWithTimeout : WebClient
	{
		private const int DefaultTimeout = 100000;

		public int Timeout { get; set; }

		public WebClientWithTimeout() : this(DefaultTimeout)
		{
		}

		public WebClientWithTimeout(int timeout)
		{
			Timeout = timeout;
		}

		protected override WebRequest GetWebRequest(Uri address)
		{
			WebRequest request = base.GetWebRequest(address);
			if (request != null)
			{
				request.Timeout = Timeout;
			}

			return request;
		}
	}
}
