/*
 * Downloads URIs to local files through a WebClientWithTimeout that is configured from the public
 * properties. DownloadFilesAsync starts every download at once through DownloadFileAsync, waits
 * for all of them and gathers their failures into one exception. A cancelled download returns
 * false rather than raising an error.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXVEVO.Common.Utilities.Interfaces;
using System.Text;

namespace IXVEVO.Common.Utilities
{
	public class DownloadHelper : IDownloadHelper
	{
		public NetworkCredential NetworkCredential { get; set; }
		public int TimeOut { get; set; }
		public string UserAgent { get; set; }
		public WebProxy WebProxy { get; set; }

		public async Task<bool> DownloadFileAsync(Uri uri, string filePath, DownloadProgressChangedEventHandler progressChanged = null, AsyncCompletedEventHandler downloadFileCompleted = null, CancellationToken cancellationToken = new CancellationToken())
		{
			if (string.IsNullOrWhiteSpace(uri.ToString()))
			{
				throw new UriFormatException();
			}

			if (string.IsNullOrEmpty(filePath))
			{
				throw new ArgumentException("Invalid file path");
			}

			// Relative or malformed URIs return false without throwing, unlike the two checks
			// above.
			if (!Uri.IsWellFormedUriString(uri.ToString(), UriKind.Absolute))
			{
				return false;
			}

			// A TimeOut of 0 selects the parameterless constructor, and any other value is passed
			// through.
			using (WebClientWithTimeout webClientWithTimeout = TimeOut == 0 ? new WebClientWithTimeout() : new WebClientWithTimeout(TimeOut))
			{
				if (NetworkCredential != null)
				{
					webClientWithTimeout.Credentials = NetworkCredential;
				}

				if (!string.IsNullOrEmpty(UserAgent))
				{
					webClientWithTimeout.Headers.Add("user-agent", UserAgent);
				}

				if (WebProxy != null)
				{
					webClientWithTimeout.Proxy = WebProxy;
				}

				if (downloadFileCompleted != null)
				{
					webClientWithTimeout.DownloadFileCompleted += downloadFileCompleted;
				}

				if (progressChanged != null)
				{
					webClientWithTimeout.DownloadProgressChanged += progressChanged;
				}

				try
				{
					// If the token fires during the transfer, the registration calls CancelAsync.
					// The registration is removed once the await completes.
					using (cancellationToken.Register(webClientWithTimeout.CancelAsync))
					{
						await webClientWithTimeout.DownloadFileTaskAsync(uri, filePath);
					}
				}
				catch (WebException e) when (e.Status == WebExceptionStatus.RequestCanceled)
				{
					// suppress
					return false;
				}
				catch (Exception e)
				{
					// Any other failure is rewrapped as a plain Exception with the message
					// "uri##original message", and the original exception is not kept as
					// InnerException.
					throw new Exception(uri?.ToString() + "##" + e.Message);
				}
			}

			return true;
		}

		public async Task DownloadFilesAsync(List<Uri> uriList, Dictionary<Uri, string> downloadPaths,
			CancellationToken cancellationToken = new CancellationToken())
		{
			if (uriList == null || uriList.Count == 0 || downloadPaths == null || downloadPaths.Count == 0)
			{
				throw new Exception("Invalid input");
			}

			// downloadPaths is indexed for each uri, so a uri with no entry throws
			// KeyNotFoundException while the list is built. ToList starts the downloads
			// concurrently.
			var downloadTasksQuery = from uri in uriList select DownloadFileAsync(uri, downloadPaths[uri], null, null, cancellationToken);
			var downloadTasks = downloadTasksQuery.ToList();

			var errorMessages = new StringBuilder();
			while (downloadTasks.Count > 0)
			{
				try
				{
					// Awaiting the finished task rethrows its failure. The message is recorded and
					// the loop continues, so every download completes before any error surfaces.
					var firstFinishedTask = await Task.WhenAny(downloadTasks);
					downloadTasks.Remove(firstFinishedTask);
					//propagate exception
					await firstFinishedTask;
				}
				catch (Exception e)
				{
					errorMessages.AppendLine(e.Message);
				}
			}

			//finally, propagate exceptions
			if (errorMessages.Length > 0)
			{
				throw new Exception(errorMessages.ToString());
			}
		}
	}
}
