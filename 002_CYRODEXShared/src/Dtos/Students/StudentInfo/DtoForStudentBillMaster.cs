/*
 * Header of a student bill with totals for amounts, tax, discount, fine and balance. It also has
 * flags for posting and payment and an optional list of its detail lines.
 */
using System;
using System.Collections.Generic;

namespace CYRODEX.Shared.Dtos.Students.StudentInfo
{
    public class DtoForStudentBillMaster
    {
        public Guid BillMasterId { get; set; }
        public Guid OrgnId { get; set; }
        public int MasterId { get; set; }
        public string Ref { get; set; } = null!;
        public short RefNo { get; set; }
        public int StudentID { get; set; }
        public int ClassID { get; set; }
        public string SaveDate { get; set; } = null!;
        /// <summary>
        /// Totals are stored as given; no code here sums them from the detail lines.
        /// </summary>
        public decimal DrAmount { get; set; }
        public decimal CrAmount { get; set; }
        public decimal DrTax { get; set; }
        public decimal CrTax { get; set; }
        public decimal Discount { get; set; }
        public decimal Fine { get; set; }
        public decimal Balance { get; set; }
        public string? MonthName { get; set; }
        public string? Remarks { get; set; }
        public bool Posted { get; set; }
        public bool IsPaid { get; set; }
        public short pCount { get; set; }
        public bool IRD_Posted { get; set; }
        public bool IsUp { get; set; }
        public bool Cyrodex { get; set; }

        /// <summary>
        /// Nullable; treat null as no detail lines before iterating.
        /// </summary>
        public List<DtoForStudentBillDetails>? StudentBillDetails { get; set; }
    }
}
