/*
 * Registers the previewer, toast service and the grid, menu and alert state handlers in dependency
 * injection, all scoped, so within one scope ToastService and any component share the same
 * AlertStateHandler.
 */
using Microsoft.Extensions.DependencyInjection;
using CYRODEX.UI.Components.Interface;
using CYRODEX.UI.Components.Services;

namespace CYRODEX.UI.Components.Extensions
{
    public static class ServiceExtension
    {
        public static void AddNEAPESUI(this IServiceCollection services)
        {
            services.AddScoped<IPreviewer, Previewer>();
            services.AddScoped<IToastService, ToastService>();
            services.AddScoped<GridColumnsStateHandler>();
            services.AddScoped<MenuStateHandler>();
            services.AddScoped<AlertStateHandler>();
        }
    }
}
