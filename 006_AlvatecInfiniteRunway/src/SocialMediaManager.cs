using Alvatec.Framework;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using Xamarin.Essentials;

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// Opens the publisher's social and support links. Handles come from
	/// PublisherConfiguration.json, keyed by the publisher name with spaces removed.
	/// </summary>
	class SocialMediaManager
	{
		public enum SocialNetwork
		{
			Facebook, Instagram, Twitter, Forum, Website, SupportEmail, YouTube
		}

		public static void OpenSocialNetwork(SocialNetwork network)
		{
			string matcher;
			matcher = ApplicationInfo.Publisher;
			matcher = matcher.Replace(" ", "");

			switch (network)
			{
				case SocialNetwork.Facebook:
					MiniLogger.Log("Opening " + network.ToString() + " to: " + GetAttribute("Facebook", matcher));
					Launcher.OpenAsync(new Uri("https://www.facebook.com/" + GetAttribute("Facebook", matcher)));
					break;
				// Instagram has no action here; selecting it does nothing.
				case SocialNetwork.Instagram:
					break;
				case SocialNetwork.Twitter:
					MiniLogger.Log("Opening " + network.ToString() + " to: " + GetAttribute("Twitter", matcher));
					Launcher.OpenAsync(new Uri("https://twitter.com/" + GetAttribute("Twitter", matcher)));
					break;
				case SocialNetwork.Forum:
					MiniLogger.Log("Opening " + network.ToString() + " to: " + GetAttribute("Forum", matcher));
					Launcher.OpenAsync(new Uri("https://" + GetAttribute("Forum", matcher)));
					break;
				case SocialNetwork.Website:
					MiniLogger.Log("Opening " + network.ToString() + " to: " + GetAttribute("Website", matcher));
					// Website entries are opened over http, while forum and video entries use
					// https.
					Launcher.OpenAsync(new Uri("http://" + GetAttribute("Website", matcher)));
					break;
				case SocialNetwork.YouTube:
					MiniLogger.Log("Opening " + network.ToString() + " to: " + GetAttribute("YouTube", matcher));
					Launcher.OpenAsync(new Uri("https://" + GetAttribute("YouTube", matcher)));
					break;
				case SocialNetwork.SupportEmail:
					Launcher.OpenAsync(new Uri("mailto:" + ApplicationInfo.GameSupportEmail));
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Returns an empty string without reading the file when no publisher is set.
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

		private static string ReadJSONLink(string attribute, string publisher)
		{
			string link = "";

			string fileName = "PublisherConfiguration.json";
			// The configuration file is read again on every lookup.
			JsonTextReader reader = AssetManager.Manager.LoadJsonFile(ApplicationInfo.AssetFile, fileName);

			var asJson = (JObject)JToken.ReadFrom(reader);

			if(publisher.Contains("-")){
				link = "";
			}

			// A missing publisher or a missing key gives an empty link, so only the bare base
			// address is opened.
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
