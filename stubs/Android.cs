// Stand-in for Android itself (Mono.Android's types that the app calls); the device is not rebuilt. What an
// activity asks of the system is recorded; toasts and the log go to standard output.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("tests")]

namespace Android.Runtime
{
	public enum JniHandleOwnership { DoNotTransfer }

	public class GeneratedEnumAttribute : Attribute { }

	public static class ResourceIdManager
	{
		public static void UpdateIdValues() { }
	}
}

namespace Android.OS
{
	public class Bundle : Dictionary<string, object> { }

	public static class Environment
	{
		public const string DirectoryDownloads = "Download";
	}
}

namespace Android.Util
{
	public static class Log
	{
		public static void Debug(string tag, string message) => Console.WriteLine($"D/{tag}: {message}");
	}
}

namespace Android.Graphics
{
	public class Bitmap { }
}

namespace Android.Net
{
	public class Uri
	{
		readonly string _uri;

		Uri(string uri) => _uri = uri;

		/// <summary>
		/// A string without a colon gives its whole text as the scheme here, where Android gives
		/// null.
		/// </summary>
		public string Scheme => _uri.Split(':')[0];

		public static Uri Parse(string uri) => new Uri(uri);

		public override string ToString() => _uri;
	}
}

namespace Android.Content.PM
{
	[Flags]
	public enum ConfigChanges { Orientation = 1, ScreenSize = 2 }

	public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.Content
{
	public class Context
	{
		public const string DownloadService = "download";

		/// <summary>
		/// Creates the activity and runs its OnCreate at once, with a null bundle, on the calling
		/// thread; Android starts the activity later, through the system.
		/// </summary>
		public void StartActivity(Type type)
		{
			var activity = (Activity)Activator.CreateInstance(type);
			Application.Context.Activities.Add(activity);
			activity.OnCreate(null);
		}

		/// <summary>
		/// Any other service name gives null here, where Android returns that service.
		/// </summary>
		public object GetSystemService(string name) => name == DownloadService ? Application.Context.DownloadManager : null;

		public Permission CheckSelfPermission(string permission) =>
			Application.Context.Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
	}

	public class Intent
	{
		public const string ActionGetContent = "android.intent.action.GET_CONTENT";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string CategoryOpenable = "android.intent.category.OPENABLE";
		public const string ExtraIntent = "android.intent.extra.INTENT";
		public const string ExtraTitle = "android.intent.extra.TITLE";

		public Intent(string action = null) => Action = action;

		public string Action { get; }
		public List<string> Categories { get; } = new List<string>();
		public string Type { get; private set; }
		public Android.Net.Uri Data { get; set; }
		public Bundle Extras { get; } = new Bundle();

		public void AddCategory(string category) => Categories.Add(category);

		public void SetType(string type) => Type = type;

		public static Intent CreateChooser(Intent target, string title)
		{
			var chooser = new Intent(ActionChooser);
			chooser.Extras[ExtraIntent] = target;
			chooser.Extras[ExtraTitle] = title;
			return chooser;
		}
	}
}

namespace Android.App
{
	public enum Result { Canceled = 0, Ok = -1 }

	public class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
	}

	public class Application : Context
	{
		public static Application Context { get; private set; }

		/// <summary>The activities that this process started and has not finished.</summary>
		public List<Activity> Activities { get; } = new List<Activity>();
		public DownloadManager DownloadManager { get; } = new DownloadManager();
		internal HashSet<string> Granted { get; } = new HashSet<string>();

		/// <summary>
		/// Starts the app in a new process, as the launcher does: its activity marked MainLauncher = true.
		/// </summary>
		public static void Launch(Assembly app)
		{
			Context = new Application();
			Context.StartActivity(app.GetTypes().Single(type => type.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
		}
	}

	public class Activity : Context
	{
		public List<(Intent Intent, int RequestCode)> StartedForResult { get; } = new List<(Intent, int)>();
		public List<(string[] Permissions, int RequestCode)> PermissionRequests { get; } = new List<(string[], int)>();

		protected internal virtual void OnCreate(Bundle savedInstanceState) { }

		protected internal virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

		/// <summary>The user's answer: the device keeps what was granted.</summary>
		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
		{
			// Android's base method does nothing and the system keeps the grants. Here the grant
			// set changes only when this base runs, so an override that skips base leaves
			// CheckSelfPermission's answer unchanged.
			for (var i = 0; i < permissions.Length; i++)
			{
				if (grantResults[i] == Permission.Granted)
					Application.Context.Granted.Add(permissions[i]);
				else
					Application.Context.Granted.Remove(permissions[i]);
			}
		}

		public void StartActivityForResult(Intent intent, int requestCode) => StartedForResult.Add((intent, requestCode));

		public void RequestPermissions(string[] permissions, int requestCode) => PermissionRequests.Add((permissions, requestCode));

		/// <summary>
		/// Runs the action at once on the calling thread; Android posts it to the UI thread when it
		/// is called from another thread.
		/// </summary>
		public void RunOnUiThread(Action action) => action();

		public void Finish() => Application.Context.Activities.Remove(this);
	}

	public enum DownloadVisibility { VisibleNotifyCompleted }

	public class DownloadManager
	{
		public List<Request> Queue { get; } = new List<Request>();

		public long Enqueue(Request request)
		{
			Queue.Add(request);
			// The queue length serves as the id, so the first request gets 1; Android takes its
			// ids from its download store.
			return Queue.Count;
		}

		public class Request
		{
			public Request(Android.Net.Uri uri)
			{
				if (uri.Scheme != "http" && uri.Scheme != "https")
					throw new ArgumentException("Can only download HTTP/HTTPS URIs: " + uri);
				Uri = uri;
			}

			public Android.Net.Uri Uri { get; }
			public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();
			public string Title { get; private set; }
			public string Destination { get; private set; }

			public void AddRequestHeader(string header, string value) => Headers[header] = value;

			/// <summary>
			/// This setter and the roaming and notification setters ignore their argument, unlike
			/// Android's, which store it on the request.
			/// </summary>
			public void SetDescription(string description) { }

			public void SetTitle(string title) => Title = title;

			public void SetAllowedOverRoaming(bool allowed) { }

			public void SetNotificationVisibility(DownloadVisibility visibility) { }

			public void SetDestinationInExternalPublicDir(string dirType, string subPath) => Destination = dirType + "/" + subPath;
		}
	}
}

namespace Android.Widget
{
	public enum ToastLength { Short, Long }

	public class Toast
	{
		readonly string _text;

		Toast(string text) => _text = text;

		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

		public void Show() => Console.WriteLine("Toast: " + _text);
	}
}

namespace Android.Views
{
	public enum ScrollbarStyles { OutsideOverlay }

	public enum MotionEventActions { Down = 0, Up = 1 }

	public class View
	{
		public View(Context context) => Context = context;

		public View(IntPtr javaReference, JniHandleOwnership transfer) { }

		public Context Context { get; }

		public virtual bool OnTouchEvent(MotionEvent e) => false;
	}

	public class MotionEvent
	{
		float _x;

		public MotionEventActions Action { get; private set; }
		public long EventTime { get; private set; }

		public float GetX() => _x;

		public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) =>
			new MotionEvent { EventTime = eventTime, Action = action, _x = x };
	}

	/// <summary>Reports a fling on touch-up, with the velocity from the down to the up event.</summary>
	public class GestureDetector
	{
		readonly SimpleOnGestureListener _listener;
		MotionEvent _down;

		public GestureDetector(Context context, SimpleOnGestureListener listener) => _listener = listener;

		public bool OnTouchEvent(MotionEvent e)
		{
			if (e.Action == MotionEventActions.Down)
				_down = e;
			if (e.Action != MotionEventActions.Up || _down == null)
				return true;
			// Android reports a fling only past a minimum speed and distance. Here every up after
			// a down reports one, at a speed of distance over at least 1 ms: 400 to 100 px in 100
			// ms gives -3000 px/s.
			var seconds = Math.Max(e.EventTime - _down.EventTime, 1) / 1000f;
			return _listener.OnFling(_down, e, (e.GetX() - _down.GetX()) / seconds, 0);
		}

		public class SimpleOnGestureListener
		{
			public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
		}
	}
}

namespace Android.Webkit
{
	public enum CacheModes { Normal }

	public interface IValueCallback
	{
		void OnReceiveValue(object value);
	}

	public interface IDownloadListener
	{
		void OnDownloadStart(string url, string userAgent, string contentDisposition, string mimetype, long contentLength);
	}

	public class WebSettings
	{
		public enum RenderPriority { Normal, High }

		public bool JavaScriptEnabled { get; set; }
		public bool JavaScriptCanOpenWindowsAutomatically { get; set; }
		public bool AllowFileAccessFromFileURLs { get; set; }
		public bool AllowUniversalAccessFromFileURLs { get; set; }
		public int TextZoom { get; set; }
		public CacheModes CacheMode { get; set; }
		public bool DomStorageEnabled { get; set; }
		public bool BlockNetworkImage { get; set; }

		public void SetSupportMultipleWindows(bool support) { }

		public void SetAppCacheEnabled(bool enabled) { }

		public void SetRenderPriority(RenderPriority priority) { }
	}

	public class WebView : View
	{
		readonly List<string> _history = new List<string>();
		int _index = -1;

		public WebView(Context context) : base(context) { }

		public WebView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public WebSettings Settings { get; } = new WebSettings();
		public ScrollbarStyles ScrollBarStyle { get; set; }
		public bool ScrollbarFadingEnabled { get; set; }
		public WebViewClient WebViewClient { get; private set; } = new WebViewClient();
		public WebChromeClient WebChromeClient { get; private set; } = new WebChromeClient();
		public IDownloadListener DownloadListener { get; private set; }
		public string Url => _index < 0 ? null : _history[_index];

		public void SetWebViewClient(WebViewClient client) => WebViewClient = client;

		public void SetWebChromeClient(WebChromeClient client) => WebChromeClient = client;

		public void SetDownloadListener(IDownloadListener listener) => DownloadListener = listener;

		/// <summary>A new page drops the pages ahead of this one.</summary>
		public void LoadUrl(string url)
		{
			_history.RemoveRange(_index + 1, _history.Count - _index - 1);
			_history.Add(url);
			Show(_history.Count - 1);
		}

		public bool CanGoBack() => _index > 0;

		public bool CanGoForward() => _index < _history.Count - 1;

		public void GoBack() => Show(_index - 1);

		public void GoForward() => Show(_index + 1);

		/// <summary>
		/// The page start, full progress and page finish all run here in turn, before LoadUrl,
		/// GoBack or GoForward returns; Android loads in the background.
		/// </summary>
		void Show(int index)
		{
			_index = index;
			Android.Util.Log.Debug("WebView", "Loading " + Url);
			WebViewClient.OnPageStarted(this, Url, null);
			WebChromeClient.OnProgressChanged(this, 100);
			WebViewClient.OnPageFinished(this, Url);
		}
	}

	public class WebViewClient
	{
		public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon) { }

		public virtual void OnPageFinished(WebView view, string url) { }
	}

	public class WebChromeClient
	{
		public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) => false;

		public virtual void OnPermissionRequest(PermissionRequest request) { }

		public virtual void OnProgressChanged(WebView view, int newProgress) { }

		public class FileChooserParams
		{
			public static Android.Net.Uri[] ParseResult(int resultCode, Intent data) =>
				resultCode == (int)Result.Ok && data?.Data != null ? new[] { data.Data } : null;
		}
	}

	public class PermissionRequest
	{
		public const string ResourceVideoCapture = "android.webkit.resource.VIDEO_CAPTURE";
		public const string ResourceAudioCapture = "android.webkit.resource.AUDIO_CAPTURE";

		readonly string[] _resources;

		public PermissionRequest(Android.Net.Uri origin, params string[] resources) => (Origin, _resources) = (origin, resources);

		public Android.Net.Uri Origin { get; }

		public string[] Granted { get; private set; }

		public bool Denied { get; private set; }

		public string[] GetResources() => _resources;

		public void Grant(string[] resources) => Granted = resources;

		public void Deny() => Denied = true;
	}

	public class CookieManager
	{
		readonly Dictionary<string, string> _cookies = new Dictionary<string, string>();

		public static CookieManager Instance { get; } = new CookieManager();

		public string GetCookie(string url) => _cookies.TryGetValue(new System.Uri(url).Host, out var cookie) ? cookie : null;

		/// <summary>
		/// Cookies are keyed by host alone, so a new value replaces every earlier cookie of that
		/// host; Android keeps cookies per name and path.
		/// </summary>
		public void SetCookie(string url, string value) => _cookies[new System.Uri(url).Host] = value;
	}
}
