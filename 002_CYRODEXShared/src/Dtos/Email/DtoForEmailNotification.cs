/*
 * Outgoing email with To and Cc address lists, a Subject and an EmailBody; both lists are null
 * until assigned.
 */
using System.Collections.Generic;

namespace CYRODEX.Shared.Dtos.Email
{
    public class DtoForEmailNotification
    {
        public List<string> ToEmails { get; set; }
        public List<string> CcEmails { get; set; }
        public string Subject { get; set; }
        public string EmailBody { get; set; }
    }
}
