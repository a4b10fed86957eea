using System.Collections.Generic;
using System.Linq;
using Alvatec.InfiniteRunway;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("UI")]
    public class SettingsTests
    {
        private static IEnumerable<UIControl> Below(UIControl control)
        {
            yield return control;
            if (control is ContainerControl container && container.Children != null)
                foreach (var child in container.Children.ToList())
                    foreach (var below in Below(child))
                        yield return below;
        }

        private static Dictionary<string, bool> BoolSettings()
        {
            var settings = ApplicationSettings.Instance;
            return typeof(ApplicationSettings).GetProperties()
                .Where(p => p.PropertyType == typeof(bool) && p.CanRead && p.GetIndexParameters().Length == 0)
                .ToDictionary(p => p.Name, p => (bool)p.GetValue(settings));
        }

        // The general tab lists the settings as rows; tapping a row's box flips that one setting.
        [Fact]
        public void TappingASettingsBoxFlipsItsSetting()
        {
            using var graphics = new UIGraphics();
            // The settings of a first start, as the game loads them.
            ApplicationSettings.Instance = new ApplicationSettings();
            var container = new WindowContainer(1280, 720, new WindowContainer.PaddingRectangle());
            var page = new SettingsPage(0);
            container.Pages = new Stack<PageBase>(new PageBase[] { page });

            var box = page.UIManager.Children.SelectMany(Below).OfType<CheckBox>().First();
            var before = BoolSettings();

            var touch = new TouchActionEventArgs(0, TouchLocationState.Pressed, box.Bounds.Center.ToVector2(), box.Bounds.Center.ToVector2());
            var touches = new List<TouchActionEventArgs> { touch };
            box.SetState(new List<int> { 0 }, 1, touches);
            box.SendMessages(touches);
            touch.State = TouchLocationState.Released;
            box.SendMessages(touches);

            var after = BoolSettings();
            Assert.Single(before.Keys, k => before[k] != after[k]);
        }
    }
}
