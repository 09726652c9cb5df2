global using IToastService = CYRODEX.UI.Components.Interface.IToastService;
global using IPreviewer = Allevik.Scoms.Shared.Interface.IPreviewer;
