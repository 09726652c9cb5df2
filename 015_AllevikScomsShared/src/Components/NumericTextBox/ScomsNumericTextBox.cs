/*
 * Renders a number input bound to a value of type T, with an optional label that sits above the
 * field or floats inside a Bootstrap form-floating wrapper. Input and change events convert the
 * browser's text to T with Convert.ChangeType, fall back to default when that fails, and raise
 * ValueChanged together with OnInput or OnChanged. Key releases reset the value to zero for
 * disallowed keys, forward the event to OnKeyDown and, on Enter, call the JS function moveFocus.
 * The first-render selection and the public focus methods act on the element reference captured
 * during rendering, so they need the input to have rendered.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;



namespace Allevik.Scoms.Shared.Components.NumericTextBox;

public class ScomsNumericTextBox<T> : ComponentBase
{
    [Inject]
    public IJSRuntime JSRuntime { get; set; } = null!;
    [Parameter]
    public string Placeholder { get; set; }
    [Parameter]
    public string Width { get; set; } = "100%";
    [Parameter]
    public bool MoveNextOnEnter { get; set; } = true;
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
    public bool SelectNumbersOnInitialization { get; set; }
    [Parameter]
    public bool AllowNegative { get; set; }
    /// <summary>
    /// Set by the element reference capture in whichever input branch rendered. It holds no element
    /// before the first render.
    /// </summary>
    ElementReference _input;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // firstRender is true once per instance, so setInputSelect runs only on the initial
        // display, after _input has been captured.
        if (SelectNumbersOnInitialization && firstRender)
        {
            await JSRuntime.InvokeVoidAsync("setInputSelect", _input).ConfigureAwait(false);
        }

        
    }

    private async Task HandleOnInputAsync(ChangeEventArgs e)
    {
        try
        {
            // Example: with T = decimal, "12.5" becomes 12.5m. With T = int, "12.5" or an emptied
            // field "" cannot be parsed, so the conversion throws and the catch stores 0.
            Value = (T)Convert.ChangeType(e.Value, typeof(T));
        }
        catch (Exception)
        {
            Value = default!;
        }

        // ValueChanged runs before OnInput, so the parent's bound copy already holds the new value
        // when its OnInput handler reads or resets it.
        if (ValueChanged.HasDelegate)
            await ValueChanged.InvokeAsync(Value).ConfigureAwait(false);

        // Wrapped in InvokeAsync so the parent's callback runs on this component's dispatcher.
        if (OnInput.HasDelegate)
            await InvokeAsync(() => OnInput.InvokeAsync(Value)).ConfigureAwait(false);

    }

    /// <summary>
    /// The browser raises this when the edit is committed rather than on each keystroke. Unlike
    /// HandleOnInputAsync, OnChanged is invoked here before ValueChanged.
    /// </summary>
    private async Task HandleOnChangeAsync(ChangeEventArgs e)
    {
        try
        {
            Value = (T)Convert.ChangeType(e.Value, typeof(T));
        }
        catch (Exception)
        {
            Value = default!;
        }

        if (OnChanged.HasDelegate)
            await OnChanged.InvokeAsync(Value).ConfigureAwait(false);

        if (ValueChanged.HasDelegate)
            await InvokeAsync(() => ValueChanged.InvokeAsync(Value)).ConfigureAwait(false);
    }

    private async Task HandleKeyDownAsync(KeyboardEventArgs e)
    {
        // && binds tighter than ||, so without AllowNegative both "-" and "e" are rejected, and
        // with it only "e" is. Example: AllowNegative false and key "-" gives true; AllowNegative
        // true and key "-" gives false.
        var isInvalidKey = !AllowNegative && e.Key is "-" or "e" || AllowNegative && e.Key == "e";
        
        // This handler is wired to onkeyup, so the rejected character is already in the field when
        // the reset runs.
        if (isInvalidKey)
        {
            // The 30 ms wait comes before Value is set to zero. ValueChanged then passes the zero
            // on to the parent.
            await Task.Delay(30);
            // Converts the int 0 to T, for example 0m for decimal or 0.0 for double, so the cast
            // succeeds for numeric types.
            Value = (T)Convert.ChangeType(0, typeof(T));
            if (ValueChanged.HasDelegate)
                await ValueChanged.InvokeAsync(Value);
        }

        // OnKeyDown receives every key, including rejected ones after their reset.
        if ( OnKeyDown.HasDelegate )
        {
            await InvokeAsync(() => OnKeyDown.InvokeAsync(e)).ConfigureAwait(false);
        }
        if (e.Key == "Enter" && MoveNextOnEnter)
        {
            // Enter still reaches OnKeyDown first, then focus leaves through the JS function
            // moveFocus.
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
        // Focus comes first, then setInputSelect selects the current text in the same element.
        await JSRuntime.InvokeVoidAsync("setInputSelect", _input).ConfigureAwait(false);

    }

    private async Task HandleClickAsync()
    {
        if (OnClick.HasDelegate)
            await OnClick.InvokeAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Both input branches set the same attributes and handlers. The floating one adds the
    /// numeric_input class and puts its label after the input, as Bootstrap's form-floating layout
    /// expects, so an edit to one branch needs mirroring in the other.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        // The standalone label appears only when Label has visible text and no floating label is
        // used.
        if (!string.IsNullOrWhiteSpace(Label) &&!FloatingLabel)
        {

            __builder.OpenElement(1, "label");
            __builder.AddAttribute(2, "style", "font-size: 13px;font-weight: 500;color: black");
            __builder.AddAttribute(3, "class", LabelClass);
            __builder.AddContent(4, Label);
            __builder.OpenElement(5, "span");
            // The required asterisk is always rendered and is merely hidden with d-none when
            // EnableRequiredSymbol is false.
            __builder.AddAttribute(6, "class", "text-danger " + (EnableRequiredSymbol ? "" : "d-none"));
            __builder.AddContent(7, "*");
            __builder.CloseElement();
            __builder.CloseElement();
            
        }
         if (FloatingLabel)
        {
            __builder.OpenElement(8, "div");
            __builder.AddAttribute(9, "class", "form-floating");
            __builder.OpenElement(10, "input");
            __builder.AddAttribute(11, "type", "number");
            __builder.AddAttribute(12, "class", "form form-control form-control-sm numeric_input " + InputClass);
            __builder.AddAttribute(13, "min", "0");
            __builder.AddAttribute(14, "autocomplete", "off");
            __builder.AddAttribute(15, "placeholder", Placeholder);
            __builder.AddAttribute<ChangeEventArgs>(16, "oninput", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>((object)this, new System.Func<Microsoft.AspNetCore.Components.ChangeEventArgs, System.Threading.Tasks.Task>(HandleOnInputAsync)));
            // Key events come from onkeyup even though the handler and callback are named for key
            // down, so OnKeyDown fires on release.
            __builder.AddAttribute<KeyboardEventArgs>(17, "onkeyup", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.KeyboardEventArgs>((object)this, new System.Func<Microsoft.AspNetCore.Components.Web.KeyboardEventArgs, System.Threading.Tasks.Task>(HandleKeyDownAsync)));
            __builder.AddAttribute<MouseEventArgs>(18, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, new System.Func<System.Threading.Tasks.Task>(HandleClickAsync)));
            // The field takes Value at render time, so a reset or fallback stored by the handlers
            // reaches it on the next render when it differs from the last rendered value.
            __builder.AddAttribute(19, "value", (object)this.Value);
            __builder.AddAttribute<ChangeEventArgs>(20, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>((object)this, new System.Func<Microsoft.AspNetCore.Components.ChangeEventArgs, System.Threading.Tasks.Task>(HandleOnChangeAsync)));
            __builder.AddAttribute(21, "style", "width:" + Width);
            // Blazor omits the readonly attribute when the value is false and writes it when true.
            __builder.AddAttribute(22, "readonly", ReadOnly);
            __builder.AddAttribute(23, "id", "input_focus_move");
            __builder.AddElementReferenceCapture(24, (Microsoft.AspNetCore.Components.ElementReference __value) => {
                _input = __value;
            });
            __builder.CloseElement();
            __builder.AddMarkupContent(25, "\n            ");
            __builder.OpenElement(26, "label");
            __builder.AddAttribute(27, "for");
            __builder.AddContent(28, Label);
            __builder.OpenElement(29, "span");
            __builder.AddAttribute(30, "class", "text-danger " + (EnableRequiredSymbol ? "" : "d-none"));
            __builder.AddContent(31, "*");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }
        else
        {
           
            __builder.OpenElement(32, "input");
            __builder.AddAttribute(33, "type", "number");
            __builder.AddAttribute(34, "class", "form form-control form-control-sm " + InputClass);
            __builder.AddAttribute(35, "min", "0");
            __builder.AddAttribute(36, "autocomplete", "off");
            __builder.AddAttribute(37, "placeholder", Placeholder);
            __builder.AddAttribute<ChangeEventArgs>(38, "oninput", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>((object)this, new System.Func<Microsoft.AspNetCore.Components.ChangeEventArgs, System.Threading.Tasks.Task>(HandleOnInputAsync)));
            __builder.AddAttribute<KeyboardEventArgs>(39, "onkeyup", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.KeyboardEventArgs>((object)this, new System.Func<Microsoft.AspNetCore.Components.Web.KeyboardEventArgs, System.Threading.Tasks.Task>(HandleKeyDownAsync)));
            __builder.AddAttribute<MouseEventArgs>(40, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, new System.Func<System.Threading.Tasks.Task>(HandleClickAsync)));
            __builder.AddAttribute(41, "value", (object)this.Value);
            __builder.AddAttribute<ChangeEventArgs>(42, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>((object)this, new System.Func<Microsoft.AspNetCore.Components.ChangeEventArgs, System.Threading.Tasks.Task>(HandleOnChangeAsync)));
            __builder.AddAttribute(43, "style", "width:" + Width);
            __builder.AddAttribute(44, "readonly", ReadOnly);
            __builder.AddAttribute(45, "id", "input_focus_move");
            __builder.AddElementReferenceCapture(46, (Microsoft.AspNetCore.Components.ElementReference __value) => {
                _input = __value;
            });
            __builder.CloseElement();
        }
        __builder.CloseElement();
        __builder.AddMarkupContent(47, "\n\n");
        // Supplies the left padding for numeric_input, which only the floating-label input
        // carries.
        __builder.AddMarkupContent(48, "<style>\n    .numeric_input{\n    padding-left: 8px !important;\n    }\n</style>");
    }
}
