/*
 * Renders the shared handler's alerts newest first as dismissible boxes, mapping each alert type
 * to a CSS class; each close button removes its alert through the same handler.
 */
using Microsoft.AspNetCore.Components;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Services;
using System;
using System.Linq;

namespace Allevik.Scoms.Shared.Components.Alert;

public partial class AlertContainer
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", Id);
        // Sorting by DateTime descending puts the newest alert at the top; an empty list renders
        // only the outer div.
        foreach (var alert in AlertStateHandler.Alerts.OrderByDescending(x => x.DateTime))
        {
            // Error, Warning and Info map to their own classes; any other type falls back to the
            // success style.
            var alertClass = alert.AlertType switch
            {
                AlertType.Error => "alert-danger",
                AlertType.Warning => "alert-warning",
                AlertType.Info => "alert-info",
                _ => "alert-success"
            };
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "mb-1 alert " + alertClass + " fade show d-flex align-items-center gap-2");
            builder.AddAttribute(4, "role", "alert");
            builder.OpenElement(5, "p");
            builder.AddAttribute(6, "class", "flex-grow-1");
            builder.AddMarkupContent(7, "<i class=\"fa fa-warning\"></i> ");
            builder.AddContent(8, alert.Message);
            builder.CloseElement();
            builder.AddMarkupContent(9, "\r\n            ");
            builder.OpenElement(10, "button");
            builder.AddAttribute(11, "type", "button");
            builder.AddAttribute(12, "class", "close border-0");
            builder.AddAttribute(13, "data-dismiss", "alert");
            builder.AddAttribute(14, "aria-label", "Close");
            // The lambda captures this iteration's alert, so each button removes its own entry;
            // CollapseAlert raises no OnChange itself, so the removal appears because the event
            // callback re-renders this component after it runs.
            builder.AddAttribute(15, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => AlertStateHandler.CollapseAlert(alert)));
            builder.AddMarkupContent(16, "<span aria-hidden=\"true\">&times;</span>");
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
