using System.Linq;
using System.Threading;
using Mobile.UI.Common.CustomRenderer;
using Patient.Mobile;
using Patient.Mobile.Droid;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Xunit;

// Forms' static state is shared: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Patient.Mobile.Tests
{
	/// <summary>The app started as the launcher starts it, and its own objects.</summary>
	class StartedApp
	{
		public readonly MainActivity Activity;
		public readonly MainPage Page;
		public readonly HybridWebView View;
		public readonly HybridWebViewRenderer Renderer;

		public StartedApp()
		{
			// xunit's context would wait for the app's async void camera request, which the user answers later.
			SynchronizationContext.SetSynchronizationContext(null);
			Android.App.Application.Launch(typeof(MainActivity).Assembly);
			Activity = Android.App.Application.Context.Activities.OfType<MainActivity>().Single();
			Page = (MainPage)Xamarin.Forms.Application.Current.MainPage;
			View = Page.FindByName<HybridWebView>("BrowserHybridWebView");
			Renderer = (HybridWebViewRenderer)Platform.GetRenderer(View);
		}

		public Android.Webkit.WebView WebView => Renderer.Control;

		public Android.App.DownloadManager DownloadManager => Android.App.Application.Context.DownloadManager;

		public void Click(string button) => ((IButtonController)Page.FindByName<Button>(button)).SendClicked();

		public bool LoadingShown => Page.FindByName<Frame>("Loading").IsVisible;
	}
}
