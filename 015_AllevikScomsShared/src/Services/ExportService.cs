using Blazored.LocalStorage;
using Microsoft.JSInterop;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Interface;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;
using IPreviewer = Allevik.Scoms.Shared.Interface.IPreviewer;

namespace Allevik.Scoms.Shared.Services
{
    /// <summary>
    /// Every export pulls the organisation name, address and phone from browser storage on each
    /// call, and reports failures as toasts instead of throwing to the caller.
    /// </summary>
    public class ExportService : IExportService
    {
        private ILocalStorageService localStorageService;
        private IJSRuntime jsRuntime;
        private IPreviewer previewer;
        private IToastService toastService;
        private CYRODEX.Client.Interface.Examination.IEvaluationService evaluationService;
        
        /// <summary>
        /// Shared by both grid exports so Excel and PDF receive identically named keys.
        /// </summary>
        private readonly JsonSerializerOptions _jsonOptions = new JsonSerializerOptions()
        {
            Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() },
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        };

        public ExportService(ILocalStorageService localStorageService, IJSRuntime jsRuntime, IPreviewer previewer, IToastService toastService, CYRODEX.Client.Interface.Examination.IEvaluationService evaluationService)
        {
            this.evaluationService = evaluationService;
            this.localStorageService = localStorageService;
            this.jsRuntime = jsRuntime;
            this.previewer = previewer;
            this.toastService = toastService;
        }

        /// <summary>
        /// totalRow, note and headerDetails are optional and go to the script as null or the type's
        /// default when omitted.
        /// </summary>
        public async Task ExportToExcelAsync<T>(IEnumerable<string> columns, IEnumerable<T> data, string fileName, T totalRow = default, string note = null, string[][] headerDetails = null, string title = null)
        {
            try
            {
                // Both storage reads run before any script call, so a failure here skips the
                // export entirely and lands in the general handler.
                var orgnInfo = await localStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

                var officeDetails = await localStorageService.GetItemAsync<CYRODEX.Shared.Scoms.DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);

                // The script reads these arguments by position, so the order must stay in step
                // with the tableToExcel function. Missing organisation or office data passes null
                // for name, address and phone rather than failing.
                await jsRuntime.InvokeVoidAsync("tableToExcel", new object[]
                {
                    title is null ? headerDetails : new[] { new[] { title } }.Concat(headerDetails ?? Array.Empty<string[]>()).ToArray(),  //  Header Details, under the title
                    columns,                                //  Available Columns of Table
                    data,                                   //  Data to be Exported
                    totalRow,                               //  Summary Row Attached in a last and will be bold in format
                    note,                                   //  Important Note to be attachd on last of the excel file
                    orgnInfo?.TenantOfficesProfile?.OrgnName,                   //  Company Name
                    orgnInfo?.TenantOfficesProfile?.Address,                                 //  Address Inforamtion
                    officeDetails?.PhoneNo, // Contact Information
                    fileName
                }).ConfigureAwait(false);
            }

            catch (JSException ex)
            {
                
                // Script-side failures get a fixed message instead of the raw script error text.
                toastService.ShowError("Something went wrong while exporting to excel");
            }

            catch (Exception ex)
            {
               
                // Any other failure, such as storage reads or serialization, shows its own
                // exception message.
                toastService.ShowError(ex.Message);
            }
        }

        public async Task ExportToExcelAsync<T>(ExportDto<T> excelExport)
        {
            try
            {
                var orgnInfo = await localStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

                var officeDetails = await localStorageService.GetItemAsync<CYRODEX.Shared.Scoms.DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
                // Serializing with camelCase names and string enums, then reading back into
                // ExpandoObject rows, hands the script plain keyed objects whose keys follow the
                // naming policy, not the CLR property names. A property OrderDate reaches the
                // script as "orderDate", and an enum value Pending as "Pending" rather than its
                // number.
                var serializedJsonString = JsonSerializer.Serialize(excelExport.Data, _jsonOptions);

                var dataFill = JsonSerializer.Deserialize<List<ExpandoObject>>(serializedJsonString);
                // Argument order must match gridViewToExcel; unlike tableToExcel, the rows here
                // are already reshaped into keyed objects.
                await jsRuntime.InvokeVoidAsync("gridViewToExcel", new object[]
                {
                    excelExport.HeaderDetails,            //  Header Details
                    excelExport.Columns,                  //  Available Columns of Table
                    dataFill,                             //  Data to be Exported
                    excelExport.TotalRow,                 //  Summary Row Attached in a last and will be bold in format
                    excelExport.Note,                     //  Important Note to be attachd on last of the excel file
                    orgnInfo?.TenantOfficesProfile?.OrgnName,                                 //  Company Name
                    orgnInfo?.TenantOfficesProfile?.Address,                                 //  Address Inforamtion
                    officeDetails?.PhoneNo, // Contact Information
                    excelExport.FileName
                }).ConfigureAwait(false);
            }

            catch (JSException ex)
            {

                toastService.ShowError("Something went wrong while exporting to excel");
            }

            catch (Exception ex)
            {
                toastService.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// isPotrait defaults to true, giving a portrait page unless the caller asks otherwise.
        /// </summary>
        public async Task ExportToPdfAsync<T>(IEnumerable<string> columns, IEnumerable<T> data, T totalRow = default, string note = null, string[][] headerDetails = null, bool isPotrait = true, string title = null, bool landscape = false, bool showSignature = false)
        {
            try
            {
                var orgnInfo = await localStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

                var officeDetails = await localStorageService.GetItemAsync<CYRODEX.Shared.Scoms.DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);

                // The script returns a string that is handed straight to the previewer; there is
                // no file name here, since the result is previewed rather than saved.
                var url = await jsRuntime.InvokeAsync<string>("tableToPdf", new object[] {
                    title is null ? headerDetails : new[] { new[] { title } }.Concat(headerDetails ?? Array.Empty<string[]>()).ToArray(),  //  Header Details, under the title
                    columns,                                    //  Available Columns of Table
                    data,                                       //  Data to be Exported
                    totalRow,                                   //  Summary Row Attached in a last and will be bold in format
                    note,                                       //  Important Note to be attach on last of the file
                    orgnInfo?.TenantOfficesProfile?.OrgnName,                       //  Company Name
                    orgnInfo?.TenantOfficesProfile?.Address,                                     //  Address Information
                    officeDetails?.PhoneNo,                     // Contact Information
                    isPotrait && !landscape,
                    showSignature                               //  Signature lines under the table
                }).ConfigureAwait(false);


                // Reached only after the script call completes without throwing, so a failed
                // export never opens the previewer.
                this.previewer.OpenPreviewer(url, title ?? note ?? string.Empty); 
            }
            catch (JSException ex)
            {
                this.toastService.ShowError("Something went wrong while exporting to pdf");
            }
            catch (Exception ex)
            {
                this.toastService.ShowError(ex.Message);
            }
        }

        public async Task ExportToPdfAsync<T>(ExportDto<T> pdfExport)
        {
            try
            {
                var orgnInfo = await localStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

                var officeDetails = await localStorageService.GetItemAsync<CYRODEX.Shared.Scoms.DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);

                var serializedJsonString = JsonSerializer.Serialize(pdfExport.Data, _jsonOptions);

                // Same round trip as the Excel grid export; the column keys the script looks up
                // must match these camelCase names.
                var dataFill = JsonSerializer.Deserialize<List<ExpandoObject>>(serializedJsonString);

                var url = await jsRuntime.InvokeAsync<string>("gridViewToPdf", new object[] {
                    pdfExport.HeaderDetails,        //  Header Details
                    pdfExport.Columns,              //  Available Columns of Table
                    dataFill,                       //  Data to be Exported
                    pdfExport.TotalRow,             //  Summary Row Attached in a last and will be bold in format
                    pdfExport.Note,                 //  Important Note to be attach on last of the file
                    orgnInfo?.TenantOfficesProfile?.OrgnName,           //  Company Name
                    orgnInfo?.TenantOfficesProfile?.Address,            //  Address Information
                    officeDetails?.PhoneNo,                 // Contact Information
                    pdfExport.IsPortrait
                }).ConfigureAwait(false);


                
                this.previewer.OpenPreviewer(url, pdfExport.FileName ?? string.Empty);
            }
            catch (JSException ex)
            {
                this.toastService.ShowError("Something went wrong while exporting to pdf");
            }
            catch (Exception ex)
            {
                this.toastService.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// The report is rendered from the students' evaluations that the API gives for the
        /// template master, one line of text per value, through the page's htmlStringToPdf.
        /// </summary>
        public async Task<(byte[] bytes, CYRODEX.Shared.Scoms.RequestResult? result)> ExportToPdfAsync(int masterId, short yearId, short officeId, short examTypeId, short classId, short sectionId)
        {
            object evaluation = await evaluationService.GetStudentEvaluationAsync(examTypeId, classId, sectionId, officeId, yearId, true, masterId).ConfigureAwait(false);
            // Values that hold JSON text (the result data) are printed as their fields, one per line.
            static System.Text.Json.Nodes.JsonNode? Expand(System.Text.Json.Nodes.JsonNode? node) => node switch
            {
                System.Text.Json.Nodes.JsonObject o => new System.Text.Json.Nodes.JsonObject(o.Select(p => KeyValuePair.Create(p.Key, Expand(p.Value)))),
                System.Text.Json.Nodes.JsonArray a => new System.Text.Json.Nodes.JsonArray(a.Select(Expand).ToArray()),
                System.Text.Json.Nodes.JsonValue v when v.TryGetValue(out string? text) && text.TrimStart().StartsWith('{') => Expand(System.Text.Json.Nodes.JsonNode.Parse(text)),
                _ => node?.DeepClone(),
            };
            var json = JsonSerializer.Serialize(Expand(JsonSerializer.SerializeToNode(evaluation)), new JsonSerializerOptions { WriteIndented = true });
            if (evaluation is null || json is "null" or "[]" or "{}")
            {
                return (Array.Empty<byte>(), null);
            }

            var dataUrl = await jsRuntime.InvokeAsync<string>("htmlStringToPdf", System.Net.WebUtility.HtmlEncode(json), true).ConfigureAwait(false);
            return (Convert.FromBase64String(dataUrl[(dataUrl.IndexOf(',') + 1)..]), CYRODEX.Shared.Scoms.RequestResult.Success);
        }
    }
}
