/*
 * Holds one saved credential; the Name attributes map the first four properties to CSV column
 * headers, while UseCount and Id stay out of CSV reading and writing.
 */
using System;
using CsvHelper.Configuration.Attributes;

namespace CalteRix.Mobile.Models
{
    public class CredentialModel
    {
        [Name("name")]
        public string Name { get; set; }

        [Name("url")]
        public string TargetResource { get; set; }

        [Name("username")]
        public string Login { get; set; }
        
        [Name("password")]
        public string Password { get; set; }

        [Ignore]
        public int UseCount { get; set; }
        
        
        /// <summary>
        /// Each new instance gets a fresh GUID string.
        /// </summary>
        [Ignore]
        public string Id { get; set; } = Guid.NewGuid().ToString();
    }
}
