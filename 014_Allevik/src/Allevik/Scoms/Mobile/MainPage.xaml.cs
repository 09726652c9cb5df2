/*
 * Sets up the main page, binding it to itself so its markup can read the bindable GridPadding, and
 * colors the status bar from the shared palette.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

namespace Allevik.Scoms.Mobile
{
	public partial class MainPage : ContentPage
	{
		public MainPage()
		{
			InitializeComponent();
			BindingContext = this;
			StatusBarBehavior.StatusBarColor = Microsoft.Maui.Graphics.Color.FromArgb(Allevik.Scoms.Shared.ScomsConfig.ColorPalette?.AppBarColor);
		}

		/// <summary>
		/// Default is zero padding on all sides.
		/// </summary>
		private static readonly BindableProperty GridPaddingProperty = BindableProperty.Create("GridPadding", typeof(Thickness), typeof(MainPage), new Thickness(0));
		public Thickness GridPadding
		{
			get { return (Thickness)GetValue(GridPaddingProperty); }
			set { SetValue(GridPaddingProperty, value); }
		}
		private void SetGridPadding()
		{
			if (DeviceInfo.Platform == DevicePlatform.iOS)
			{
				var iOSVersion = DeviceInfo.Version.Major;
				// Major is an integer, so only 15 and above pass; 14 yields zero padding, 15
				// yields -8 top and bottom.
				GridPadding = iOSVersion > 14.2 ? new Thickness(0, -8, 0, -8) : new Thickness(0);
			}
			else
			{
				GridPadding = new Thickness(0);
			}
		}
	}
}
