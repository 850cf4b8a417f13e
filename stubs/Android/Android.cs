// Stand-in for the parts of Mono.Android that AndroidAppService calls (there is no Android here):
// the package's version comes from the host, a toast is printed, external storage is a folder of
// this machine and finishing an activity marks it finished.
using System;

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags
    {
        MatchAll = 0x20000
    }

    public class PackageInfo
    {
        public string VersionName { get; set; }
        public long LongVersionCode { get; set; }
    }

    public class PackageManager
    {
        private readonly string _packageName;
        private readonly PackageInfo _package;

        public PackageManager(string packageName, PackageInfo package)
        {
            _packageName = packageName;
            _package = package;
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) =>
            packageName == _packageName ? _package : throw new ArgumentException($"Package {packageName} is not installed");
    }
}

namespace Android.Content
{
    /// <summary>
    /// The installed application's context: its package name and the package manager that knows
    /// its version.
    /// </summary>
    public class Context
    {
        public Context(string packageName, PM.PackageInfo package)
        {
            PackageName = packageName;
            PackageManager = new PM.PackageManager(packageName, package);
        }

        public string PackageName { get; }
        public PM.PackageManager PackageManager { get; }
    }
}

namespace Android.App
{
    public static class Application
    {
        /// <summary>
        /// Set by the host when it starts the application.
        /// </summary>
        public static Content.Context Context { get; set; }
    }

    public class Activity
    {
        public bool IsFinishing { get; private set; }

        public void Finish()
        {
            IsFinishing = true;
            Console.WriteLine("Activity finished");
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short,
        Long
    }

    public class Toast
    {
        private readonly string _text;

        private Toast(string text)
        {
            _text = text;
        }

        public static Toast MakeText(Content.Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => Console.WriteLine($"Toast: {_text}");
    }
}

namespace Android.OS
{
    public static class Environment
    {
        public const string DirectoryDownloads = "Download";

        /// <summary>
        /// Root of the shared storage: a folder of this machine, which the host may choose.
        /// </summary>
        public static Java.IO.File ExternalStorageDirectory { get; set; } =
            new Java.IO.File(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "calterix-external-storage"));

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var directory = new Java.IO.File(ExternalStorageDirectory, type);
            System.IO.Directory.CreateDirectory(directory.AbsolutePath);
            return directory;
        }
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public File(File parent, string child) : this(System.IO.Path.Combine(parent.AbsolutePath, child))
        {
        }

        public string AbsolutePath { get; }
    }

    public class FileOutputStream
    {
        private readonly System.IO.FileStream _stream;

        public FileOutputStream(File file)
        {
            _stream = new System.IO.FileStream(file.AbsolutePath, System.IO.FileMode.Create);
        }

        public void Write(byte[] buffer) => _stream.Write(buffer, 0, buffer.Length);

        public void Close() => _stream.Dispose();
    }
}

namespace Plugin.CurrentActivity
{
    public class CurrentActivity
    {
        /// <summary>
        /// The activity on screen; set by the host.
        /// </summary>
        public Android.App.Activity Activity { get; set; }
    }

    public static class CrossCurrentActivity
    {
        public static CurrentActivity Current { get; } = new CurrentActivity();
    }
}
