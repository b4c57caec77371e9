using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Patient.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public App()
        {
            // Loads the XAML resources before MainPage is created so the page can use them.
            InitializeComponent();

            // The main page is built here, before OnStart runs, so it exists when the app first
            // shows.
            MainPage = new MainPage();
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
