/*
 * Starts a new game from the title and checks that home shows the opening line after 40 frames.
 */
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void NewGameFromTheTitleReachesHomeAndShowsTheOpeningLine()
    {
        Program.Start("TitleScene");

        Program.Run("click Title/start");
        Program.Run("wait 40");

        var screen = Program.Print();
        Assert.StartsWith("== homeScene", screen);
        Assert.Contains("text TextPlayer/textBg/text: 1番目のセリフ。", screen);
    }
}
