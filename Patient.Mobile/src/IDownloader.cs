/*
 * Downloads a URL into a folder and exposes an OnFileDownloaded event.
 */
using System;

namespace Patient.Mobile
{
	public interface IDownloader
	{
		void DownloadFile(string url, string folder);
		event EventHandler<DownloadEventArgs> OnFileDownloaded;
	}
}
