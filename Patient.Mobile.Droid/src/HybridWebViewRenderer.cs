/*
 * Shows the shared HybridWebView as an Android WebView and connects the two. The element's reload,
 * back and forward events drive the native view. Page start and finish, horizontal flings and
 * downloads flow back through WebClient, MyGestureListener and the dependency-resolved
 * IDownloader. ChromeClient opens an image chooser and grants camera or microphone only to the
 * start page's origin. The activity and context live in static fields set on each element change,
 * so ChromeClient needs an element to have been attached first. MainActivity must pass activity
 * results to ChromeClient.OnActivityResult for a chooser to finish.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.Widget;
using Android.Webkit;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Mobile.UI.Common.CustomRenderer;
using Patient.Mobile.Droid;
using Android.App;
using Android.Views;

[assembly: ExportRenderer(typeof(HybridWebView), typeof(HybridWebViewRenderer))]
namespace Patient.Mobile.Droid
{
    public class HybridWebViewRenderer : ViewRenderer<HybridWebView, Android.Webkit.WebView>, IDownloadListener
    {
        // ReSharper disable once InconsistentNaming
        HybridWebView _hybridWebView;

        bool _isExternal = false;
        /// <summary>
        /// Static, so every renderer and ChromeClient share these fields, and each OnElementChanged
        /// overwrites them with its own context. _appActivity is null when that context is not an
        /// Activity.
        /// </summary>
        static Context _appContext;
        Android.Webkit.WebView _webView = null;
        static Activity _appActivity = null;

        public HybridWebViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<HybridWebView> e)
        {
            base.OnElementChanged(e);

            _appContext = this.Context;
            _appActivity = this.Context as Activity;

            // The native view is built once per renderer and kept when the element is swapped;
            // passing true turns on the fling detector.
            if (Control == null)
            {
                SetNativeControl(new NativeWebView(this, true));
            }
            // Unhooks the previous element so its buttons stop steering this shared control.
            if (e.OldElement != null)
            {
                var oldElement = e.OldElement;
                oldElement.Cleanup();
                oldElement.ReloadButtonClicked -= ReloadButton_OnClicked;
                oldElement.BackButtonClicked -= BackButton_OnClicked;
                oldElement.ForwardButtonClicked -= ForwardButton_OnClicked;
            }

            _webView = Control;

            if (e.NewElement != null && _webView != null)
            {
                var hybridWebView = _hybridWebView = e.NewElement;
                hybridWebView.ReloadButtonClicked += ReloadButton_OnClicked;
                hybridWebView.BackButtonClicked += BackButton_OnClicked;
                hybridWebView.ForwardButtonClicked += ForwardButton_OnClicked;

                _isExternal = false;
                _webView.Settings.JavaScriptEnabled = true;
                _webView.Settings.JavaScriptCanOpenWindowsAutomatically = true;
                // With multiple windows off, links that ask for a new window load in this same
                // view.
                _webView.Settings.SetSupportMultipleWindows(false);
                _webView.Settings.AllowFileAccessFromFileURLs = true;
                _webView.Settings.AllowUniversalAccessFromFileURLs = true;
                _webView.Settings.TextZoom = 100;
                _webView.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;
                _webView.ScrollbarFadingEnabled = false;
                _webView.Settings.SetAppCacheEnabled(true);
                _webView.Settings.CacheMode = CacheModes.Normal;
                _webView.Settings.SetRenderPriority(Android.Webkit.WebSettings.RenderPriority.High);
                _webView.Settings.DomStorageEnabled = true;
                // Network images stay blocked until ChromeClient sees progress reach 100 and
                // clears this flag. Since the flag is only set here, later pages load images at
                // once.
                _webView.Settings.BlockNetworkImage = true;

                // Both clients capture the element's Uri at this moment, and WebClient holds the
                // renderer only weakly.
                _webView.SetWebViewClient(new WebClient(this, hybridWebView.Uri));
                _webView.SetWebChromeClient(new ChromeClient(hybridWebView.Uri));
                _webView.SetDownloadListener(this);
                _webView.LoadUrl(hybridWebView.Uri);
            }
        }

        /// <summary>
        /// Only the URL is used. The user agent, content disposition, MIME type and length are
        /// dropped, and the shared Downloads directory is passed as the folder.
        /// </summary>
        public void OnDownloadStart(string url, string userAgent, string contentDisposition, string mimetype, long contentLength)
        {
            DependencyService.Get<IDownloader>().DownloadFile(url, Android.OS.Environment.DirectoryDownloads);
        }

        internal class ChromeClient : WebChromeClient
        {
            /// <summary>
            /// Static, so only one upload can be pending at a time; a second chooser opened before
            /// a result arrives replaces the first callback.
            /// </summary>
            private static IValueCallback _mUploadMessage;
            /// <summary>
            /// Request code that tags this chooser's result; OnActivityResult ignores results that
            /// carry any other code.
            /// </summary>
            private const int FilechooserResultcode = 1;
            readonly string _urlString;

            public ChromeClient(string url)
            {
                _urlString = url;
            }

            /// <summary>
            /// Keeps the callback, then starts an image chooser from the shared activity. Returning
            /// true tells the WebView that the callback will be answered later, through
            /// MainActivity.OnActivityResult.
            /// </summary>
            public override bool OnShowFileChooser(Android.Webkit.WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams)
            {
                _mUploadMessage = filePathCallback;
                Intent intent = new Intent(Intent.ActionGetContent);
                intent.AddCategory(Intent.CategoryOpenable);
                intent.SetType("image/*");                 
                // Filter to only show results that can be "opened", such as
                // a file (as opposed to a list of contacts or timezones).
                // Create the file chooser intent.
                _appActivity.StartActivityForResult(Intent.CreateChooser(intent, "File Chooser"), FilechooserResultcode);
                return true;
            }

            /// <summary>
            /// Hands the chosen image to the page that opened the chooser, nothing when it was cancelled.
            /// </summary>
            public static void OnActivityResult(int requestCode, Result resultCode, Intent data)
            {
                if (requestCode == FilechooserResultcode && _mUploadMessage != null)
                {
                    // ParseResult yields null when the chooser was cancelled, and clearing the
                    // field afterwards means each callback gets exactly one answer.
                    _mUploadMessage.OnReceiveValue(FileChooserParams.ParseResult((int)resultCode, data));
                    _mUploadMessage = null;
                }
            }

            public override void OnPermissionRequest(PermissionRequest request)
            {
                // GetLeftPart(Authority) keeps the scheme, the host and any non-default port. A
                // page served over http instead of https, or on port 8443 of the same host,
                // therefore counts as another origin and is denied.
                _appActivity.RunOnUiThread(() =>
                {
                    // Only the portal's own pages may use the camera and microphone.
                    if (new System.Uri(request.Origin.ToString()).GetLeftPart(UriPartial.Authority) == new System.Uri(_urlString).GetLeftPart(UriPartial.Authority))
                    {
                        request.Grant(request.GetResources());
                    }
                    else
                    {
                        request.Deny();
                    }
                });
            }   

            public override void OnProgressChanged(Android.Webkit.WebView view, int newProgress)
            {
                base.OnProgressChanged(view, newProgress);
                if (newProgress == 100)
                {
                    view.Settings.BlockNetworkImage = false;
                }
            }
        }

        /// <summary>
        /// Called by WebClient to forward page start to the element; the URL must be absolute for
        /// System.Uri to parse it.
        /// </summary>
        private void OnPageStarted(string url)
        {
            _hybridWebView.OnNavigating(new System.Uri(url));
        }

        private void OnPageFinished()
        {
            _hybridWebView.OnLoadFinished(this, EventArgs.Empty);
        }

        private void ForwardButton_OnClicked(object sender, EventArgs e)
        {
            // Steps only when history allows, so clicks at either end of the history do nothing.
            if (Control.CanGoForward())
            {
                Control.GoForward();
            }
        }

        private void BackButton_OnClicked(object sender, EventArgs e)
        {
            if (Control.CanGoBack())
            {
                Control.GoBack();
            }
        }

        private void ReloadButton_OnClicked(object sender, EventArgs e)
        {
            // Loads the element's Uri, so reload returns to the start address rather than
            // refreshing the current page.
            Control.LoadUrl(Element.Uri);
        }

        #region InnerClass

        /// <summary>
        /// Relays page events to the renderer through a weak reference, so the WebView keeps no
        /// strong hold on it; events that arrive after the renderer is collected are dropped.
        /// </summary>
        class WebClient : WebViewClient
        {
            readonly WeakReference<HybridWebViewRenderer> _webHybrid;
            bool _isExternal;
            string _urlString;

            public WebClient(HybridWebViewRenderer webHybrid, string url)
            {
                _webHybrid = new WeakReference<HybridWebViewRenderer>(webHybrid);
                _isExternal = webHybrid._isExternal;
                _urlString = url;
            }

            public override void OnPageStarted(Android.Webkit.WebView view, string url, Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);

                if (_webHybrid != null && _webHybrid.TryGetTarget(out var hybridWebViewRenderer))
                {
                    hybridWebViewRenderer.OnPageStarted(url);
                }
            }

            public override void OnPageFinished(Android.Webkit.WebView view, string url)
            {
                base.OnPageFinished(view, url);

                if (_webHybrid != null && _webHybrid.TryGetTarget(out var hybridWebViewRenderer))
                {
                    hybridWebViewRenderer.OnPageFinished();
                }
            }
        }

        /// <summary>
        /// WebView subclass that lets an optional gesture detector watch every touch before normal
        /// handling.
        /// </summary>
        public class NativeWebView : Android.Webkit.WebView
        {
            // ReSharper disable once InconsistentNaming
            readonly GestureDetector _detector;
            readonly bool _enableDetector;

            public NativeWebView(HybridWebViewRenderer renderer,
                bool enableAdditionalTouchDetector) : base(renderer.Context)
            {
                _enableDetector = enableAdditionalTouchDetector;
                if (_enableDetector)
                {
                    var gestureListener = new MyGestureListener(renderer);
                    _detector = new GestureDetector(Context, gestureListener);
                }
            }

            /// <summary>
            /// Constructor the runtime uses to wrap an existing Java object; the detector stays off
            /// on this path.
            /// </summary>
            public NativeWebView(IntPtr ptr, global::Android.Runtime.JniHandleOwnership handle) : base(ptr, handle)
            {
            }

            public override bool OnTouchEvent(MotionEvent e)
            {
                // The detector's answer is ignored and the base class always handles the touch, so
                // scrolling and taps still reach the page.
                if (_enableDetector)
                {
                    _detector.OnTouchEvent(e);
                }

                return base.OnTouchEvent(e);
            }

            class MyGestureListener : GestureDetector.SimpleOnGestureListener
            {
                /// <summary>
                /// Velocities are in pixels per second and distances in pixels, as Android reports
                /// them.
                /// </summary>
                private const int SwipeThresholdVelocity = 200;
                private const int SwipeMinDistance = 120;
                private const int SwipeMaxOffPath = 200;
                private readonly WeakReference<HybridWebViewRenderer> _webHybrid;
                public MyGestureListener(HybridWebViewRenderer renderer)
                {
                    _webHybrid = new WeakReference<HybridWebViewRenderer>(renderer);
                }

                /// <summary>
                /// Raises a left or right swipe on the element for a horizontal fling that is both
                /// fast and long enough. For example, down at x=500 and up at x=300 with
                /// velocityX=-900 passes both tests (|−900|&gt;200 and 500−300=200&gt;120), so it
                /// raises a left swipe; a 100-pixel drag raises nothing.
                /// </summary>
                public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
                {
                    if (_webHybrid.TryGetTarget(out var renderer))
                    {
                        if (System.Math.Abs(velocityX) > SwipeThresholdVelocity)
                        {
                            if (e1.GetX() - e2.GetX() > SwipeMinDistance)
                            {
                                renderer.Element.OnLeftSwipe(this, EventArgs.Empty);
                            }
                            else if (e2.GetX() - e1.GetX() > SwipeMinDistance)
                            {
                                renderer.Element.OnRightSwipe(this, EventArgs.Empty);
                            }
                        }
                    }

                    // Returns the base result whatever was raised, so a swipe never claims the
                    // fling.
                    return base.OnFling(e1, e2, velocityX, velocityY);
                }
            }
        }

        #endregion
    }
}
