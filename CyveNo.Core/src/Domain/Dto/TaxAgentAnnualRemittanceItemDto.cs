/*
 * One remittance receipt: number, date as text, amount and period, with the date parsed each time
 * it is read.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace CyveNo.Core.Domain.Dto
{
    public class TaxAgentAnnualRemittanceItemDto
    {

        [Required]
        public string ReceiptNo { get; set; }

        [Required]
        public string ReceiptDate { get; set; }

        /// <summary>
        /// Parses ReceiptDate only in exact yyyy-MM-dd form with invariant culture and no
        /// surrounding spaces; any other form, or null, gives null, even when [Required] has
        /// passed.
        /// </summary>
        public DateTime? GetReceiptDate
        {
            get
            {
                if (DateTime.TryParseExact(ReceiptDate, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var parsedDate))
                {
                    return parsedDate;
                }
                else
                {
                    return null;
                }

            }
        }

        public decimal Amount { get; set; }

        public string Period { get; set; }
    }
}
