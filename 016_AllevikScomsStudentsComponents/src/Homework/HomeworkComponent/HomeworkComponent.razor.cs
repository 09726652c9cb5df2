/*
 * Code-behind half of HomeworkComponent that only injects an optional HttpClient for the
 * component's markup to use.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Client;
using CYRODEX.Shared;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.ListView;
using Allevik.Scoms.Utilities;

namespace Allevik.Scoms.Students.Components.Homework.HomeworkComponent;

partial class HomeworkComponent
{
    [Inject]
    private HttpClient? HttpClient { get; set; }
}
