// Stand-in for Xamarin.Essentials' FilePicker (its netstandard build only throws): there is no
// picker dialog here, so the host names the file the user picks.
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public static class FilePicker
    {
        /// <summary>
        /// The file the user picks next; null is a cancelled picker.
        /// </summary>
        public static string PickedFile { get; set; }

        public static Task<FileResult> PickAsync() =>
            Task.FromResult(PickedFile is null ? null : new FileResult(PickedFile));
    }
}
