/*
 * Checks the loading frame, image blocking, history buttons and swipes, using the stub web view,
 * its clients and its gesture detector.
 */
using Android.Views;
using Xunit;

namespace Patient.Mobile.Tests
{
	public class WebViewTests
	{
		const string Portal = "https://portal.example/Partner/Account/Login";
		const string Home = "https://portal.example/Partner/Home";

		[Fact]
		public void PageStartShowsLoadingAndFinishHidesItWithImagesUnblocked()
		{
			var app = new StartedApp();
			var webView = app.WebView;
			webView.Settings.BlockNetworkImage = true;

			webView.WebViewClient.OnPageStarted(webView, Home, null);
			Assert.True(app.LoadingShown);
			// Images stay blocked partway through a load. They should be unblocked only after full
			// progress and the page finish.
			webView.WebChromeClient.OnProgressChanged(webView, 50);
			Assert.True(webView.Settings.BlockNetworkImage);
			webView.WebChromeClient.OnProgressChanged(webView, 100);
			webView.WebViewClient.OnPageFinished(webView, Home);

			Assert.False(app.LoadingShown);
			Assert.False(webView.Settings.BlockNetworkImage);
		}

		[Fact]
		public void BackAndForwardMoveThroughTheHistoryAndReloadLoadsThePortal()
		{
			var app = new StartedApp();
			// With only one page there is nothing to go back to, so the portal stays. The second
			// Forward, at the end of the history, likewise stays on Home.
			app.Click("BackButton");
			Assert.Equal(Portal, app.WebView.Url);

			app.WebView.LoadUrl(Home);
			app.Click("BackButton");
			Assert.Equal(Portal, app.WebView.Url);
			app.Click("ForwardButton");
			Assert.Equal(Home, app.WebView.Url);
			app.Click("ForwardButton");
			Assert.Equal(Home, app.WebView.Url);

			// Reload loads the portal as a new page after Home, so back becomes possible again.
			app.Click("ReloadButton");
			Assert.Equal(Portal, app.WebView.Url);
			Assert.True(app.WebView.CanGoBack());
		}

		/// <summary>
		/// Speed is distance over time. 300 px in 100 ms is 3000 px/s and swipes. 100 px in 10 ms
		/// is fast but too short, and 300 px in 2000 ms (150 px/s) is too slow, so neither swipes.
		/// </summary>
		[Theory]
		[InlineData(400, 100, 100, "left")]
		[InlineData(100, 400, 100, "right")]
		[InlineData(400, 300, 10, "")]
		[InlineData(400, 100, 2000, "")]
		public void OnlyAFastLongFlingSwipes(float fromX, float toX, long milliseconds, string swipes)
		{
			var app = new StartedApp();
			var raised = "";
			app.View.LeftSwipe += (sender, e) => raised += "left";
			app.View.RightSwipe += (sender, e) => raised += "right";

			app.WebView.OnTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, fromX, 0, 0));
			app.WebView.OnTouchEvent(MotionEvent.Obtain(0, milliseconds, MotionEventActions.Up, toX, 0, 0));

			Assert.Equal(swipes, raised);
		}
	}
}
