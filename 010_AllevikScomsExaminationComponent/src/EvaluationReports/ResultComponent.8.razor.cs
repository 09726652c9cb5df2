using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;
using static Allevik.Scoms.Examination.Tabulations.ResultsheetClass;

namespace Allevik.Scoms.Examination.Components.EvaluationReports
{
    public partial class ResultComponent : ComponentBase
    {
    }
}
