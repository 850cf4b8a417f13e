// Stand-in for SimpleOTP's OTPConfiguration (the package is not served here): a time-based
// one-time password entry and its otpauth:// link.
using System;
using System.Web;

namespace SimpleOTP.Models
{
    public class OTPConfiguration
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string IssuerLabel { get; set; }
        public string AccountName { get; set; }
        /// <summary>
        /// Base32 key shared with the service.
        /// </summary>
        public string Secret { get; set; }

        /// <summary>
        /// Reads otpauth://totp/Issuer:Account?secret=...&amp;issuer=...; the issuer parameter wins
        /// over the label's prefix. Throws ArgumentException on a link it cannot use.
        /// </summary>
        public static OTPConfiguration GetConfiguration(Uri uri)
        {
            if (uri is null || uri.Scheme != "otpauth" || uri.Host != "totp")
                throw new ArgumentException("Only otpauth://totp links are supported");

            var query = HttpUtility.ParseQueryString(uri.Query);
            var secret = query["secret"];
            if (string.IsNullOrWhiteSpace(secret))
                throw new ArgumentException("The link has no secret");
            // Decoding checks that the secret is Base32.
            OtpNet.Base32Encoding.ToBytes(secret);

            var label = Uri.UnescapeDataString(uri.AbsolutePath.TrimStart('/'));
            var separator = label.IndexOf(':');
            var account = separator < 0 ? label : label[(separator + 1)..];
            if (string.IsNullOrWhiteSpace(account))
                throw new ArgumentException("The link has no account name");

            return new OTPConfiguration
            {
                IssuerLabel = query["issuer"] ?? (separator < 0 ? string.Empty : label[..separator]),
                AccountName = account.Trim(),
                Secret = secret
            };
        }

        /// <summary>
        /// The otpauth:// link of this entry; null while it has no account name or secret.
        /// </summary>
        public Uri GetUri()
        {
            if (string.IsNullOrWhiteSpace(AccountName) || string.IsNullOrWhiteSpace(Secret))
                return null;

            var issuer = Uri.EscapeDataString(IssuerLabel ?? string.Empty);
            var label = issuer.Length > 0 ? $"{issuer}:{Uri.EscapeDataString(AccountName)}" : Uri.EscapeDataString(AccountName);

            return new Uri($"otpauth://totp/{label}?secret={Uri.EscapeDataString(Secret)}&issuer={issuer}");
        }
    }
}
