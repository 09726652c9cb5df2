/*
 * Sub-kinds of a file request numbered 1 to 10, from Images to TemplateDesign.
 */
namespace CYRODEX.Shared.Enum
{
    public enum FileSubRequestType
    {
        Images = 1,
        Documents = 2,
        Subscription = 3,
        OriginalImage = 4,
        Photo = 5,
        Single = 6,
        StaffDocuments = 7,
        StudentDocuments = 8,
        Student_Certificate = 9,
        TemplateDesign = 10
    }
}
