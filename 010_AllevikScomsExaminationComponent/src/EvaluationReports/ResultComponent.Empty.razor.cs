using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;

namespace Allevik.Scoms.Examination.Components.EvaluationReports
{
    public partial class ResultComponent : ComponentBase
    {
    }
}
