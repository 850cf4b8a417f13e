/*
 * Runs xUnit checks that drive the app through AppHarness. The link tests parse ezl and otpauth
 * strings with UriParser. The ordering test stores credentials through the registered data store
 * and reads them back through CredentialListViewModel. The converter test calls the page
 * converters directly. The tests that touch settings, storage or Application.Current call
 * FreshInstall and then Start first.
 */
using System;
using System.Globalization;
using System.Linq;
using CalteRix.Mobile.Enums;
using CalteRix.Mobile.Helpers.Converters;
using CalteRix.Mobile.Models;
using CalteRix.Mobile.Services;
using CalteRix.Mobile.ViewModels;
using Xamarin.Forms;
using Xunit;
using static CalteRix.Mobile.Tests.AppHarness;

namespace CalteRix.Mobile.Tests
{
    /// <summary>
    /// Rules the app rests on: link parsing, the list's orders and the pages' converters.
    /// </summary>
    public class RulesTests
    {
        [Fact]
        public void ReceiverLinksKeepTheSiteAndDecodedKey()
        {
            // The key arrives percent-encoded as a%2Bb%3D and must come out as a+b=, while the
            // host login.mail.example.com is cut down to its last two labels, example.com.
            var type = Services.UriParser.ProcessUri("ezl://send/conn1?key=a%2Bb%3D&target=login.mail.example.com", out var model);
            var receiver = (ReceiverInfo)model;

            Assert.Equal(LinkType.TargetConfiguration, type);
            Assert.Equal(("conn1", "a+b=", "example.com"), (receiver.ConnectionId, receiver.EncryptionKey, receiver.Target));

            // A single-label host such as localhost is kept whole.
            Services.UriParser.ProcessUri("ezl://send/conn1?key=k&target=localhost", out model);
            Assert.Equal("localhost", ((ReceiverInfo)model).Target);
            // A link with no target yields a null Target rather than an error.
            Services.UriParser.ProcessUri("ezl://send/conn1?key=k", out model);
            Assert.Null(((ReceiverInfo)model).Target);
        }

        [Fact]
        public void MalformedLinksAreRefused()
        {
            // Each case pins the exception type the parser must throw: unparseable text, an
            // unknown link host, a missing key or connection id, a receiver link when only OTP
            // links are allowed, and an otpauth link carrying only a label.
            Assert.Throws<UriFormatException>(() => Services.UriParser.ProcessUri("not a link", out _));
            Assert.Throws<ArgumentException>(() => Services.UriParser.ProcessUri("ezl://other/conn1?key=k", out _));
            Assert.Throws<ArgumentNullException>(() => Services.UriParser.ProcessUri("ezl://send/conn1", out _));
            Assert.Throws<ArgumentNullException>(() => Services.UriParser.ProcessUri("ezl://send/?key=k", out _));
            Assert.Throws<ArgumentException>(() => Services.UriParser.ProcessUri("ezl://send/conn1?key=k", out _, otpOnly: true));
            Assert.Throws<ArgumentException>(() => Services.UriParser.ProcessUri("otpauth://totp/Mail:alice", out _));
        }

        [Fact]
        public void CreationOrderSurvivesEdits()
        {
            FreshInstall();
            SettingsService.StartupPage = StartupPage.Credentials;
            SettingsService.OrderCredentials = SortBy.CreationDateNewFirst;
            Start();
            var store = DependencyService.Get<IDataStore<CredentialModel>>();
            var first = new CredentialModel { Name = "First", Password = "1" };
            store.AddItemAsync(first).Wait();
            store.AddItemAsync(new CredentialModel { Name = "Second", Password = "2" }).Wait();
            // The edit must leave First in its original slot, so creation order follows the add
            // order and not the time of the last change.
            first.Name = "First edited";
            store.UpdateItemAsync(first).Wait();

            var list = ViewModel<CredentialListViewModel>();
            list.SearchQuery = string.Empty;
            Assert.Equal(new[] { "Second", "First edited" }, list.Credentials.Select(c => c.Name));
            // Changing SortMode alone must re-sort Credentials, with no further calls.
            list.SortMode = SortBy.CreationDateOldFirst;
            Assert.Equal(new[] { "First edited", "Second" }, list.Credentials.Select(c => c.Name));
        }

        [Fact]
        public void ConvertersFormatCodesExpiryAndSubtitles()
        {
            FreshInstall();
            Start(privacyAccepted: false);
            var culture = CultureInfo.InvariantCulture;
            var expiry = new OtpExpirationBarConverter();
            var subtitle = new CredentialSubtitleConverter();

            // Codes are padded to six digits and split into two groups of three, so 42 becomes 000
            // 042.
            Assert.Equal("000 042", new OtpCodeConverter().Convert(42, typeof(string), null, culture));
            // The parameter is passed as a string, and with 15 seconds left and "150" the bar
            // value must be 75.
            Assert.Equal(75d, expiry.Convert(TimeSpan.FromSeconds(15), typeof(double), "150", culture));
            // Asking for Color picks a theme resource by time left: 25 seconds gives Success, 15
            // gives ThemePrimary, 8 gives SevereWarning and 2 gives Error.
            Assert.Equal(Application.Current.Resources["Success"], expiry.Convert(TimeSpan.FromSeconds(25), typeof(Color), null, culture));
            Assert.Equal(Application.Current.Resources["ThemePrimary"], expiry.Convert(TimeSpan.FromSeconds(15), typeof(Color), null, culture));
            Assert.Equal(Application.Current.Resources["SevereWarning"], expiry.Convert(TimeSpan.FromSeconds(8), typeof(Color), null, culture));
            Assert.Equal(Application.Current.Resources["Error"], expiry.Convert(TimeSpan.FromSeconds(2), typeof(Color), null, culture));
            // Login and site are joined with " | ", and a credential with neither shows a fixed
            // mask of ten bullets.
            Assert.Equal("alice | mail.example.com", subtitle.Convert(new CredentialModel { Login = "alice", TargetResource = "mail.example.com" }, typeof(string), null, culture));
            Assert.Equal("••••••••••", subtitle.Convert(new CredentialModel(), typeof(string), null, culture));
        }
    }
}
