// Starts the app as Android's launcher does: the activity marked MainLauncher = true, in a new process.
Android.App.Application.Launch(typeof(Patient.Mobile.Droid.MainActivity).Assembly);
