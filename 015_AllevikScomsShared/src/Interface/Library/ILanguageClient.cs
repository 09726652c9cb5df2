/*
 * Contract to list languages, read one by int id and submit a language; the reads are nullable.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms.Library;

namespace Allevik.Scoms.Shared.Interface.Library;

public interface ILanguageClient
{
    Task<List<DtoForLanguage>?> GetLanguagesAsync();
    Task<DtoForLanguage?> GetLanguageAsync(int languageId);
    Task<Response> SubmitLanguageAsync(DtoForLanguage sector);
}
