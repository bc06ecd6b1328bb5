/*
 * Projects tax certificates into approval DTOs while staying a query, so the whole shape, nested
 * approval entries and payment lines included, is built by the query provider when the result is
 * enumerated. The merchant code and approval type are plain values carried into every row.
 */
using System.Linq;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;

namespace CyveNo.Data.Entity
{
    public static partial class ContextExtensions
    {
        /// <summary>
        /// The approvalType argument, Demand by default, selects which approval entries are
        /// returned for each certificate. The payer's agent reference number and photograph are
        /// read through the certificate's TaxPayer navigation.
        /// </summary>
        public static IQueryable<TccApprovalDto> MapToApprovalDto(
            this IQueryable<TaxCertificate> taxCertificates, string merchantCode, TccApprovalTypeEnum approvalType = TccApprovalTypeEnum.Demand)
        {
            // Name joins last, first and other names with single spaces, in that order. Approval
            // entries come only from the certificate's first application, filtered by the enum's
            // integer value and sorted by approval date ascending. Income is the first positive
            // value among the assessment's TotalIncome and the payment line's TotalIncome,
            // otherwise the assessment's GrossIncome. For example, an assessment total of 0 with a
            // line total of 500 gives 500.
            return taxCertificates.Select(x => new TccApprovalDto
            {
                MerchantCode = merchantCode,
                TccNo = x.TccNo,
                TaxPayerReferenceNumber = x.TaxPayerReferenceNumber,
                Utin = x.Utin,
                TaxYear = x.TaxYear,
                PeriodId = x.PeriodID,
                CourtesyTitle = x.CourtesyTitle,
                Firstname = x.Firstname,
                Lastname = x.Lastname,
                Othernames = x.Othernames,
                Name = x.Lastname + " " + x.Firstname + " " + x.Othernames,
                RevenueOfficeId = x.RevenueOfficeId,
                ProcessingStation = x.ProcessingStation,
                Address = x.Address,
                BusinessName = x.BusinessName,
                IncomeSource = x.IncomeSource,
                IssuedDate = x.IssuedDate,
                ExpiryDate = x.ExpiryDate,
                CreatedDate = x.CreatedDate,
                CreatedBy = x.CreatedBy,
                TaxAgentReferenceNumber = x.TaxPayer.TaxAgentReferenceNumber,
                Photograph = x.TaxPayer.TaxPayerBiometric.Photograph,
                IsApproved = x.IsApproved,
                TccApprovalDetails = x.TccApplications.FirstOrDefault().TccApprovalDetails
                            .Where(y => y.ApprovalType == (int)approvalType)
                            .Select(y => new TccApprovalDetails {
                                UserId = y.UserId,
                                ApprovalStatus = y.ApprovalStatus,
                                ApprovedBy = y.ApprovedBy,
                                ApprovalDate = y.ApprovedDate,
                                ApprovalComments = y.Comments
                            }).OrderBy(y=>y.ApprovalDate),
                TccInfos = x.TaxCertificatePaymentDetails.Select(y => new TccInfo
                {
                    Year = y.TaxYear,
                    Income = y.Assessment.TotalIncome.HasValue
                    && y.Assessment.TotalIncome.Value > 0 ? y.Assessment.TotalIncome : y.TotalIncome.HasValue && y.TotalIncome.Value > 0 ? y.TotalIncome : (decimal?)y.Assessment.GrossIncome,
                    Tax = y.TaxPaid,
                    ReceiptNo = y.PaymentReceipt,
                    TransactionId = y.Assessment.TransactionId
                })
            });

        }
    }
}
