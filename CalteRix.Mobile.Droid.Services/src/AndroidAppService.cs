/*
 * Provides the Android side of the app service, calling platform APIs directly. It closes the
 * current activity, reports the installed version, writes text files to the public Downloads
 * folder and shows toasts.
 */
using Android.Content.PM;
using Android.Widget;
using CalteRix.Mobile.Services;

namespace CalteRix.Mobile.Droid.Services
{
    public class AndroidAppService : IAppService
    {
        public void CloseApp()
        {
            // Finishes only the activity the plugin currently tracks, not the whole process.
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.Finish();
        }

        public string GetVersion()
        {
            var version = Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, PackageInfoFlags.MatchAll);
            // A version name "1.2" with code 5 yields "1.2 (5)".
            return $"{version.VersionName} ({version.LongVersionCode})";
        }

        public string SaveFile(string fileName, string content)
        {
            var downloadFile = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads), fileName);

            // Opened without append, so an existing file of the same name is overwritten.
            Java.IO.FileOutputStream stream = new Java.IO.FileOutputStream(downloadFile);
            stream.Write(System.Text.Encoding.UTF8.GetBytes(content));
            stream.Close();

            return downloadFile.AbsolutePath;
        }

        public void SendToast(string message)
        {
            Toast.MakeText(Android.App.Application.Context, message, ToastLength.Long).Show();
        }
    }
}
