/*
 * Reads and saves year records through the general API. The GET methods for one year, all years
 * and a student's years retry a request that returns 500, up to three attempts in total with no
 * pause between them, and rethrow on the third failure. A primary constructor captures the
 * injected HttpClient directly, and no header setup is done here.
 */
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace CYRODEX.Client.Services.General
{
    public class YearClient(HttpClient httpClient) : IYearClient
    {
        public async Task<short> CurrentYearIdAsync()
        {
            try
            {
                // The body must be a bare JSON number that fits in a short, or deserialization
                // throws. This path has no general/api/1 prefix.
                return await httpClient.GetFromJsonAsync<short>("api/Year/CurrentYearId").ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public async Task<Response> SubmitYearAsync(DtoForYear year)
        {
            var response = await httpClient.PostAsJsonAsync("/general/api/1/Years/submityear", year).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }

        public async Task<DtoForYear> YearAsync(short aYearId)
        {
            DtoForYear year = null;
            int retryCount = 0;
            bool success;
            do
            {
                // success is reset on each pass, so only a 500 in the current attempt causes
                // another loop. For example, 500, 500, then 200 leaves retryCount at 2 and returns
                // the year, while three 500s reach 3 and rethrow. Any other exception leaves the
                // method at once.
                success = true;
                try
                {
                    year = await httpClient.GetFromJsonAsync<DtoForYear>($"general/api/1/Years/getyear?Id={aYearId}").ConfigureAwait(false);
                }
                catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.InternalServerError)
                {
                    retryCount++;
                    success = false;

                    if (retryCount == 3)
                        throw;
                }
            } while (!success && retryCount < 3);

            return year;
        }

        public async Task<List<DtoForYear>> YearsAsync()
        {
            List<DtoForYear> years = null;
            int retryCount = 0;
            bool success;
            do
            {
                success = true;
                try
                {
                    years = await httpClient.GetFromJsonAsync<List<DtoForYear>>("/general/api/1/Years/GetAllYear").ConfigureAwait(false);
                }
                catch (HttpRequestException ex)
                {
                    // This catch has no status filter. An HttpRequestException other than 500,
                    // such as a 404 or a network error with a null StatusCode, is caught and not
                    // rethrown, success stays true, and the method returns null.
                    if (ex.StatusCode == HttpStatusCode.InternalServerError)
                    {
                        retryCount++;
                        success = false;

                        if (retryCount == 3)
                            throw;
                    }
                }
            } while (!success && retryCount < 3);

            return years;
        }

        public async Task<List<DtoForYear>> YearsAsync(int studentId)
        {
            List<DtoForYear> years = null;
            int retryCount = 0;
            bool success;
            do
            {
                success = true;
                try
                {
                    // This uses the same retry scheme as YearAsync, including its exception
                    // filter, so errors other than 500 propagate to the caller.
                    years = await httpClient.GetFromJsonAsync<List<DtoForYear>>($"general/api/1/Years/getstudentyears?studentId={studentId}").ConfigureAwait(false);
                }
                catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.InternalServerError)
                {
                    retryCount++;
                    success = false;

                    if (retryCount == 3)
                        throw;
                }
            } while (!success && retryCount < 3);

            return years;
        }
    }
}
