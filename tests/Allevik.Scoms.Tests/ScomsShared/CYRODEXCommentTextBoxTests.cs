/*
 * Checks that picking a user from the comment box's mention list writes the name into the box's
 * Value inside a mention span, keeping it readable as text even when it holds angle brackets.
 */
using AngleSharp.Html.Parser;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Comment;
using Bunit;
using static Allevik.Scoms.Shared.Components.Comment.CYRODEXCommentTextBox;

namespace Allevik.Scoms.Tests;

public class CYRODEXCommentTextBoxTests : BunitContext
{
    public CYRODEXCommentTextBoxTests()
    {
        ScomsConfig.ColorPalette ??= new ColorPalette();
        JSInterop.Mode = JSRuntimeMode.Loose;
        // The JS read of the editable div answers with the same text Mention types.
        JSInterop.Setup<string>("getEditableDivContent", "editableDiv").SetResult("Please look @A");
    }

    /// <summary>Types "@A" into the box and picks the user from the mention list: the text the box then holds.</summary>
    private string Mention(string username)
    {
        var box = Render<CYRODEXCommentTextBox>(p => p.Add(c => c.Users, [new MentionUser { Id = "u1", Username = username }]));
        box.Find("#editableDiv").Input("Please look @A");
        box.Find("li.dropdown-li").Click();
        return box.Instance.Value;
    }

    [Fact]
    public void AMentionedNameReadsInTheCommentAsItWasPicked()
    {
        Assert.Equal("Please look <span class='mention'>Asha Admin</span>", Mention("Asha Admin"));

        // Parsed as HTML: the span's text equals the picked name only if its angle brackets were
        // written escaped.
        var comment = new HtmlParser().ParseDocument(Mention("Asha <asha@school.edu.np>"));
        Assert.Equal("Asha <asha@school.edu.np>", comment.QuerySelector("span.mention")!.TextContent);
    }
}
