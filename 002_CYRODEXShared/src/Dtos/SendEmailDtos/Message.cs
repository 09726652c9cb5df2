/*
 * Holds an outgoing email: its recipients, subject, body text and optional uploaded files.
 */
using Microsoft.AspNetCore.Http;
using MimeKit;

namespace CYRODEX.Shared.Dtos.SendEmailDtos
{
	public class Message
	{
		public List<MailboxAddress> To { get; set; }
		public string? Subject { get; set; }
		public string? Content { get; set; }
		public IFormFileCollection? Attachments { get; set; }

		public Message(IEnumerable<string> to, string subject, string content, IFormFileCollection? attachments)
		{
			// Each string becomes a MimeKit mailbox with an empty display name; a null sequence
			// makes Select throw.
			To = [.. to.Select(x => new MailboxAddress(string.Empty, x))];
			Subject = subject;
			Content = content;
			Attachments = attachments;
		}
	}
}
