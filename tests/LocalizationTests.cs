/*
 * Checks the localization layer: splitting a CSV line into cells, looking up a key the table
 * lacks, loading a table saved with CRLF line endings, and the dropdown sample scene's result
 * text.
 */
using Xunit;

public class LocalizationTests : GameTest
{
    [Fact]
    public void SplitCsvLineKeepsQuotedCommasAndGivesOneEmptyCellForAnEmptyLine()
    {
        // The trailing comma gives a last empty cell, and the quoted comma stays inside its cell
        // with the quotes dropped.
        Assert.Equal(new[] { "1", "milfy", "a, b", "" }, LocalizationManager.SplitCsvLine("1,milfy,\"a, b\","));
        Assert.Equal(new[] { "" }, LocalizationManager.SplitCsvLine(""));
    }

    [Fact]
    public void AKeyMissingFromTheTablesGivesTheKeyBack()
    {
        Program.Start("TitleScene");

        Assert.Equal("No such key", GlobalSettingController.GetInstance().GetText("No such key"));
        Assert.Equal("2番目のセリフ。\n続き。", LocalizationManager.Instance.GetText("2"));
    }

    [Fact]
    public void ACsvWithCrlfLineEndingsKeepsItsLastColumn()
    {
        var csv = System.IO.Path.Combine(System.AppContext.BaseDirectory, "Resources/i18n/Localization.csv");
        var text = System.IO.File.ReadAllText(csv);
        // The shared table is rewritten in place, so the finally block puts the original text back
        // before any assertion runs; without it, later tests would load the CRLF copy.
        System.IO.File.WriteAllText(csv, text.Replace("\n", "\r\n"));
        try
        {
            Program.Start("TitleScene");
        }
        finally
        {
            System.IO.File.WriteAllText(csv, text);
        }

        // "chime" sits in the last column, so a trailing carriage return left on the cell would
        // make this comparison fail.
        Assert.Equal("chime", LocalizationManager.Instance.Get("7", "SE"));
    }

    [Fact]
    public void DropdownSampleShowsBothValuesOrTheErrorWhileThePlaceholderIsUnset()
    {
        Program.Start("DropdownSample");

        Assert.Contains("text DropdownSample/Text: Error: Please make a selection", Run("click DropdownSample/Button"));
        var screen = Run("set DropdownSample/Dropdown 1", "set DropdownSample/DropdownWithPlaceholder 2", "click DropdownSample/Button");
        Assert.Contains("text DropdownSample/Text: Selected values:\\n1 - 2", screen);
    }
}
