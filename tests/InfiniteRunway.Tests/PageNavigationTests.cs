using System;
using System.Collections.Generic;
using System.Reflection;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace InfiniteRunway.Tests
{
    // Controls load their fonts through the rendering context, which needs a graphics device: a
    // hidden game's, under xvfb-run (Mesa's software OpenGL), made on the test's own thread.
    // MonoGame takes the first thread that used it for its UI thread, so that is set to this one
    // first. The tests of this collection run after the others, one at a time, so no other
    // context replaces theirs meanwhile.
    public class UIGraphics : IDisposable
    {
        private readonly Game game;

        public UIGraphics()
        {
            typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading").GetField("_mainThreadId", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Environment.CurrentManagedThreadId);
            game = new Game();
            ((IGraphicsDeviceManager)new GraphicsDeviceManager(game)).CreateDevice();
            new RenderingContext(null, game.GraphicsDevice, null);
        }

        public void Dispose()
        {
            game.Dispose();
        }
    }

    [CollectionDefinition("UI", DisableParallelization = true)]
    public class UICollection
    {
    }

    [Collection("UI")]
    public class PageNavigationTests
    {
        // A tap: finger 0 goes down in the middle of the button and comes up at once.
        internal static void Tap(UIControl button)
        {
            Tap(button, button.Bounds.Center.ToVector2());
        }

        internal static void Tap(UIControl button, Vector2 at)
        {
            var touch = new TouchActionEventArgs(0, TouchLocationState.Pressed, at, at);
            var touches = new List<TouchActionEventArgs> { touch };
            button.SetState(new List<int> { 0 }, 1, touches);
            button.SendMessages(touches);
            touch.State = TouchLocationState.Released;
            button.SendMessages(touches);
        }

        [Fact]
        public void HelpOnIntroPageOpensTheControllerLayoutAndOkGoesBack()
        {
            using var graphics = new UIGraphics();
            var container = new WindowContainer(1280, 720, new WindowContainer.PaddingRectangle());
            var intro = new IntroPage();
            container.Pages = new Stack<PageBase>(new PageBase[] { intro });

            Tap(intro.UIManager.FindControl("helpButton"));
            Assert.IsType<ControllerLayoutPage>(container.CurrentPage);
            Assert.Equal(2, container.Pages.Count);

            Tap(container.CurrentPage.UIManager.FindControl("okButton"));
            Assert.Same(intro, container.CurrentPage);
            Assert.Single(container.Pages);
        }

        [Fact]
        public void SettingsOnIntroPageOpensTheSettingsAndBackReturns()
        {
            using var graphics = new UIGraphics();
            ApplicationSettings.Instance = new ApplicationSettings();
            var container = new WindowContainer(1280, 720, new WindowContainer.PaddingRectangle());
            var intro = new IntroPage();
            container.Pages = new Stack<PageBase>(new PageBase[] { intro });

            Tap(intro.UIManager.FindControl("settingsButton"));
            Assert.IsType<SettingsPage>(container.CurrentPage);

            container.GoBack();
            Assert.Same(intro, container.CurrentPage);
        }

        [Fact]
        public void AboutOnSettingsOpensTheAboutPageItsCreditsAndBack()
        {
            using var graphics = new UIGraphics();
            ApplicationSettings.Instance = new ApplicationSettings();
            var container = new WindowContainer(1280, 720, new WindowContainer.PaddingRectangle());
            var settings = new SettingsPage(0);
            container.Pages = new Stack<PageBase>(new PageBase[] { settings });

            Tap(settings.UIManager.FindControl("aboutButton"));
            var about = Assert.IsType<AboutPage>(container.CurrentPage);

            Tap(about.UIManager.FindControl("creditsButton"));
            Assert.IsType<CreditsPage>(container.CurrentPage);
            Tap(container.CurrentPage.UIManager.FindControl("backButton"));
            Assert.Same(about, container.CurrentPage);

            Tap(about.UIManager.FindControl("backButton"));
            Assert.Same(settings, container.CurrentPage);
        }

        // The callsign page, opened over the settings page, with a stand-in cloud server on a free port offering its
        // own callsigns, or the manifest given.
        static void OnCallSignPage(string manifest, Action<WindowContainer, SettingsPage, Alvatec.InfiniteRunway.UI.CallSignSelectionPage> steps)
        {
            using var graphics = new UIGraphics();
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new InfiniteRunway.Server.CloudServer(port);
            if (manifest != null)
                server.CallsignManifest = manifest;
            server.Start();
            try
            {
                ApplicationSettings.Instance = new ApplicationSettings() { CloudServer = server.Address };
                var container = new WindowContainer(1280, 720, new WindowContainer.PaddingRectangle());
                var settings = new SettingsPage(0);
                container.Pages = new Stack<PageBase>(new PageBase[] { settings });

                var page = new Alvatec.InfiniteRunway.UI.CallSignSelectionPage();
                container.Navigate(page);
                steps(container, settings, page);
            }
            finally
            {
                server.Stop();
            }
        }

        // The callsign page reads the callsigns on offer from the cloud server when it opens; its
        // footer's back button returns to the page that opened it.
        [Fact]
        public void CallSignPageLoadsTheManifestAndBackReturns()
        {
            OnCallSignPage(null, (container, settings, page) =>
            {
                Assert.NotNull(page.database.Data);

                Tap(page.Footer.Control.Children[2]);
                Assert.Same(settings, container.CurrentPage);
            });
        }

        // A general aviation code with a suffix start range and no variants comes first in its
        // own order: picking it offers suffixes from its own start range.
        [Fact]
        public void AGeneralAviationCodeWithAStartRangeOffersItsSuffixes()
        {
            OnCallSignPage(@"{ ""airline"": [], ""ga"": [ { ""countryName"": ""Germany"", ""format"": ""D-####"", ""prefix"": ""D"", ""validationString"": ""^D-[A-Z]{4}$"" } ],
                ""data"": [ { ""callsign"": ""D"", ""list"": {}, ""suffixStartRange"": 11, ""global"": true, ""aithrContent"": false } ] }", (container, settings, page) =>
            {
                object Field(string name) => typeof(Alvatec.InfiniteRunway.UI.CallSignSelectionPage).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);

                ((ListBox)Field("gaTelephonyCodesListbox")).SelectedIndex = 0;

                Assert.Equal("D#011", ((TextBlock)Field("gaCallSignTextBlock")).Text);
                Assert.Equal("011", ((ListBox)Field("gaSuffixListbox")).Items[0].Text);
            });
        }
    }
}
