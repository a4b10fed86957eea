using System.Collections.Generic;
using Alvatec.InfiniteRunway;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("UI")]
    public class DialogTests
    {
        // An alert shown over the current page sits among the page's roots, which the page draws
        // and hands the touches to; its second button closes it and answers SecondaryAction.
        [Fact]
        public void AlertOverAPageAnswersWithTheButtonTappedAndCloses()
        {
            using var graphics = new UIGraphics();
            var container = new WindowContainer(1280, 720, new WindowContainer.PaddingRectangle());
            var intro = new IntroPage();
            container.Pages = new Stack<PageBase>(new PageBase[] { intro });
            var answers = new List<ModalAlert.ModalAlertResult>();

            ModalAlert.Show("Warning", "Change it?", "Cancel", "Confirm", true, answers.Add);
            var button = intro.UIManager.FindControl("secondaryActionButton");
            Assert.NotNull(button);
            Assert.Equal(2, intro.UIManager.Children.Count);

            PageNavigationTests.Tap(button);

            Assert.Equal(new[] { ModalAlert.ModalAlertResult.SecondaryAction }, answers);
            Assert.Single(intro.UIManager.Children);
        }
    }
}
