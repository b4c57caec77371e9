/*
 * Hosts the Xamarin.Forms app. OnCreate initialises Xamarin.Essentials and then Forms before
 * loading App, and the two result callbacks pass system answers on to the libraries and views that
 * asked for them. Rotation and screen-size changes are declared as handled, so Android keeps this
 * activity, and the web view inside it, instead of recreating them. MainLauncher is false, so this
 * is not the launcher entry.
 */
using Android;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Xamarin.Essentials;
using Xamarin.Forms;
using Android.Util;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Plugin.Permissions;

namespace Patient.Mobile.Droid
{
    [Activity(Label = "Global Patient System", Icon = "@mipmap/icon", Theme = "@style/MainTheme", MainLauncher = false, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        static readonly string TAG = "X:" + typeof(MainActivity).Name;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App());
            Log.Debug(TAG, "MainActivity is loaded.");
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Each permission answer goes to both Essentials and Plugin.Permissions before
            // reaching the base class.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Every activity result is passed on, and ChromeClient acts only on its own chooser
            // code, which completes a pending web upload.
            HybridWebViewRenderer.ChromeClient.OnActivityResult(requestCode, resultCode, data);
        }
    }
}
