// Stand-in for Xamarin.Essentials' Android-only Platform (the served netstandard build has none): it keeps the
// activity that the app runs in.
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
	public static class Platform
	{
		public static Activity CurrentActivity { get; private set; }

		public static void Init(Activity activity, Bundle bundle) => CurrentActivity = activity;

		// Essentials' own permission requests end here; the app makes none.
		public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
	}
}
