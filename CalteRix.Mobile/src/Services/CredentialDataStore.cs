/*
 * Stores credentials through the secure storage base class, and imports or exports them as CSV via
 * CsvHelper, reading and writing CredentialModel records with invariant culture.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CalteRix.Mobile.Models;
using CsvHelper;

namespace CalteRix.Mobile.Services
{
    /// <summary>
    /// Stored passwords; files are Chromium's password CSV (name,url,username,password).
    /// </summary>
    public class CredentialDataStore : SecureStorageDataStore<CredentialModel>
    {
        public CredentialDataStore() : base("credentials", "passwords.csv")
        {
        }

        protected override string GetId(CredentialModel item) => item.Id;

        /// <summary>
        /// All four fields must match, so a changed password imports as a second entry beside the
        /// old one.
        /// </summary>
        protected override bool IsSameEntry(CredentialModel stored, CredentialModel imported) =>
            stored.Name == imported.Name
            && stored.TargetResource == imported.TargetResource
            && stored.Login == imported.Login
            && stored.Password == imported.Password;

        protected override IEnumerable<CredentialModel> ReadFile(TextReader reader)
        {
            using var csv = new CsvReader(reader, CultureInfo.InvariantCulture);
            // The list reads the whole file here, so a malformed row throws before anything is kept.
            return new List<CredentialModel>(csv.GetRecords<CredentialModel>());
        }

        protected override string WriteFile(IEnumerable<CredentialModel> items)
        {
            using var writer = new StringWriter();
            using var csv = new CsvWriter(writer, CultureInfo.InvariantCulture);
            csv.WriteRecords(items);
            // The buffered CsvWriter output must be flushed into the StringWriter before its text
            // is read, or rows can be missing from the result.
            csv.Flush();
            return writer.ToString();
        }
    }
}
