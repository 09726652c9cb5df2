/*
 * Renders a numeric input with an optional plain or floating label and converts typed text to T
 * using invariant culture. Input and change events both update Value, then raise their own
 * callback before ValueChanged, so a bound parent sees the converted value. Key-up handling resets
 * disallowed keys to zero and can move focus on Enter. Focus helpers act on the input captured
 * during rendering, so they need a first render beforehand.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace CYRODEX.UI.Components.Components.NumericTextBox
{
	public class CYRODEXNumericTextBox<T> : ComponentBase
	{
		/// <summary>
		/// Set by the reference capture in RenderNumberField on each render; it holds no element
		/// before the first render.
		/// </summary>
		private ElementReference _input;

		[Inject]
		public IJSRuntime JSRuntime { get; set; }

		[Parameter]
		public string Width { get; set; } = "100%";

		[Parameter]
		public string Placeholder { get; set; }

		[Parameter]
		public T Value { get; set; }

		[Parameter]
		public string Label { get; set; }

		[Parameter]
		public bool ReadOnly { get; set; }

		[Parameter]
		public EventCallback<T> OnInput { get; set; }

		[Parameter]
		public EventCallback<T> OnChanged { get; set; }

		[Parameter]
		public EventCallback<T> ValueChanged { get; set; }

		[Parameter]
		public EventCallback<KeyboardEventArgs> OnKeyDown { get; set; }

		[Parameter]
		public EventCallback OnClick { get; set; }

		[Parameter]
		public bool EnableRequiredSymbol { get; set; }

		[Parameter]
		public string LabelClass { get; set; }

		[Parameter]
		public string InputClass { get; set; }

		[Parameter]
		public bool FloatingLabel { get; set; }

		[Parameter]
		public bool MoveNextOnEnter { get; set; } = true;

		[Parameter]
		public bool SelectNumbersOnInitialization { get; set; }

		[Parameter]
		public bool AllowNegative { get; set; }

		protected override async Task OnAfterRenderAsync(bool firstRender)
		{
			// Selection runs once, after the first render, when _input has been captured.
			if (SelectNumbersOnInitialization && firstRender)
			{
				await JSRuntime.InvokeVoidAsync("setInputSelect", _input).ConfigureAwait(false);
			}
		}

		private async Task HandleOnInputAsync(ChangeEventArgs e)
		{
			try
			{
				// With T as decimal, "12.5" gives 12.5 whatever the browser locale. With T as int,
				// it throws, so an empty or unparsable box yields default(T), zero for numbers.
				Value = (T)Convert.ChangeType(e.Value, typeof(T), CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				Value = default(T);
			}

			if (OnInput.HasDelegate)
			{
				await OnInput.InvokeAsync(Value).ConfigureAwait(false);
			}

			if (ValueChanged.HasDelegate)
			{
				await ValueChanged.InvokeAsync(Value).ConfigureAwait(false);
			}
		}

		private async Task HandleOnChangeAsync(ChangeEventArgs e)
		{
			try
			{
				// Same conversion as on input; here OnChanged is raised before ValueChanged.
				Value = (T)Convert.ChangeType(e.Value, typeof(T), CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				Value = default(T);
			}

			if (OnChanged.HasDelegate)
			{
				await OnChanged.InvokeAsync(Value).ConfigureAwait(false);
			}

			if (ValueChanged.HasDelegate)
			{
				await ValueChanged.InvokeAsync(Value).ConfigureAwait(false);
			}
		}

		private async Task HandleKeyDownAsync(KeyboardEventArgs e)
		{
			// The type pattern binds before &&, so without AllowNegative both "-" and "e" trigger
			// the reset; with it, only "e" does. After 30 ms, Value becomes zero converted to T,
			// and the EventCallback's completion re-renders the box with that zero.
			if (!AllowNegative && e.Key is "-" or "e" || AllowNegative && e.Key is "e")
			{
				await Task.Delay(30);
				Value = (T)Convert.ChangeType(0, typeof(T));
			}

			if (OnKeyDown.HasDelegate)
			{
				await OnKeyDown.InvokeAsync(e).ConfigureAwait(false);
			}

			// Enter calls the page's moveFocus script function unless MoveNextOnEnter is false,
			// which is on by default.
			if (e.Key == "Enter" && MoveNextOnEnter)
			{
				await JSRuntime.InvokeVoidAsync("moveFocus");
			}
		}

		public async Task FocusAsync()
		{
			await _input.FocusAsync().ConfigureAwait(false);
		}

		public async Task FocusAndSelectAsync()
		{
			await _input.FocusAsync().ConfigureAwait(false);
			await JSRuntime.InvokeVoidAsync("setInputSelect", _input).ConfigureAwait(false);
		}

		private async Task HandleClickAsync()
		{
			if (OnClick.HasDelegate)
			{
				await OnClick.InvokeAsync().ConfigureAwait(false);
			}
		}

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");

			// The plain label appears only with label text and no floating label; its asterisk is
			// hidden with d-none unless EnableRequiredSymbol is set.
			if (!string.IsNullOrWhiteSpace(Label) && !FloatingLabel)
			{
				builder.OpenElement(1, "label");
				builder.AddAttribute(2, "style", "font-size: 13px;font-weight: 500;color: black");
				builder.AddAttribute(3, "class", LabelClass);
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
				// The input comes before its label inside form-floating; starting at 10, the field
				// uses sequence numbers 10 to 24, so the label continues at 25.
				RenderNumberField(builder, 10, "form form-control form-control-sm numeric_input ");
				builder.AddMarkupContent(25, "\n        ");
				builder.OpenElement(26, "label");
				builder.AddAttribute(27, "for");
				builder.AddContent(28, Label);
				builder.OpenElement(29, "span");
				builder.AddAttribute(30, "class", "text-danger " + (EnableRequiredSymbol ? "" : "d-none"));
				builder.AddContent(31, "*");
				builder.CloseElement();
				builder.CloseElement();
				builder.CloseElement();
			}
			else
			{
				// Starting at 32, the field takes 32 to 46, clear of the floating branch's 8 to 31
				// and the 47 and 48 below.
				RenderNumberField(builder, 32, "form form-control form-control-sm ");
			}

			builder.CloseElement();
			builder.AddMarkupContent(47, "\n\n");
			// Each instance emits this style block after its wrapper div on every render.
			builder.AddMarkupContent(48, "<style>\n    .numeric_input{\n        padding-left: 8px !important;\n    }\n</style>");
		}

		private void RenderNumberField(RenderTreeBuilder builder, int sequence, string baseClass)
		{
			// Uses fifteen sequence numbers, from sequence to sequence + 14, which callers must
			// leave free. Key handling is bound to onkeyup, not onkeydown.
			builder.OpenElement(sequence, "input");
			builder.AddAttribute(sequence + 1, "type", "number");
			builder.AddAttribute(sequence + 2, "class", baseClass + InputClass);
			builder.AddAttribute(sequence + 3, "min", "0");
			builder.AddAttribute(sequence + 4, "autocomplete", "off");
			builder.AddAttribute(sequence + 5, "placeholder", Placeholder);
			builder.AddAttribute(sequence + 6, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleOnInputAsync));
			builder.AddAttribute(sequence + 7, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, HandleKeyDownAsync));
			builder.AddAttribute(sequence + 8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleClickAsync));
			builder.AddAttribute(sequence + 9, "value", (object)Value);
			builder.AddAttribute(sequence + 10, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleOnChangeAsync));
			builder.AddAttribute(sequence + 11, "style", "width:" + Width);
			builder.AddAttribute(sequence + 12, "readonly", ReadOnly);
			builder.AddAttribute(sequence + 13, "id", "input_focus_move");
			builder.AddElementReferenceCapture(sequence + 14, element => _input = element);
			builder.CloseElement();
		}
	}
}
