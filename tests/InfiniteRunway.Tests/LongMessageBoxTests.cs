using System.Collections.Generic;
using Alvatec.InfiniteRunway;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("UI")]
    public class LongMessageBoxTests
    {
        // With no left label the large OK button is the only choice: the pair is hidden, and the
        // large button closes the box and answers true.
        [Fact]
        public void WithoutALeftLabelOnlyTheLargeOkButtonShowsAndAnswersTrue()
        {
            using var graphics = new UIGraphics();
            var container = new WindowContainer(1280, 720, new WindowContainer.PaddingRectangle());
            var intro = new IntroPage();
            container.Pages = new Stack<PageBase>(new PageBase[] { intro });
            var answers = new List<bool>();

            LongMessageBox.Show("Your flight was saved.", "Logbook", answers.Add, "");
            Assert.False(intro.UIManager.FindControl("cancelButton").Visibility);
            Assert.False(intro.UIManager.FindControl("okButton").Visibility);

            var button = intro.UIManager.FindControl("largeOKButton");
            PageNavigationTests.Tap(button);

            Assert.Equal(new[] { true }, answers);
            Assert.Single(intro.UIManager.Children);
        }
    }
}
