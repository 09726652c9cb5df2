/*
 * One line of a student bill, held in DtoForStudentBillMaster's StudentBillDetails list. It has
 * decimal amounts, tax, discount and fine for one income type and month, and an int MasterId
 * matching the master's field.
 */
using System;

namespace CYRODEX.Shared.Dtos.Students.StudentInfo
{
    public class DtoForStudentBillDetails
    {
        public Guid BillDetailedID { get; set; }
        public Guid OrgnId { get; set; }
        public int DetailID { get; set; }
        public int MasterId { get; set; }
        public int StudentId { get; set; }
        public short IncomeTypeID { get; set; }
        public short MonthID { get; set; }
        /// <summary>
        /// The save date is kept as text, as on the bill master.
        /// </summary>
        public string SaveDate { get; set; } = null!;
        public decimal DrAmount { get; set; }
        public decimal CrAmount { get; set; }
        public decimal DrTax { get; set; }
        public decimal CrTax { get; set; }


        public decimal Discount { get; set; }
        public decimal Fine { get; set; }
        public string? Remarks { get; set; }
        public bool IsTaxable { get; set; }
        public bool Posted { get; set; }
        /// <summary>
        /// Academic year and office ids are shorts here but Guids on DtoForStudentDetails.
        /// </summary>
        public short AYearId { get; set; }
        public short OfficeId { get; set; }
        public bool Cyrodex { get; set; }

    }
}
