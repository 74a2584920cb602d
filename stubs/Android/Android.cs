// Stand-in for the Android API that the app's head calls (Android.App, Android.Content, Android.OS,
// Android.Util, Android.Resource, Java.Lang). It renders nothing: it holds the called members only,
// so that the head builds and runs on a plain .NET machine under StandIn.Host.
using System;
using System.IO;

namespace Java.Lang
{
    public class Object
    {
    }
}

namespace Android
{
    public static class Resource
    {
        public static class Color
        {
            public const int Transparent = 17170445;
        }
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        public int WidthPixels = 1080;
        public float Density = 3.0f;
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
    }

    /// <summary>
    /// The app's assets: the files under Assets/ beside the running program. A missing folder lists
    /// as empty, as on Android.
    /// </summary>
    public class AssetManager
    {
        static string raiz = Path.Combine(AppContext.BaseDirectory, "Assets");

        public string[] List(string path)
        {
            string dir = Path.Combine(raiz, path);
            return Directory.Exists(dir) ? Array.ConvertAll(Directory.GetFiles(dir), Path.GetFileName) : new string[0];
        }

        public Stream Open(string fileName)
        {
            return File.OpenRead(Path.Combine(raiz, fileName));
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        public Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();
        public Android.Content.Res.AssetManager Assets { get; } = new Android.Content.Res.AssetManager();
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public class ActionBar
    {
        public int Icon { get; private set; }

        public void SetIcon(int resId)
        {
            Icon = resId;
        }
    }

    public static class Application
    {
        public static Android.Content.Context Context { get; } = new Android.Content.Context();
    }

    /// <summary>
    /// An activity's life: StandIn.Host creates it and calls OnCreate; pause and resume come from the
    /// host; FinishAffinity ends it.
    /// </summary>
    public class Activity : Android.Content.Context
    {
        public ActionBar ActionBar { get; } = new ActionBar();
        public bool IsFinishing { get; private set; }
        public event EventHandler Finished;

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnResume()
        {
        }

        public void FinishAffinity()
        {
            IsFinishing = true;
            Finished?.Invoke(this, EventArgs.Empty);
        }

        internal void create(Android.OS.Bundle bundle) { OnCreate(bundle); }
        internal void pause() { OnPause(); }
        internal void resume() { OnResume(); }
    }
}
