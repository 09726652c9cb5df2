/*
 * Vehicle record for one organization. Type, fuel and transmission are enums; number, make, model,
 * year and VIN are identifying text; an insurance policy is optional.
 */
using CYRODEX.Shared.Enum;
using System;

namespace CYRODEX.Shared.Dtos.Students.StudentInfo
{
    public class DtoForVehicle
    {
        public Guid Id { get; set; }
        public Guid OrgnId { get; set; }
        public VehicleTypes VehicleType { get; set; }
        public string VehicleName { get; set; } = null!;
        public string VehicleNo { get; set; } = null!;
        public string Make { get; set; } = null!;
        public string Model { get; set; } = null!;
        /// <summary>
        /// The model year is kept as text, not a number.
        /// </summary>
        public string MYear { get; set; } = null!;
        public string VIN { get; set; } = null!;
        public FuelTypes FuelType { get; set; }
        public TransmissionTypes TransmissionType { get; set; }
        public int Cylinders { get; set; }
        public string Color { get; set; } = null!;
        public string? InsurancePolicy { get; set; }

    }
}
