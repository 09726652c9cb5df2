/*
 * Shapes dashboard counts. Every class here derives from ScomsDashboardGeneralResponse and adds
 * only an empty constructor, so each result is a caption, a name and a number. The separate types
 * let each grouping, such as bus stop, district, zone, house, religion, class or gender, travel as
 * its own type while sharing one layout.
 */
namespace CYRODEX.Shared.Scoms;

/// <summary>
/// Adds nothing to the base, so it carries the same three values as every sibling type.
/// </summary>
public class DtoForScomsDashboard : ScomsDashboardGeneralResponse
{
    public DtoForScomsDashboard()
    {
    }
}

public class BusStopsWiseStudentCounts : ScomsDashboardGeneralResponse
{
    public BusStopsWiseStudentCounts()
    {
    }
}

public class VdcWiseStudentCount : ScomsDashboardGeneralResponse
{
    public VdcWiseStudentCount()
    {
    }
}

public class DistrictWiseStudentCounts : ScomsDashboardGeneralResponse
{
    public DistrictWiseStudentCounts()
    {
    }
}

public class ZoneWiseStudentCount : ScomsDashboardGeneralResponse
{
    public ZoneWiseStudentCount()
    {
    }
}

public class FreeTypeCounts : ScomsDashboardGeneralResponse
{
    public FreeTypeCounts()
    {
    }
}

public class DayScholarCount : ScomsDashboardGeneralResponse
{
    public DayScholarCount()
    {
    }
}

public class HouseWiseStudentCount : ScomsDashboardGeneralResponse
{
    public HouseWiseStudentCount()
    {
    }
}

public class ReligionWiseStudentCount : ScomsDashboardGeneralResponse
{
    public ReligionWiseStudentCount()
    {
    }
}

public class NationalityWiseStudentCount : ScomsDashboardGeneralResponse
{
    public NationalityWiseStudentCount()
    {
    }
}

public class YearWiseStudentCount : ScomsDashboardGeneralResponse
{
    public YearWiseStudentCount()
    {
    }
}

public class ClassWiseStudentCount : ScomsDashboardGeneralResponse
{
    public ClassWiseStudentCount()
    {
    }
}

public class GenderWiseStudentCount : ScomsDashboardGeneralResponse
{
    public GenderWiseStudentCount()
    {
    }
}

public class CastWiseStudentCount : ScomsDashboardGeneralResponse
{
    public CastWiseStudentCount()
    {
    }
}

/// <summary>
/// The shared shape: Caption and Name are text and Nos is an int; every derived type inherits just
/// these three.
/// </summary>
public class ScomsDashboardGeneralResponse
{
    public string Caption { get; set; }
    public string Name { get; set; }
    public int Nos { get; set; }
}
