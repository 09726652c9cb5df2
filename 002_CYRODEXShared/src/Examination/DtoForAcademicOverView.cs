/*
 * One labelled count, pairing a caption with its number.
 */
namespace CYRODEX.Shared.Examination
{
    public class DtoForAcademicOverView
    {
        public string Caption { get; set; }
        public int Nos { get; set; }
    }
}
