/*
 * Code-behind half of StudentHomeworkComponent: it declares the injected HttpClient, the
 * parameters a parent supplies, and a field holding a ScomsGrid of StudentInvoiceDto rows.
 */
using Microsoft.AspNetCore.Components;
using System.Net.Http.Json;
using CYRODEX.Client;
using CYRODEX.Shared;
using Allevik.OnBoarding;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Utilities;


namespace Allevik.Scoms.Students.Components.StudentProfile.StudentHomeworkComponent;

partial class StudentHomeworkComponent
{
    [Inject]
    private HttpClient? HttpClient { get; set; }

#pragma warning disable CS8618
    // Component Parameters
    [Parameter]
    public Guid? StudentSectionRelationId { get; set; }

    [Parameter]
    public FilterStudentViewDto? FilterStudentViewDto { get; set; }

    /// <summary>
    /// These are callbacks the parent supplies. Invoking an unassigned EventCallback completes
    /// without doing anything.
    /// </summary>
    [Parameter]
    public EventCallback OnFilterBtnClicked { get; set; }

    [Parameter]
    public EventCallback OnGenerateProfile { get; set; }


    // Grid Component Reference
    private ScomsGrid<StudentInvoiceDto>? ScomsGrid { get; set; }

    


  #pragma warning restore CS8618
}
