/*
 * Shows notams in a scrolling list split into Pinned, Events and All sections, and adds pinned
 * forum topics as extra entries. The first time ShowNotams is set, the three lists are created,
 * the control subscribes to NotamsManager updates and the feed load starts. Every set of
 * ShowNotams and every manager update then fetches forum data. Each fetch disposes the list box
 * and builds a new one from the lists, so the lists hold the state. FeedUrls must be set before
 * ShowNotams, because the load started there reads feedUrls.
 */
using Alvatec.Framework;
using Alvatec.Framework.Advanced;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Alvatec.InfiniteRunway.UI
{
    public class NotamsControl : Grid
    {
        ControlsListBox notamsListBox;

        float targetOpacity;

        List<Notam> announcmentNotams;
        List<Notam> allNotams;
        List<Notam> eventsNotams;

        string[] feedUrls;
        bool showNotams;

        public event EventHandler ItemClicked;

        /// <summary>
        /// Also hands the URLs to the shared NotamsManager.
        /// </summary>
        public string[] FeedUrls
        {
            set
            {
                feedUrls = value;
                NotamsManager.Shared.FeedUrls = value;
            }
        }
        public bool ShowNotams
        {
            set
            {
                showNotams = value;
                ShowNotamsInternal();
                GetForumData();
            }
        }
        /// <summary>
        /// Titles of notams to hide. GetForumData loops over this array, so a null value makes the
        /// fetch throw, and only the catch block runs.
        /// </summary>
        public string[] ExcludedTitles { get; set; }

        void OnItemClicked()
        {
            ItemClicked(this, EventArgs.Empty);
        }

        public NotamsControl()
        {

        }

        void LoadFailed()
        {

        }


        /// <summary>
        /// These classes mirror the forum's JSON. DataContractJsonSerializer matches their property
        /// names to the JSON keys, so the names must stay exactly as written.
        /// </summary>
        public class TopicPoster
        {
            public string description { get; set; }
            public int user_id { get; set; }
        }
        public class Topic
        {
            public string title { get; set; }
            public string slug { get; set; }
            public string created_at { get; set; }
            public bool pinned { get; set; }
            public string excerpt { get; set; }
            public TopicPoster[] posters { get; set; }
        }
        public class ForumUser
        {
            public int id { get; set; }
            public string username { get; set; }
            public string avatar_template { get; set; }
        }
        public class ForumData
        {
            public ForumUser[] users { get; set; }
            public Topics topic_list { get; set; }
        }
        public class Topics
        {
            public Topic[] topics { get; set; }
        }

        /// <summary>
        /// Downloads the topic list, merges pinned topics into allNotams, sorts each list newest
        /// first and rebuilds the list box. A network error, bad JSON or an unparsable created_at
        /// is written to the console, and the existing list box is left in place.
        /// </summary>
        async void GetForumData()
        {
            try
            {
                using (var http = new HttpClient())
                {
                    var searchResponse = await http.GetStringAsync("https://forum.example/t/131-3.json");
                    ForumData data;
                    using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(searchResponse)))
                    {
                        data = (ForumData)new DataContractJsonSerializer(typeof(ForumData)).ReadObject(stream);
                    }
                    // Both queries are lazy. allItems re-reads the three lists on every
                    // enumeration, so notams removed or added below are seen by later lookups.
                    var pinned = from n in data.topic_list.topics where n.pinned select n;
                    var allItems = announcmentNotams.Concat(eventsNotams).Concat(allNotams);

                    var excluded = new List<Notam>();

                    // Each excluded title matches the first notam with that title. That notam is
                    // taken out of the Pinned and Events lists but stays in allNotams.
                    foreach (var title in ExcludedTitles)
                    {
                        var notam = allItems.FirstOrDefault(c => c.Title == title);
                        if (notam != null)
                        {
                            excluded.Add(notam);
                            announcmentNotams.Remove(notam);
                            eventsNotams.Remove(notam);
                        }
                    }
                    // A pinned topic is skipped when its title is excluded or already present.
                    // Because allItems includes allNotams, a second pinned topic with the same
                    // title is skipped too.
                    foreach (var post in pinned)
                    {
                        if (excluded.Find(c => c.Title == post.title) != null)
                            continue;

                        var notts = allItems.FirstOrDefault(c => c.Title == post.title);
                        if (notts != null)
                        {
                            continue;
                        }
                        // The description ends with a Read More link, and both the link and Url
                        // are built from the topic's slug.
                        allNotams.Add(new Notam()
                        {
                            Created = DateTime.Parse(post.created_at),
                            Title = post.title,
                            Description = post.excerpt + " <a href=\"https://forum.example/t/" + post.slug + "/131/3\">Read More on IFChanges</a> ",
                            Url = "https://forum.example/t/" + post.slug + "/131/3"
                        });
                    }

                    // Comparing y to x sorts newest first: items created on days 1, 3 and 2 come
                    // out as 3, 2, 1.
                    announcmentNotams.Sort((x, y) => { return y.Created.CompareTo(x.Created); });
                    eventsNotams.Sort((x, y) => { return y.Created.CompareTo(x.Created); });
                    allNotams.Sort((x, y) => { return y.Created.CompareTo(x.Created); });

                    // Rebuild the list box so every fetch starts from an empty list.
                    if (notamsListBox != null)
                        notamsListBox.Dispose();
                    notamsListBox = Grid.Create<ControlsListBox>(this, s =>
                    {
                        s.Size = new SizeF(Size.Width, Size.Height);
                        s.HideScrollbar = true;
                        s.PanControlOrientation = ScrollDirectionMode.Vertical;
                    });

                    // PINNED NOTAMS 
                    {
                        // Pinned section: a titled divider, one 66-pixel row per announcement
                        // notam, then an untitled divider as a gap. Events follows the same
                        // pattern; All has no closing divider.
                        notamsListBox.AddElement<NotamDividerControl>(divider =>
                        {
                            divider.Text = "Pinned";
                            divider.Title.FlagChanged = true;
                        });
                        foreach (var n in announcmentNotams)
                        {
                            notamsListBox.AddElement<NotamItemControl>(n, o =>
                            {
                                o.Size = new SizeF(notamsListBox.Size.Width, 66);
                            });

                        }
                        notamsListBox.AddElement<NotamDividerControl>();
                    }

                    // EVENTS PINNED

                    {
                        notamsListBox.AddElement<NotamDividerControl>(divider =>
                    {
                        divider.Text = "Events";
                        divider.Title.FlagChanged = true;
                    });
                        foreach (var n in eventsNotams)
                        {
                            notamsListBox.AddElement<NotamItemControl>(n, o =>
                            {
                                o.Size = new SizeF(notamsListBox.Size.Width, 66);
                            });
                        }
                        notamsListBox.AddElement<NotamDividerControl>();
                    }

                    // ALL NOTAMS IN CHRONOLOGICAL ORDER

                    {
                        notamsListBox.AddElement<NotamDividerControl>(divider =>
                    {
                        divider.Text = "All";
                        divider.Title.FlagChanged = true;
                    });
                        foreach (var n in allNotams)
                        {
                            notamsListBox.AddElement<NotamItemControl>(n, o =>
                            {
                                o.Size = new SizeF(notamsListBox.Size.Width, 66);
                            });
                        }

                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }


        public override void Dispose()
        {
            base.Dispose();
            // Unsubscribes so the shared manager no longer calls back into the disposed control.
            NotamsManager.Shared.NotamsUpdateReceived -= notamsManager_NotamsUpdateReceived;
        }

        /// <summary>
        /// ShowNotamsInternal does nothing once the lists exist, so an update only refetches and
        /// rebuilds.
        /// </summary>
        void notamsManager_NotamsUpdateReceived(object sender, EventArgs e)
        {
            ShowNotamsInternal();
            GetForumData();
        }

        /// <summary>
        /// A null announcmentNotams marks the first call. Only then are the lists created, the
        /// update handler subscribed and the feed load started, so repeated calls never subscribe
        /// twice.
        /// </summary>
        void ShowNotamsInternal()
        {
            if (announcmentNotams == null)
            {
                announcmentNotams = new List<Notam>();
                eventsNotams = new List<Notam>();
                allNotams = new List<Notam>();
                if (notamsListBox != null)
                    notamsListBox.Dispose();
                notamsListBox = Grid.Create<ControlsListBox>(this, s =>
                {
                    s.Size = new SizeF(Size.Width, Size.Height);
                    s.HideScrollbar = true;
                    s.PanControlOrientation = ScrollDirectionMode.Vertical;
                });


                NotamsManager.Shared.NotamsUpdateReceived += notamsManager_NotamsUpdateReceived;
                NotamsManager.Shared.LoadUrlAsync(feedUrls);
            }
        }

        public override void Update(float p)
        {
            base.Update(p);
        }
    }
}
