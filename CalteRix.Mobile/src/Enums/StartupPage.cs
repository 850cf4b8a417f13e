/*
 * Choices of startup page, with implicit values 0, 1 and 2.
 */
namespace CalteRix.Mobile.Enums
{
    public enum StartupPage
    {
        Scanner,
        Credentials,
        Authenticator
    }
}
