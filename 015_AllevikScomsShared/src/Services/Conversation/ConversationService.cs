/*
 * Wraps a conversation web API behind IConversationService, with each method making one HTTP call
 * on the injected HttpClient. All paths are relative, so the client needs a BaseAddress. Reads
 * send their arguments as query-string values and deserialize the reply body straight into the
 * result type. Writes send a DTO as a JSON body with PUT or POST and deserialize a DtoForResponse
 * from the reply. The client is the only state the methods share.
 */
using CYRODEX.Shared.Conversation;
using System.Net.Http.Json;
using Allevik.Scoms.Shared.Interface.Conversation;
using CYRODEX.Shared.Meeting;
using CYRODEX.Shared.Enum;

namespace Allevik.Scoms.Shared.Services.Conversation
{
    public class ConversationService : IConversationService
    {
        private HttpClient httpClient;

        public ConversationService(HttpClient httpClient)
        {
            this.httpClient = httpClient;
        }
		public async Task<DtoForResponse> DeleteMessageAsync(DtoForDeleteMessage deleteMessage)
		{
			// Deletion is sent as a PUT carrying the DTO as its JSON body, not as an HTTP DELETE.
			var httpResponseMessage = await httpClient.PutAsJsonAsync("communication/api/1/conversation/deletemessage", deleteMessage).ConfigureAwait(false);
            var response = await httpResponseMessage.Content.ReadFromJsonAsync<DtoForResponse>().ConfigureAwait(false);
			return response;
		}

		public async Task<IEnumerable<DtoForConversation>> GetConversationsAsync(int loggedInId, UserType userType, ConversationStatus conversationStatus)
		{
			// Enum arguments are interpolated through ToString, so the query carries their member
			// names rather than their numbers. GetFromJsonAsync throws HttpRequestException on a
			// non-success status, and a JSON null body comes back as null despite the
			// null-forgiving operator.
			var conversations = await httpClient.GetFromJsonAsync<IEnumerable<DtoForConversation>>($"communication/api/1/conversation/getconversations?loggedInId={loggedInId}&userType={userType}&conversationStatus={conversationStatus}").ConfigureAwait(false);
			return conversations!;
		}

		public async Task<DtoForMessageReturn> GetMessagesByConversationIdAsync(int conversationId, int loggedInId, UserType loggedInUserType, int offSet, int limit)
		{
		    // All five arguments go to the server as query values, unchanged and unvalidated here.
		    var messages= await httpClient.GetFromJsonAsync<DtoForMessageReturn>($"communication/api/1/conversation/getmessagesbyconversationid?conversationId={conversationId}&loggedInId={loggedInId}&loggedInUserType={loggedInUserType}&offSet={offSet}&limit={limit}").ConfigureAwait(false);
			return messages!;
		}

		public async Task<DtoForResponse> SubmitConversationAsync(DtoForConversation conversation)
		{
			var httpResponseMessage = await httpClient.PostAsJsonAsync($"communication/api/1/conversation/submitconversation", conversation).ConfigureAwait(false);
            var response = await httpResponseMessage.Content.ReadFromJsonAsync<DtoForResponse>().ConfigureAwait(false);
			return response;
		}

		public async Task<DtoForResponse> SubmitMessageAsync(DtoForMessage message)
		{
			var httpResponseMessage = await httpClient.PostAsJsonAsync($"communication/api/1/Conversation/submitmessage", message).ConfigureAwait(false);
            var response = await httpResponseMessage.Content.ReadFromJsonAsync<DtoForResponse>().ConfigureAwait(false);
			return response;
		}

		public async Task<DtoForResponse> UpdateConversationStatusAsync(DtoForConversationStatus conversationStatus)
		{
			// Like the other writes, the reply body is read as a DtoForResponse without looking at
			// the HTTP status.
			var httpResponseMessage = await httpClient.PutAsJsonAsync("communication/api/1/conversation/updateconversationstatus", conversationStatus).ConfigureAwait(false);
            var response = await httpResponseMessage.Content.ReadFromJsonAsync<DtoForResponse>().ConfigureAwait(false);
			return response;
		}
	}
}
