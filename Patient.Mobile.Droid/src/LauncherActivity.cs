using Android.App;
using Android.OS;

namespace Patient.Mobile.Droid
{
    /// <summary>
    /// The activity that Android's launcher starts; it hands over to MainActivity.
    /// </summary>
    [Activity(Label = "Global Patient System", Icon = "@mipmap/icon", Theme = "@style/MainTheme", MainLauncher = true)]
    public class LauncherActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            StartActivity(typeof(MainActivity));
            Finish();
        }
    }
}
