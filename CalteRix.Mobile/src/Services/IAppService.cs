namespace CalteRix.Mobile.Services
{
    /// <summary>
    /// What the platform does for the shared code; the platform project registers it with
    /// DependencyService.
    /// </summary>
    public interface IAppService
    {
        void CloseApp();

        /// <summary>
        /// Version text shown to the user.
        /// </summary>
        string GetVersion();

        /// <summary>
        /// Saves the text into the user's downloads; returns the file's path.
        /// </summary>
        string SaveFile(string fileName, string content);

        void SendToast(string message);
    }
}
