using Xunit;

public class LocalizationTests
{
    [Fact]
    public void SplitCsvLineKeepsQuotedCommasAndGivesOneEmptyCellForAnEmptyLine()
    {
        Assert.Equal(new[] { "1", "milfy", "a, b", "" }, LocalizationManager.SplitCsvLine("1,milfy,\"a, b\","));
        Assert.Equal(new[] { "" }, LocalizationManager.SplitCsvLine(""));
    }
}
