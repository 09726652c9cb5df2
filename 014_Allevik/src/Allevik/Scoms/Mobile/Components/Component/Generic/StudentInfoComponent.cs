/*
 * Renders a coloured card for one student: full name, date of birth, class with section and roll
 * number beside a column of icons, plus an avatar. Nothing is rendered until StudentInfo is set.
 * Only the first entry of StudentDetails feeds the class and roll lines. Card colours come from
 * the shared ScomsConfig palette. The avatar gets a photo URL built from the configured base URL,
 * along with the student's initials.
 */
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Persona;

namespace Allevik.Scoms.Mobile.Components.Component.Generic;

public class StudentInfoComponent : ComponentBase
{
    private const string IconColumnMarkup =
        "<div><p class=\"text-white\"><i class=\"fa fa-clock\"></i></p>\n" +
        "<p class=\"text-white\"><i class=\"fa fa-graduation-cap\"></i></p>\n" +
        "<p class=\"text-white\"><i class=\"fa fa-id-badge\"></i></p></div>\n";

    [Parameter]
    public DtoForStudentMain? StudentInfo { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (StudentInfo is null)
        {
            return;
        }

        // When StudentDetails is null or empty, detail is null and the concatenations below leave
        // blanks, for example "Class:  ()" and "Roll: ".
        var detail = StudentInfo.StudentDetails?.FirstOrDefault();

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card mb-2");
        // If the palette is unset, the style becomes "background-color: " with no value.
        builder.AddAttribute(2, "style", "background-color: " + ScomsConfig.ColorPalette?.Primary);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "card-body p-3");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "d-flex gap-2 align-items-center");

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "flex-grow-1");

        builder.OpenElement(9, "h6");
        builder.AddAttribute(10, "class", "text-white mb-1");
        builder.AddContent(11, StudentInfo.FirstName + " " + StudentInfo.LastName);
        builder.CloseElement();

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "d-flex gap-1");
        builder.AddMarkupContent(14, IconColumnMarkup);

        builder.OpenElement(15, "div");
        // AddWhiteLine consumes three sequence numbers per call, and steps of five keep the lines
        // at 20, 25 and 30 from colliding.
        AddWhiteLine(builder, 20, "DOB: " + StudentInfo.Dob);
        AddWhiteLine(builder, 25, "Class: " + detail?.ClassName + " (" + detail?.SectionName + ")");
        AddWhiteLine(builder, 30, "Roll: " + detail?.RollNo);
        builder.CloseElement();

        // Closes the icon row and then the flex-grow column, so the avatar column that follows
        // sits beside the text inside the flex row.
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(35, "div");
        // A null, empty or whitespace Photo passes an empty ImageUrl instead of the bare base URL.
        string photoUrl = string.IsNullOrWhiteSpace(StudentInfo.Photo) ? "" : ScomsConfig.StudentProfilePictureBaseUrl + StudentInfo.Photo;
        builder.OpenComponent<ScomsPersona>(36);
        builder.AddComponentParameter(37, "Size", "60px");
        builder.AddComponentParameter(38, "FontSize", "25px");
        builder.AddComponentParameter(39, "BackgroundColor", ScomsConfig.ColorPalette?.Secondary);
        builder.AddComponentParameter(40, "Color", "black");
        builder.AddComponentParameter(41, "ImageUrl", photoUrl);
        // Initials take the first letter of FirstName and LastName; an empty or missing name
        // contributes no letter.
        builder.AddComponentParameter(42, "Initials", (string.IsNullOrEmpty(StudentInfo.FirstName) ? "" : StudentInfo.FirstName.Substring(0, 1)) + (string.IsNullOrEmpty(StudentInfo.LastName) ? "" : StudentInfo.LastName.Substring(0, 1)));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private static void AddWhiteLine(RenderTreeBuilder builder, int sequence, string text)
    {
        builder.OpenElement(sequence, "p");
        builder.AddAttribute(sequence + 1, "class", "text-white");
        builder.AddContent(sequence + 2, text);
        builder.CloseElement();
    }
}
