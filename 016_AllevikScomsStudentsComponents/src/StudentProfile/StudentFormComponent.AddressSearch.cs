/*
 * Handles search typing and selection for the student form's permanent and temporary address
 * lookups. Typing resets the stored zone, district and VDC ids and queries the address client once
 * three or more characters are entered. Choosing a temporary address copies its ids into the
 * parent details. HTTP failures go to the shared handler; other errors show as a toast.
 */
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Address;
using Microsoft.AspNetCore.Components;
using NepDate;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Helper;

namespace Allevik.Scoms.Students.Components.StudentProfile;

public partial class StudentFormComponent : ComponentBase
{
    private async Task OnPermanentAddressInputAsync(string searchValue)
    {
        PermanentAddressValue = searchValue;
        // Ids reset on every keystroke, so ids from an earlier pick don't outlive the edited text.
        ParentDetails.ZoneID = 0;
        ParentDetails.DistrictID = 0;
        ParentDetails.VdcID = 0;
        // For example, "Ka" only clears suggestions, while "Kat" triggers a lookup.
        if (searchValue.Length < 3)
        {
            PermanentAddresses?.Clear();
            return;
        }

        try
        {
            PermanentAddresses = await AddressClient.GetAddressAsync(searchValue).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
    }
    private void OnTemporaryAddressChanged(DtoFoGetAddress address)
    {
        SelectedTemporaryAddress = address;
        // A cleared (null) selection stores 0 in each id.
        ParentDetails.TZoneID = (short)(address?.ZoneId ?? 0);
        ParentDetails.TDistrictID = (short)(address?.DistrictId ?? 0);
        ParentDetails.TVdcID = (short)(address?.VdcId ?? 0);
    }
    private async Task OnTemporaryAddressInputAsync(string searchValue)
    {
        TemporaryAddressValue = searchValue;
        // Same reset as the permanent address, applied to the temporary ids.
        ParentDetails.TZoneID = 0;
        ParentDetails.TDistrictID = 0;
        ParentDetails.TVdcID = 0;
        if (searchValue.Length < 3)
        {
            TemporaryAddresses?.Clear();
            return;
        }

        try
        {
            TemporaryAddresses = await AddressClient.GetAddressAsync(searchValue).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
    }
}
