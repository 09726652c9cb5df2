/*
 * Checks GetStringToDate: eight-digit dates gain slashes, already separated dates pass through
 * unchanged, and a four-character string throws ArgumentException.
 */
using CYRODEX.Shared.StringHelper;

namespace Allevik.Scoms.Tests;

public class StringHelperTests
{
    [Fact]
    public void GetStringToDateFormatsCompactDatesAndKeepsSeparatedOnes()
    {
        Assert.Equal("2024/01/05", StringHelper.GetStringToDate("20240105"));
        Assert.Equal("2024-01-05", StringHelper.GetStringToDate("2024-01-05"));
        Assert.Throws<ArgumentException>(() => StringHelper.GetStringToDate("2024"));
    }
}
