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

			app.Activity.OnRequestPermissionsResult(requestCode, permissions, new[] { answer });
			app.Page.SendDisappearing();
			app.Page.SendAppearing();

			Assert.Equal(status, await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>());
			Assert.Equal(requests, app.Activity.PermissionRequests.Count);
		}

		[Fact]
		public void APagesCameraAndMicrophoneRequestIsGranted()
		{
			var app = new StartedApp();
			var request = new PermissionRequest(PermissionRequest.ResourceVideoCapture, PermissionRequest.ResourceAudioCapture);

			app.WebView.WebChromeClient.OnPermissionRequest(request);

			Assert.Equal(request.GetResources(), request.Granted);
		}
	}
}
