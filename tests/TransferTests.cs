/*
 * Checks the file chooser that the web view opens for an upload, and the downloads the app queues
 * or refuses, by driving the stub activity, chrome client and download listener.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Webkit;
using Xamarin.Forms;
using Xunit;

namespace Patient.Mobile.Tests
{
	public class TransferTests
	{
		/// <summary>
		/// Records whether the page's callback was answered, so that an answer of null can be told
		/// apart from no answer.
		/// </summary>
		class FileInput : IValueCallback
		{
			public bool Answered;
			public object Value;

			public void OnReceiveValue(object value) => (Answered, Value) = (true, value);
		}

		[Fact]
		public void TheChosenImageReachesThePageAndACancelledChoiceNothing()
		{
			var app = new StartedApp();
			var chosen = new FileInput();
			app.WebView.WebChromeClient.OnShowFileChooser(app.WebView, chosen, null);

			var (chooser, requestCode) = Assert.Single(app.Activity.StartedForResult);
			var target = (Intent)chooser.Extras[Intent.ExtraIntent];
			Assert.Equal((Intent.ActionChooser, "File Chooser", 1), (chooser.Action, chooser.Extras[Intent.ExtraTitle], requestCode));
			Assert.Equal((Intent.ActionGetContent, Intent.CategoryOpenable, "image/*"), (target.Action, Assert.Single(target.Categories), target.Type));
			var image = Android.Net.Uri.Parse("content://media/external/images/media/5");
			app.Activity.OnActivityResult(requestCode, Result.Ok, new Intent { Data = image });
			Assert.Equal(new[] { image }, chosen.Value);

			var cancelled = new FileInput();
			app.WebView.WebChromeClient.OnShowFileChooser(app.WebView, cancelled, null);
			// A cancel that brings no intent must still answer the callback, with null, under the
			// same request code.
			app.Activity.OnActivityResult(requestCode, Result.Canceled, null);
			Assert.True(cancelled.Answered);
			Assert.Null(cancelled.Value);
		}

		[Fact]
		public void ADownloadIsQueuedWithThePagesCookie()
		{
			var log = new StringWriter();
			Console.SetOut(log);
			var app = new StartedApp();
			// The stub's cookie store is keyed by host, so this cookie matches the host of the
			// download URL.
			CookieManager.Instance.SetCookie("https://portal.example", "session=7");

			app.WebView.DownloadListener.OnDownloadStart("https://portal.example/Partner/File?id=7&f=report.pdf&d=t&x=1", "", "", "application/pdf", 0);

			var request = Assert.Single(app.DownloadManager.Queue);
			Assert.Equal(("report.pdf", "session=7", "Download/report.pdf"), (request.Title, request.Headers["cookie"], request.Destination));
			Assert.Contains("Toast: Downloading file report.pdf", log.ToString());
		}

		[Fact]
		public void AFailedDownloadQueuesNothingAndHidesLoading()
		{
			var app = new StartedApp();
			DownloadEventArgs result = null;
			DependencyService.Get<IDownloader>().OnFileDownloaded += (sender, e) => result = e;
			// Starting a page first shows the loading frame, so the last assertion proves that the
			// failure hides it.
			app.WebView.WebViewClient.OnPageStarted(app.WebView, "https://portal.example/Partner/Home", null);

			// The stub's download request throws for any scheme other than HTTP or HTTPS, so this
			// ftp URL takes the app into its failure path.
			app.WebView.DownloadListener.OnDownloadStart("ftp://portal.example/File?f=report.pdf&d=t&", "", "", "application/pdf", 0);

			Assert.Empty(app.DownloadManager.Queue);
			Assert.False(result.FileSaved);
			Assert.False(app.LoadingShown);
		}
	}
}
