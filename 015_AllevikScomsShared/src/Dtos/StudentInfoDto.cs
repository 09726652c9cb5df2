namespace Allevik.Scoms.Shared.Dtos
{
    /// <summary>
    /// The student a profile screen is about, passed to its tabs for the headings of their PDFs.
    /// </summary>
    public class StudentInfoDto
    {
        public int Id { get; set; }
        public string? StudentName { get; set; }
        public string? ClassName { get; set; }
        public string? SectionName { get; set; }
        public int RollNo { get; set; }
    }
}
