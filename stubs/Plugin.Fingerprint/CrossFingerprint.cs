// Stand-in for Plugin.Fingerprint (the package is not served here): the fingerprint sensor is a
// device this machine lacks, so the host says whether one exists and what the finger's verdict
// is; by default there is no sensor and every check is refused.
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        public static HostFingerprint Current { get; } = new HostFingerprint();
    }

    public class HostFingerprint
    {
        /// <summary>
        /// Whether the device has a usable sensor; set by the host.
        /// </summary>
        public bool IsAvailable { get; set; }

        /// <summary>
        /// Whether the next finger is accepted; set by the host.
        /// </summary>
        public bool AcceptsFinger { get; set; }

        public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication) => Task.FromResult(IsAvailable);

        public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration configuration) =>
            Task.FromResult(new FingerprintAuthenticationResult { Authenticated = IsAvailable && AcceptsFinger });
    }
}

namespace Plugin.Fingerprint.Abstractions
{
    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }

        public string Title { get; }
        public string Reason { get; }
    }

    public class FingerprintAuthenticationResult
    {
        public bool Authenticated { get; set; }
    }
}
