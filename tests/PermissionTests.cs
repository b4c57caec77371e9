/*
 * Checks the camera request the app makes when it starts, and how the app answers a web page's
 * camera and microphone request, by driving the stub activity and chrome client directly.
 */
using System.Threading.Tasks;
using Android.Content.PM;
using Android.Webkit;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xunit;

namespace Patient.Mobile.Tests
{
	public class PermissionTests
	{
		[Theory]
		[InlineData(Permission.Granted, PermissionStatus.Granted, 1)]
		[InlineData(Permission.Denied, PermissionStatus.Denied, 2)]
		public async Task TheCameraIsAskedForEachTimeThePageAppearsUntilGranted(Permission answer, PermissionStatus status, int requests)
		{
			var app = new StartedApp();
			var (permissions, requestCode) = Assert.Single(app.Activity.PermissionRequests);
			Assert.Equal(new[] { "android.permission.CAMERA" }, permissions);

			// The answer reaches the app through the activity's callback. A granted camera should
			// leave one request after the page appears again; a denied one should bring a second.
			app.Activity.OnRequestPermissionsResult(requestCode, permissions, new[] { answer });
			app.Page.SendDisappearing();
			app.Page.SendAppearing();

			Assert.Equal(status, await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>());
			Assert.Equal(requests, app.Activity.PermissionRequests.Count);
		}

		[Fact]
		public void ThePortalsCameraAndMicrophoneRequestIsGrantedAndAnotherSitesDenied()
		{
			var app = new StartedApp();
			var request = new PermissionRequest(Android.Net.Uri.Parse("https://portal.example/"), PermissionRequest.ResourceVideoCapture, PermissionRequest.ResourceAudioCapture);
			var other = new PermissionRequest(Android.Net.Uri.Parse("https://other.example/"), PermissionRequest.ResourceVideoCapture);

			// Both requests go to the chrome client that the renderer installed. Only the origin
			// differs: the portal gets every resource it asked for, and the other site is denied.
			app.WebView.WebChromeClient.OnPermissionRequest(request);
			app.WebView.WebChromeClient.OnPermissionRequest(other);

			Assert.Equal(request.GetResources(), request.Granted);
			Assert.Null(other.Granted);
			Assert.True(other.Denied);
		}
	}
}
