/*
 * Starts the app as the launcher does, then checks the portal page it loads, the web settings and
 * the layout of the top button grid.
 */
using System;
using System.IO;
using Xamarin.Forms;
using Xunit;

namespace Patient.Mobile.Tests
{
	public class StartTests
	{
		[Fact]
		public void LauncherStartsMainActivityWithThePortal()
		{
			var log = new StringWriter();
			// Captures standard output, which is where the stub log and toasts write.
			Console.SetOut(log);

			var app = new StartedApp();

			Assert.Contains("MainActivity is loaded.", log.ToString());
			Assert.IsType<Patient.Mobile.App>(Xamarin.Forms.Application.Current);
			Assert.Equal("https://portal.example/Partner/Account/Login", app.WebView.Url);
			Assert.True(app.WebView.Settings.JavaScriptEnabled);
			Assert.True(app.WebView.Settings.DomStorageEnabled);
			var topButtons = app.Page.FindByName<Grid>("TopButtonGrid");
			Assert.Equal(0, topButtons.RowDefinitions[0].Height.Value);
			Assert.Equal(-10, topButtons.Margin.Top);
		}
	}
}
