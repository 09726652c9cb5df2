/*
 * Declares asynchronous listing of notices within an optional date range, reading one by int id,
 * submitting from multipart content, and deleting by id.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System.Net.Http;

namespace CYRODEX.Client.Interface.Notification;

public interface INoticeService
{
   /// <summary>
   /// Both dates are optional, so the method can be called with none, one or two strings.
   /// </summary>
   Task<List<DtoForNotice>> NoticesAsync( string fromDate = "", string toDate = "" );
   Task<DtoForNotice> NoticeAsync( int noticeId );
   /// <summary>
   /// Takes multipart content that the caller has already built.
   /// </summary>
   Task<Response> SubmitNoticeAsync( MultipartFormDataContent content );
   Task DeleteNoticeAsync( int noticeId );
}
