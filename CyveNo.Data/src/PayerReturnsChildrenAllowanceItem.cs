/*
 * Holds one child on an assessment: name, birth date, school or vocation, country code and amount.
 */
using System;

namespace CyveNo.Data
{
    public partial class PayerReturnsChildrenAllowanceItem
    {
        public long PayerChildAllowanceItemId { get; set; }
        public string ChildName { get; set; }
        public System.DateTime BirthDate { get; set; }
        public string SchoolVocation { get; set; }
        /// <summary>
        /// CountryCode is a string stored beside the Country reference; neither one updates the
        /// other.
        /// </summary>
        public string CountryCode { get; set; }
        public decimal Amount { get; set; }
        public long AssessmentId { get; set; }

        public virtual Assessment Assessment { get; set; }
        public virtual Country Country { get; set; }
    }
}
