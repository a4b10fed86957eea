using System.Collections.Generic;
using System.Linq;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.UI;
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

        // The settings page shown over the settings of a first start, as the game loads them.
        private static SettingsPage FirstStartSettingsPage()
        {
            ApplicationSettings.Instance = new ApplicationSettings();
            var container = new WindowContainer(1280, 720, new WindowContainer.PaddingRectangle());
            var page = new SettingsPage(0);
            container.Pages = new Stack<PageBase>(new PageBase[] { page });
            return page;
        }

        // The general tab lists the settings as rows; tapping a row's box flips that one setting.
        [Fact]
        public void TappingASettingsBoxFlipsItsSetting()
        {
            using var graphics = new UIGraphics();
            var page = FirstStartSettingsPage();

            // The rows are named by their texts, not by the keys of them.
            Assert.DoesNotContain(page.UIManager.Children.SelectMany(Below).OfType<TextBlock>(), t => t.Text != null && t.Text.StartsWith("Settings."));
            var box = page.UIManager.Children.SelectMany(Below).OfType<Alvatec.InfiniteRunway.CheckBox>().First();
            var before = BoolSettings();

            PageNavigationTests.Tap(box);

            var after = BoolSettings();
            Assert.Single(before.Keys, k => before[k] != after[k]);
        }

        private static Dictionary<string, object> AllSettings()
        {
            return typeof(ApplicationSettings).GetProperties()
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .ToDictionary(p => p.Name, p => p.GetValue(ApplicationSettings.Instance));
        }

        // An enum row's button opens the menu of the enum's values; tapping another value writes
        // it to that setting and closes the menu.
        [Fact]
        public void ChoosingAValueInAnEnumMenuWritesItsSetting()
        {
            using var graphics = new UIGraphics();
            var page = FirstStartSettingsPage();

            // The first row, the language, asks before it changes; the second changes at once.
            PageNavigationTests.Tap(page.UIManager.Children.SelectMany(Below).OfType<EnumButton>().ElementAt(1));
            var menu = page.UIManager.Children.OfType<ContextMenuEx>().Single();
            var before = AllSettings();
            var row = Below(menu).OfType<ContextMenuItemEx>().Last(r => r.DataContext is ListBoxItem item && item.RelativeObject is System.Enum && !before.ContainsValue(item.RelativeObject));
            PageNavigationTests.Tap(row);

            var after = AllSettings();
            var changed = Assert.Single(before.Keys, k => !Equals(before[k], after[k]));
            Assert.Equal(((ListBoxItem)row.DataContext).RelativeObject, after[changed]);
            Assert.DoesNotContain(menu, page.UIManager.Children);
        }

        // Tapping an enum row's button again while its menu is open lists each value once.
        [Fact]
        public void TappingAnEnumButtonAgainListsItsValuesOnce()
        {
            using var graphics = new UIGraphics();
            var page = FirstStartSettingsPage();
            var button = page.UIManager.Children.SelectMany(Below).OfType<EnumButton>().ElementAt(1);

            PageNavigationTests.Tap(button);
            var menu = page.UIManager.Children.OfType<ContextMenuEx>().Single();
            var rows = menu.Elements.Count;
            PageNavigationTests.Tap(button);

            Assert.Equal(rows, menu.Elements.Count);
        }
    }
}
