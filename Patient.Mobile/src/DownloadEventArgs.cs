/*
 * Event data carrying whether a downloaded file was saved.
 */
using System;

namespace Patient.Mobile
{
	public class DownloadEventArgs : EventArgs
	{

		public bool FileSaved;
		public DownloadEventArgs(bool fileSaved)
		{
			FileSaved = fileSaved;
		}
	}
}
