/*
 * Checks the string helpers: amounts in words in lakh and crore and in millions, name and password
 * checks, year-month names, address joining and title case.
 */
using Allevik.Scoms.Shared.Helper;

namespace Allevik.Scoms.Tests;

public class ScomsStringHelperTests
{
    [Fact]
    public void AmountsInWordsUseLakhAndCroreForInvoicesAndMillionsOtherwise()
    {
        // The part after the decimal point is read as paisa, fifty here.
        Assert.Equal("Rupees One Lakh Fifty Thousand and Fifty Paisa Only", AmountHelper.NepaliAmountToWords("150000.50"));
        // 20500007 groups as 2,05,00,007: two crore, five lakh, seven.
        Assert.Equal("Rupees Two Crore Five Lakh Seven Only", StringHelper.NepaliAmountToWords("20500007"));
        // Non-numeric input gives an empty string rather than throwing.
        Assert.Equal(string.Empty, StringHelper.NepaliAmountToWords("abc"));
        Assert.Equal("One Million Two Hundred Fifty Thousand Eleven", StringHelper.AmountToWords(1_250_011));
    }

    [Fact]
    public void NameAndPasswordChecks()
    {
        Assert.True(StringHelper.IsAlphabets("Ram Bahadur"));
        Assert.False(StringHelper.IsAlphabets("Ram2"));
        Assert.True(StringHelper.ValidatePassword("Secret#123"));
        Assert.False(StringHelper.ValidatePassword("secret#123"));
        Assert.False(StringHelper.ValidatePassword("Secret123"));
        // Passwords need an uppercase letter and a special character, and a four-character one is
        // refused even with both.
        Assert.False(StringHelper.ValidatePassword("Se#1"));
    }

    [Fact]
    public void YearMonthAndAddressText()
    {
        Assert.Equal("2081 Shrawan", StringHelper.YearMonthNumberToYearMonthName("2081/04"));
        // A value with no month part comes back unchanged.
        Assert.Equal("2081", StringHelper.YearMonthNumberToYearMonthName("2081"));
        // The null first part is skipped; the fifth argument leads and the ward number follows a
        // hyphen.
        Assert.Equal("Thamel, Kathmandu-26, Kathmandu", StringHelper.GenerateAddress(null, "Kathmandu", "Kathmandu", "26", "Thamel"));
        Assert.Equal("Ram Bahadur", CaseHelper.ToTitleCase("ram BAHADUR"));
    }
}
