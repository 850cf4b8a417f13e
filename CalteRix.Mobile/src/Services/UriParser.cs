/*
 * Classifies scanned text as an OTP setup link, an in-app navigation path or a receiver
 * configuration, returning the kind and handing the parsed object back through model. Invalid or
 * incomplete input is reported by throwing, not through the return value; with otpOnly set,
 * anything but an otpauth link is rejected before other parsing.
 */
using System;
using System.Linq;
using System.Web;
using CalteRix.Mobile.Enums;
using CalteRix.Mobile.Models;
using SimpleOTP.Models;

namespace CalteRix.Mobile.Services
{
    public static class UriParser
    {
        public static LinkType ProcessUri(string text, out object model, bool otpOnly = false)
        {
            if(!Uri.TryCreate(text, UriKind.Absolute, out var uri))
                throw new UriFormatException("Provided text is not a valid URI");

            if (uri.Scheme == "otpauth")
            {
                model = OTPConfiguration.GetConfiguration(uri);
                
                return LinkType.OtpConfiguration;
            }

            if (otpOnly)
                throw new ArgumentException("Provided link is not a valid OTP AUTH URI");

            if (uri.Scheme == "ezl")
            {
                if(! new []{"navigate", "send"}.Contains(uri.Host) || string.IsNullOrWhiteSpace(uri.PathAndQuery))
                    throw new ArgumentException("Provided URI is malformed (ezl protocol detected)");
            }

            // This host check applies to any scheme, so an https link with host navigate also
            // yields Navigation; model is then the path plus query.
            if (uri.Host == "navigate")
            {
                model = uri.PathAndQuery;

                return LinkType.Navigation;
            }

            var query = HttpUtility.ParseQueryString(uri.Query);
            string targetResource = null;

            if (string.IsNullOrWhiteSpace(uri.LocalPath[1..]))
                throw new ArgumentNullException("Connection ID is not provided");

            if (string.IsNullOrWhiteSpace(query["key"]))
                throw new ArgumentNullException("Encryption key is not provided");

            if (!string.IsNullOrWhiteSpace(query["target"]))
            {
                // Keeps the last two dot-separated labels of target: a.b.c gives "b.c", while a
                // value with one dot or none is kept whole.
                var splitterIdx = query["target"].LastIndexOf('.');
                if (splitterIdx > 0)
                    splitterIdx = query["target"].LastIndexOf('.', splitterIdx - 1);

                targetResource = query["target"][(splitterIdx + 1)..];
            }

            model = new ReceiverInfo
            {
                ConnectionId = uri.LocalPath[1..],
                EncryptionKey = query["key"],
                Target = targetResource
            };
            
            return LinkType.TargetConfiguration;
        }
    }
}
