/*
 * Tracks one mark-sheet processing request for a class and section: who asked, when it started and
 * finished, its ProcessingStatus and a message, with tenant fields inherited from ClientTenant.
 */
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Tenant;

namespace CYRODEX.Shared.Examination
{
    public class MarkSheetProcessNotificationsDto : ClientTenant
    {
        public int Id { get; set; }
        public string ClassName { get; set; }
        public string SectionName { get; set; }
        public DateTime ProcessTime { get; set; }
        /// <summary>
        /// Non-nullable, so an unset completion time reads as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime CompletedTime { get; set; }
        public short AYearId { get; set; }
        public short UserId { get; set; }
        public string RequestedBy { get; set; }
        public string Message { get; set; }
        public int ClassId { get; set; }
        public int SectionId { get; set; }
        public ProcessingStatus Status { get; set; }
        public int ExamTypeId { get; set; }
        public string ExamName { get; set; }
    }
}
