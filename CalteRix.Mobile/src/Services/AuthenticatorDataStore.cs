/*
 * Stores one-time password configurations through the secure storage base class, and imports or
 * exports them as plain text holding one otpauth link per line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SimpleOTP.Models;

namespace CalteRix.Mobile.Services
{
    /// <summary>
    /// Stored one-time password entries; files hold one otpauth:// link a line.
    /// </summary>
    public class AuthenticatorDataStore : SecureStorageDataStore<OTPConfiguration>
    {
        public AuthenticatorDataStore() : base("otp-configurations", "otp-configurations.txt")
        {
        }

        protected override string GetId(OTPConfiguration item) => item.Id.ToString();

        /// <summary>
        /// Only issuer and account are compared, so re-importing an entry with a different secret
        /// is skipped.
        /// </summary>
        protected override bool IsSameEntry(OTPConfiguration stored, OTPConfiguration imported) =>
            stored.IssuerLabel == imported.IssuerLabel && stored.AccountName == imported.AccountName;

        protected override IEnumerable<OTPConfiguration> ReadFile(TextReader reader)
        {
            var entries = new List<OTPConfiguration>();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // Blank lines are skipped, and surrounding spaces are trimmed; a line new Uri
                // cannot parse throws, so the base import keeps nothing from that file.
                if (!string.IsNullOrWhiteSpace(line))
                    entries.Add(OTPConfiguration.GetConfiguration(new Uri(line.Trim())));
            }

            return entries;
        }

        /// <summary>
        /// Lines are joined with no trailing newline, so an empty store exports an empty string.
        /// </summary>
        protected override string WriteFile(IEnumerable<OTPConfiguration> items) =>
            string.Join(Environment.NewLine, items.Select(i => i.GetUri().AbsoluteUri));
    }
}
