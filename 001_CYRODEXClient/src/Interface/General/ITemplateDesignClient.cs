/*
 * Declares asynchronous operations for template design master and detail records, for transaction
 * templates, for message templates, and for copying a design. Many of the reads take an optional
 * requestedTenant string, so callers may omit it.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.General;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.General;

public interface ITemplateDesignClient
{
   // web info set up / template design
   Task<List<TemplateMasterDto>> GetTemplateDesignListAsync( short officeId, string requestedTenant = "" );
   Task<Response> SubmitTemplateDesignAsync( TemplateMasterDto tempDsn );
   /// <summary>
   /// Takes a short masterId, which ties detail rows to a master record from
   /// GetTemplateDesignListAsync.
   /// </summary>
   Task<List<TemplateDetailDto>> GetTemplateDetailByMasterIdAsync(short masterId, string requestedTenant = "");
   Task<Response> SubmitTemplateDetailAsync(TemplateDetailDto detail);

   //Transaction Template
   Task<List<TemplateData>> GetTemplateDataTypeAsync( short type, short typeId, string requestedTenant = "" );
   /// <summary>
   /// This overload and the next differ only in their second argument. Here it is a TemplateType
   /// enum; there it is an int master id. A literal integer, even 0, binds to the int overload,
   /// because that match is exact while 0-to-enum is only an implicit conversion.
   /// </summary>
   Task<TransactionTemplate> GetDefaultTemplateAsync(short officeId, TemplateType templateType, string requestedTenant = "");
   Task<TransactionTemplate> GetDefaultTemplateAsync(short officeId, int masterId, string requestedTenant = "");

   //Dtos For Message Template 
   Task<Response> SubmitMessageTemplateAsync(DtoForMessageTemplate messageTemplate);
   Task<List<DtoForMessageTemplate>> GetMessageTemplatesAsync();
   Task<DtoForMessageTemplate> GetMessageTemplateAsync(int id);

   /// <summary>
   /// Takes a whole master DTO as the source of the copy and reports the outcome as a Response.
   /// </summary>
   Task<Response> CopyTemplateDesignAsync(TemplateMasterDto templateDesign);


}
