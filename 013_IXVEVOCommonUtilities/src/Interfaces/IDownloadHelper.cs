/*
 * Downloads one file or a batch of files, with settings for credential, timeout, user agent and
 * proxy. DownloadFileAsync takes optional progress and completion handlers and yields a success
 * flag. DownloadFilesAsync takes each URI's target path from downloadPaths.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.Common.Utilities.Interfaces
{
	public interface IDownloadHelper
	{
		NetworkCredential NetworkCredential { get; set; }
		int TimeOut { get; set; }
		string UserAgent { get; set; }
		WebProxy WebProxy { get; set; }

		Task<bool> DownloadFileAsync(Uri uri, string filePath, DownloadProgressChangedEventHandler progressChanged = null, AsyncCompletedEventHandler downloadFileCompleted = null, CancellationToken cancellationToken = new CancellationToken());

		Task DownloadFilesAsync(List<Uri> uriList, Dictionary<Uri, string> downloadPaths, CancellationToken cancellationToken = new CancellationToken());
	}
}
