/*
 * Hands a web link to Android's system download manager, which saves the file in the shared
 * Downloads folder and shows the system notification, with a toast as extra feedback. The
 * renderer's download listener reaches this class through the Xamarin.Forms dependency service.
 * OnFileDownloaded is raised with a failure flag only when queuing throws; a download that queues
 * successfully raises nothing here.
 */
using System;
using System.ComponentModel.Design;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using Patient.Mobile.Droid;
using Debug = System.Diagnostics.Debug;
using AndroidNet = Android.Net;
using System.Text.RegularExpressions;

[assembly: Xamarin.Forms.Dependency(typeof(AndroidDownloader))]
namespace Patient.Mobile.Droid
{
    public class AndroidDownloader : IDownloader
    {
        public event EventHandler<DownloadEventArgs> OnFileDownloaded;

        public void DownloadFile(string url, string folder)
        {
            try
            {
                // Takes the text between "&f=" and the next "&d=t&", so a link containing
                // "&f=report.pdf&d=t&" yields "report.pdf". With no match the value is empty, and
                // it is still used as both the title and the target name.
                string fileName = Regex.Match(url, @"&f=(.+?)&d=t&").Groups[1].Value;

                //Get the URI of the file to be downloaded
                var uri = Android.Net.Uri.Parse(url);

                //create the download request
                Android.App.DownloadManager.Request request = new Android.App.DownloadManager.Request(uri);
                
                // Copies the WebView's cookies for this link, so the download manager's separate
                // request carries the same cookies as the page.
                var cookies = Android.Webkit.CookieManager.Instance.GetCookie(url);
                
                request.AddRequestHeader("cookie",cookies);

                request.SetDescription("Downloading file...");
                request.SetTitle(fileName);
                request.SetAllowedOverRoaming(false);
                request.SetNotificationVisibility(DownloadVisibility.VisibleNotifyCompleted);
                request.SetDestinationInExternalPublicDir(Android.OS.Environment.DirectoryDownloads, fileName);
                var downloadManager = (DownloadManager)Android.App.Application.Context.GetSystemService(Context.DownloadService);


                //enqueue the download
                downloadManager.Enqueue(request);
                Toast.MakeText(Android.App.Application.Context, "Downloading file " + fileName, ToastLength.Long).Show();
            }
            catch (Exception)
            {
                OnFileDownloaded?.Invoke(this, new DownloadEventArgs(false));
            }
        }

        /// <summary>
        /// Maps a finished async operation to OnFileDownloaded, reporting success exactly when e
        /// carries no error.
        /// </summary>
        private void Completed(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            OnFileDownloaded?.Invoke(this, e.Error != null ? new DownloadEventArgs(false) : new DownloadEventArgs(true));
        }
    }
}
