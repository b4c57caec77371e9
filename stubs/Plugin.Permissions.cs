// Stand-in for Plugin.Permissions (not served by NuGet): the members the app calls. A request goes to the
// current activity as Android's RequestPermissions and ends when OnRequestPermissionsResult brings the answer.
using System.Threading.Tasks;
using Android.Content.PM;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
	public enum PermissionStatus { Denied, Granted }
}

namespace Plugin.Permissions
{
	public abstract class BasePermission
	{
		protected BasePermission(string name) => Name = name;

		public string Name { get; }
	}

	public class CameraPermission : BasePermission
	{
		public CameraPermission() : base("android.permission.CAMERA") { }
	}

	public static class CrossPermissions
	{
		public static PermissionsImplementation Current => PermissionsImplementation.Current;
	}

	public class PermissionsImplementation
	{
		const int RequestCode = 25;
		TaskCompletionSource<PermissionStatus> _request;

		public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

		public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new()
		{
			return Task.FromResult(Status(Xamarin.Essentials.Platform.CurrentActivity.CheckSelfPermission(new T().Name)));
		}

		public Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new()
		{
			// This asks the activity every time, even for a permission already granted, whereas
			// the plugin returns Granted at once without asking.
			_request = new TaskCompletionSource<PermissionStatus>();
			Xamarin.Essentials.Platform.CurrentActivity.RequestPermissions(new[] { new T().Name }, RequestCode);
			return _request.Task;
		}

		public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
		{
			if (requestCode == RequestCode && grantResults.Length > 0)
				_request?.TrySetResult(Status(grantResults[0]));
		}

		static PermissionStatus Status(Permission permission) => permission == Permission.Granted ? PermissionStatus.Granted : PermissionStatus.Denied;
	}
}
