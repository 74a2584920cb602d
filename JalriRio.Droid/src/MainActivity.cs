/*
 * Launcher activity that starts the Xamarin.Forms app, recording the screen width before the
 * shared App is loaded.
 */
using Android.App;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace JalriRio.Droid
{
    [Activity(Label = "Manual de Calidad", Icon = "@drawable/icon", MainLauncher = true, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class MainActivity : FormsApplicationActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Converts pixels to density-independent units: 1080 pixels at density 3.0 gives 360.
            App.ScreenWidth = (int)(Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density);
            // Forms must be initialised before LoadApplication.
            Forms.Init(this, bundle);
            LoadApplication(new App());
            this.ActionBar.SetIcon(Android.Resource.Color.Transparent);

        }
    }
}
