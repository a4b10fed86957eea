/*
 * Holds the key/value pairs returned by an authentication redirect, along with a timestamp set at
 * construction. Values come from a URI's query or fragment, from an existing dictionary, or
 * through Put. Get returns null for a missing key rather than throwing, and a later duplicate key
 * overwrites an earlier one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alvatec.InfiniteRunway
{
    public class WebAuthenticatorResult
    {
        public DateTimeOffset Timestamp { get; set; } = new DateTimeOffset(DateTime.UtcNow);
        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();

        public WebAuthenticatorResult()
        {
        }

        /// <summary>
        /// ParseQueryString does no percent-decoding, so values are stored as they appear in the
        /// URI's string form.
        /// </summary>
        public WebAuthenticatorResult(Uri uri)
        {
            foreach (var p in ParseQueryString(uri.ToString()))
            {
                Properties[p.Key] = p.Value;
            }
        }

        public WebAuthenticatorResult(IDictionary<string, string> properties)
        {
            foreach (var p in properties)
            {
                Properties[p.Key] = p.Value;
            }
        }

        public void Put(string key, string value)
        {
            Properties[key] = value;
        }

        public string Get(string key)
        {
            if (Properties.TryGetValue(key, out var value))
            {
                return value;
            }

            return null;
        }

        internal static IDictionary<string, string> ParseQueryString(string url)
        {
            var dictionary = new Dictionary<string, string>();
            if (string.IsNullOrWhiteSpace(url))
            {
                return dictionary;
            }

            if (!url.Contains("?") && !url.Contains("#"))
            {
                return dictionary;
            }

            var queryStringStartIndex = url.IndexOf('?');
            if (queryStringStartIndex < 0)
            {
                queryStringStartIndex = url.IndexOf('#');
            }

            if (url.Length - 1 < queryStringStartIndex + 1)
            {
                return dictionary;
            }

            var queryParameters = url.Substring(queryStringStartIndex + 1).Split('&');

            if (queryParameters == null || !queryParameters.Any())
            {
                return dictionary;
            }

            foreach (var queryParameter in queryParameters)
            {
                // Splits only on the first '=', so 'code=a=b' stores code as 'a=b'. A part with no
                // '=', such as 'flag', is skipped.
                var keyAndValue = queryParameter.Split(new[] { '=' }, 2);
                if (keyAndValue != null && keyAndValue.Length == 2)
                {
                    dictionary[keyAndValue[0]] = keyAndValue[1];
                }
            }

            return dictionary;
        }
    }
}
