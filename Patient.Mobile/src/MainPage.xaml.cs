/*
 * Hosts a hybrid web view with reload, back and forward buttons and a loading indicator. The
 * constructor resolves the downloader, subscribes to its event, sizes the top button grid per
 * platform and wires the web view's navigation events. Loading becomes visible on Navigating and
 * hidden on LoadFinished or on a download event. Each time the page appears, camera permission is
 * checked.
 */
using System;
using System.ComponentModel;
using Mobile.UI.Common.CustomRenderer;
using Mobile.UI.Common.Helpers;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Patient.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(false)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// A platform implementation must be registered with DependencyService, because the
        /// constructor subscribes to its event.
        /// </summary>
        private readonly IDownloader _downloader = DependencyService.Get<IDownloader>();
        public MainPage()
        {
            InitializeComponent();
            _downloader.OnFileDownloaded += OnFileDownloaded;

            // iOS keeps a 25-unit first row above the buttons; other platforms collapse it to
            // zero.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    TopButtonGrid.RowDefinitions[0].Height = new GridLength(25);
                    break;
                case Device.Android:
                    TopButtonGrid.RowDefinitions[0].Height = new GridLength(0);
                    // Android also pulls the grid up 10 units with a negative top margin.
                    TopButtonGrid.Margin = new Thickness(0, -10, 0, 0);
                    break;
                default:
                    TopButtonGrid.RowDefinitions[0].Height = new GridLength(0);
                    break;
            }

			BrowserHybridWebView.Navigating += BrowserHybridWebView_OnNavigating;
            BrowserHybridWebView.LoadFinished += BrowserHybridWebView_OnLoadFinished;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance and is not awaited, so the page carries on while the check
            // runs.
            RunTimePermission();
        }

        public async void RunTimePermission()
        {
            // The camera check is only called when the status is anything other than Granted.
            if (await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>() != PermissionStatus.Granted)
            {
                await DevicePermissions.CheckCameraPermission();
            }
        }

        private void BrowserHybridWebView_OnNavigating(object sender, EventArgs eventArgs)
        {
            Loading.IsVisible = true;
        }

        private void BrowserHybridWebView_OnLoadFinished(object sender, EventArgs eventArgs)
        {
            Loading.IsVisible = false;
        }

        private void ReloadButton_OnClicked(object sender, EventArgs e)
        {
            // Each toolbar button hands its click to the web view's matching handler.
            BrowserHybridWebView.RegisterReloadButton_Clicked(sender, e);
        }

        private void BackButton_OnClicked(object sender, EventArgs e)
        {
            BrowserHybridWebView.RegisterBackButton_Clicked(sender, e);
        }

        private void ForwardButton_OnClicked(object sender, EventArgs e)
        {
            BrowserHybridWebView.RegisterForwardButton_Clicked(sender, e);
        }

        private void OnFileDownloaded(object sender, DownloadEventArgs e)
        {
            // Hides the indicator whatever FileSaved reports.
            Loading.IsVisible = false;
        }
    }
}
