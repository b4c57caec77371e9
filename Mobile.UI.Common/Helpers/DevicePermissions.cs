using System.Threading.Tasks;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace Mobile.UI.Common.Helpers
{
	public static class DevicePermissions
	{
		/// <summary>
		/// Asks the user for the camera; the task ends with the answer.
		/// </summary>
		public static Task<PermissionStatus> CheckCameraPermission()
		{
			return CrossPermissions.Current.RequestPermissionAsync<CameraPermission>();
		}
	}
}
