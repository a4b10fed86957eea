/*
 * Turns the publisher's name into links on social sites and opens them in the platform browser.
 * The name, with spaces removed, is the key looked up in PublisherConfiguration.json inside the
 * application's asset file, and each network's entry is read from under that key. SocialNetworks
 * lists the networks that have a non-empty entry. OpenSocialNetwork puts a scheme or site root in
 * front of the stored value. The support address comes from ApplicationInfo instead of the file.
 */
using Alvatec.Framework;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway
{
	class SocialMediaManager
	{
		/// <summary>
		/// SocialNetworks looks members up by their names, so renaming one changes the JSON key it
		/// reads; OpenSocialNetwork uses fixed key strings instead.
		/// </summary>
		public enum SocialNetwork
		{
			Facebook, Instagram, Twitter, Forum, Website, SupportEmail, YouTube
		}

		public static SocialMediaManager Instance { get; } = new SocialMediaManager();

		/// <summary>
		/// The networks the publisher has a link for, and the support address when there is one.
		/// </summary>
		public IEnumerable<SocialNetwork> SocialNetworks
		{
			get
			{
				// Example: the publisher "My Studio" becomes the key "MyStudio"; every network
				// except SupportEmail goes through GetAttribute and reads the configuration again.
				string matcher = ApplicationInfo.Publisher.Replace(" ", "");
				return Enum.GetValues<SocialNetwork>().Where(n => n == SocialNetwork.SupportEmail ? ApplicationInfo.GameSupportEmail != "" : GetAttribute(n.ToString(), matcher) != "");
			}
		}

		public static void OpenSocialNetwork(SocialNetwork network)
		{
			string matcher;
			matcher = ApplicationInfo.Publisher;
			matcher = matcher.Replace(" ", "");

			switch (network)
			{
				case SocialNetwork.Facebook:
					Log.Debug("{0}", "Opening " + network.ToString() + " to: " + GetAttribute("Facebook", matcher));
					Platform.OpenUrl("https://www.facebook.com/" + GetAttribute("Facebook", matcher));
					break;
				case SocialNetwork.Instagram:
					break;
				case SocialNetwork.Twitter:
					Log.Debug("{0}", "Opening " + network.ToString() + " to: " + GetAttribute("Twitter", matcher));
					Platform.OpenUrl("https://twitter.com/" + GetAttribute("Twitter", matcher));
					break;
				case SocialNetwork.Forum:
					Log.Debug("{0}", "Opening " + network.ToString() + " to: " + GetAttribute("Forum", matcher));
					Platform.OpenUrl("https://" + GetAttribute("Forum", matcher));
					break;
				case SocialNetwork.Website:
					Log.Debug("{0}", "Opening " + network.ToString() + " to: " + GetAttribute("Website", matcher));
					Platform.OpenUrl("http://" + GetAttribute("Website", matcher));
					break;
				case SocialNetwork.YouTube:
					Log.Debug("{0}", "Opening " + network.ToString() + " to: " + GetAttribute("YouTube", matcher));
					Platform.OpenUrl("https://" + GetAttribute("YouTube", matcher));
					break;
				case SocialNetwork.SupportEmail:
					Platform.OpenUrl("mailto:" + ApplicationInfo.GameSupportEmail);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Opens the tweet composer with the text, already escaped for a URI.
		/// </summary>
		public static void Tweet(string text)
		{
			Platform.OpenUrl("https://twitter.com/intent/tweet?text=" + text);
		}

		/// <summary>
		/// Tests ApplicationInfo.Publisher itself, not the space-stripped argument, and returns an
		/// empty string without reading the file when it is empty.
		/// </summary>
		private static string GetAttribute(string attribute, string publisher)
		{
			string link = "";

			if (ApplicationInfo.Publisher.Equals(""))
			{
				return "";
			}

			link = ReadJSONLink(attribute, publisher);
			return link;
		}

		/// <summary>
		/// Expects a root JSON object of publishers, each an object mapping network names to
		/// strings. Example: { "MyStudio": { "Twitter": "mystudio" } } gives "mystudio" for
		/// Twitter. A missing publisher or network yields an empty string, and a root that isn't an
		/// object makes the cast throw.
		/// </summary>
		private static string ReadJSONLink(string attribute, string publisher)
		{
			string link = "";

			string fileName = "PublisherConfiguration.json";
			JsonTextReader reader = AssetManager.Manager.LoadJsonFile(ApplicationInfo.AssetFile, fileName);

			var asJson = (JObject)JToken.ReadFrom(reader);

			if(publisher.Contains("-")){
				link = "";
			}

			if (asJson[publisher] != null)
			{
				if (asJson[publisher][attribute] != null)
				{
					link = asJson[publisher][attribute].ToString();
				}
				else
				{
					link = "";
				}
			}

			return link;
		}
	}
}
