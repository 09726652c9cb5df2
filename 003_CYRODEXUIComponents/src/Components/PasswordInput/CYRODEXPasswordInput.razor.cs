/*
 * Renders a password box with an optional plain or floating label and a toggle that switches the
 * input type between password and text. Typing updates Value, raises ValueChanged, then OnInput.
 * Change and key-down events pass straight to their callbacks. The input gets a generated id when
 * none is supplied, and its element reference is captured for FocusAsync.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace CYRODEX.UI.Components.Components.PasswordInput
{
	public class CYRODEXPasswordInput : ComponentBase
	{
		[Inject]
		public IJSRuntime JSRuntime { get; set; }

		[Parameter]
		public string Value { get; set; }

		[Parameter]
		public bool ShowPassword { get; set; }

		[Parameter]
		public string Id { get; set; }

		[Parameter]
		public string CssClass { get; set; }

		[Parameter]
		public string Styles { get; set; }

		[Parameter]
		public EventCallback<string> ValueChanged { get; set; }

		[Parameter]
		public EventCallback<ChangeEventArgs> OnChanged { get; set; }

		[Parameter]
		public EventCallback<ChangeEventArgs> OnInput { get; set; }

		[Parameter]
		public EventCallback<KeyboardEventArgs> OnKeyDown { get; set; }

		[Parameter]
		public string Width { get; set; } = "100%";

		[Parameter]
		public bool FloatingLabel { get; set; }

		[Parameter]
		public string Label { get; set; }

		[Parameter]
		public bool EnableRequiredSymbol { get; set; }

		[Parameter]
		public string Placeholder { get; set; }

		/// <summary>
		/// Assigned by the reference capture in RenderPasswordField, so it refers to an element
		/// only after the first render.
		/// </summary>
		public ElementReference PasswordInput { get; set; }

		protected override void OnInitialized()
		{
			// A null, empty or whitespace Id is replaced by a new GUID string, so the input always
			// carries an id.
			if (string.IsNullOrWhiteSpace(Id))
			{
				Id = Guid.NewGuid().ToString();
			}
		}

		private async Task HandleOnInputAsync(ChangeEventArgs e)
		{
			// A null event value leaves Value null. ValueChanged is raised without a HasDelegate
			// check; invoking an empty EventCallback just completes. OnInput then receives the raw
			// event arguments.
			Value = e.Value?.ToString();
			await ValueChanged.InvokeAsync(Value);

			if (OnInput.HasDelegate)
			{
				await OnInput.InvokeAsync(e);
			}
		}

		public void TogglePasswordVisibility()
		{
			// ShowPassword is a parameter, so a parent that supplies it overwrites the toggled
			// value when it next passes parameters. InvokeAsync dispatches the re-render onto the
			// renderer's context.
			ShowPassword = !ShowPassword;
			InvokeAsync(StateHasChanged);
		}

		public async Task FocusAsync()
		{
			await PasswordInput.FocusAsync().ConfigureAwait(false);
		}

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "style", "width: " + Width);

			// Label text without FloatingLabel gives a plain label above the input, with the
			// asterisk hidden unless EnableRequiredSymbol is set.
			if (!string.IsNullOrWhiteSpace(Label) && !FloatingLabel)
			{
				builder.OpenElement(2, "label");
				builder.AddAttribute(3, "style", "font-size: 13px;font-weight: 500;color: black");
				builder.AddContent(4, Label);
				builder.OpenElement(5, "span");
				builder.AddAttribute(6, "class", "text-danger " + (EnableRequiredSymbol ? "" : "d-none"));
				builder.AddContent(7, "*");
				builder.CloseElement();
				builder.CloseElement();
			}

			if (FloatingLabel)
			{
				builder.OpenElement(8, "div");
				builder.AddAttribute(9, "class", "form-floating");
				// The field takes sequence numbers 10 to 21, so the floating label starts at 22;
				// the else branch starts at 28, past 23 to 27.
				RenderPasswordField(builder, 10);
				builder.AddMarkupContent(22, "\n            ");
				builder.OpenElement(23, "label");
				builder.AddContent(24, Label);
				builder.OpenElement(25, "span");
				builder.AddAttribute(26, "class", "text-danger " + (EnableRequiredSymbol ? "" : "d-none"));
				builder.AddContent(27, "*");
				builder.CloseElement();
				builder.CloseElement();
				builder.CloseElement();
			}
			else
			{
				RenderPasswordField(builder, 28);
			}

			builder.CloseElement();
		}

		private void RenderPasswordField(RenderTreeBuilder builder, int sequence)
		{
			builder.OpenElement(sequence, "input");
			builder.AddAttribute(sequence + 1, "type", ShowPassword ? "text" : "password");
			builder.AddAttribute(sequence + 2, "id", Id);
			// The class list always includes input_focus_move, followed by any CssClass.
			builder.AddAttribute(sequence + 3, "class", "form-control form-control-sm password input_focus_move " + CssClass);
			builder.AddAttribute(sequence + 4, "style", Styles);
			builder.AddAttribute(sequence + 5, "value", Value);
			builder.AddAttribute(sequence + 6, "placeholder", Placeholder);
			builder.AddAttribute(sequence + 7, "autocomplete", "off");
			builder.AddAttribute(sequence + 8, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => OnChanged.InvokeAsync(e)));
			builder.AddAttribute(sequence + 9, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleOnInputAsync));
			builder.AddAttribute(sequence + 10, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, e => OnKeyDown.InvokeAsync(e)));
			builder.AddElementReferenceCapture(sequence + 11, element => PasswordInput = element);
			builder.CloseElement();
		}
	}
}
