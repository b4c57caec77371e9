using System;
using Xamarin.Forms;

namespace Mobile.UI.Common.CustomRenderer
{
	/// <summary>
	/// Shows the page at Uri in the platform's web view; the platform's renderer raises the page and
	/// swipe events and answers the button events.
	/// </summary>
	public class HybridWebView : View
	{
		public static readonly BindableProperty UriProperty =
			BindableProperty.Create(nameof(Uri), typeof(string), typeof(HybridWebView));

		public string Uri
		{
			get => (string)GetValue(UriProperty);
			set => SetValue(UriProperty, value);
		}

		public event EventHandler<WebNavigatingEventArgs> Navigating;
		public event EventHandler LoadFinished;
		public event EventHandler LeftSwipe;
		public event EventHandler RightSwipe;
		public event EventHandler ReloadButtonClicked;
		public event EventHandler BackButtonClicked;
		public event EventHandler ForwardButtonClicked;

		public void OnNavigating(Uri uri)
		{
			Navigating?.Invoke(this, new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = uri.ToString() }, uri.ToString()));
		}

		public void OnLoadFinished(object sender, EventArgs e) => LoadFinished?.Invoke(this, e);

		public void OnLeftSwipe(object sender, EventArgs e) => LeftSwipe?.Invoke(this, e);

		public void OnRightSwipe(object sender, EventArgs e) => RightSwipe?.Invoke(this, e);

		public void RegisterReloadButton_Clicked(object sender, EventArgs e) => ReloadButtonClicked?.Invoke(this, e);

		public void RegisterBackButton_Clicked(object sender, EventArgs e) => BackButtonClicked?.Invoke(this, e);

		public void RegisterForwardButton_Clicked(object sender, EventArgs e) => ForwardButtonClicked?.Invoke(this, e);

		/// <summary>
		/// Lets go of the renderer that answered the buttons, so this view no longer drives its web view.
		/// </summary>
		public void Cleanup()
		{
			ReloadButtonClicked = null;
			BackButtonClicked = null;
			ForwardButtonClicked = null;
		}
	}
}
