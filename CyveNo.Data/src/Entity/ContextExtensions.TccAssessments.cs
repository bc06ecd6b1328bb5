/*
 * Builds Entity Framework queries for TCC work. One projects certificate rows into approval DTOs
 * carrying per-year income and payment lines. The other three filter one taxpayer's valid,
 * approved, undeleted assessments under a merchant down to the periods that
 * GetCurrentTccAssessmentYearList returns for a period id. Those three differ only in when they
 * also require fresh assessments and in whether they cap the row count. Each returns a composable
 * query, so nothing is read until the caller enumerates it.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Linq.Expressions;
using GalriNo.Utilities;
using CyveNo.Core.Domain.Dto;


namespace CyveNo.Data.Entity
{ 
	public static partial class ContextExtensions
	{
		#region TCC API
		/// <summary>
		/// The merchantCode argument is copied unchanged into every DTO. Name is built surname
		/// first, as Lastname, Firstname, Othernames joined by single spaces.
		/// </summary>
		public static IQueryable<TccApprovalDto> MapToApprovalDtoBasic(this IQueryable<TaxCertificate> taxCertificates, string merchantCode)
		{

			// Each TccInfo's Income is picked in order. The assessment's TotalIncome is used if it
			// is above zero, otherwise the payment detail's own TotalIncome if it is above zero,
			// otherwise the assessment's GrossIncome. For example, an assessment TotalIncome of 0
			// with a detail TotalIncome of 500 yields 500.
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
				TaxAgentReferenceNumber =  x.TaxPayer.TaxAgentReferenceNumber,
				Photograph = x.TaxPayer.TaxPayerBiometric.Photograph,
				IsApproved = x.IsApproved,
				TccInfos = x.TaxCertificatePaymentDetails.Select(y => new TccInfo
				{
					Year = y.TaxYear,
					Income = (y.Assessment.TotalIncome.HasValue && y.Assessment.TotalIncome.Value > 0) ? y.Assessment.TotalIncome : (y.TotalIncome.HasValue && y.TotalIncome.Value > 0) ? y.TotalIncome : (decimal?)y.Assessment.GrossIncome,
					Tax = y.TaxPaid,
					ReceiptNo = y.PaymentReceipt,
					TransactionId = y.Assessment.TransactionId
				})
			});
		}

        #endregion


        #region Reload Scripts

        public static IQueryable<Assessment> GetAssessmentsForTccProcessing(this CyveNoSuiteDataContext context, int merchantId, string taxPayerReferenceNumber,int periodId)
        {

            // Each year-list entry pairs a year (Name) with a period id (Value). The years drive
            // the fresh-only decision, and the ids filter rows.
            var assessmentYears = GetCurrentTccAssessmentYearList(context, periodId);
            var periodList = assessmentYears.Select(x=>x.Value);

            // The check uses the local clock. If the list includes the year before the current
            // calendar year (Y-1 when run during year Y), only fresh assessments are returned.
            // Otherwise freshness is ignored.
            if (assessmentYears.Select(x => x.Name).Contains(DateTime.Now.Year-1))
            {
                return context.Assessments.Where(assess =>
                    assess.MerchantId == merchantId &&
                    assess.TaxPayerReferenceNumber == taxPayerReferenceNumber &&
                    assess.IsValid &&
                    assess.IsApproved == true &&
                    assess.IsFresh == true &&
                    !assess.IsDeleted &&
                    periodList.Contains(assess.PeriodID));
            }
            else
            {
                return context.Assessments.Where(assess =>
                    assess.MerchantId == merchantId &&
                    assess.TaxPayerReferenceNumber == taxPayerReferenceNumber &&
                    assess.IsValid &&
                    assess.IsApproved == true &&
                    !assess.IsDeleted &&
                    periodList.Contains(assess.PeriodID));
            }
        }

        /// <summary>
        /// Applies the same filters as GetAssessmentsForTccProcessing but never requires freshness.
        /// </summary>
        public static IQueryable<Assessment> GetAssessmentsForTccApplicationForThreeYears(this CyveNoSuiteDataContext context, int merchantId, string taxPayerReferenceNumber,int periodId)
        {
            
            var periodList = GetCurrentTccAssessmentYearList(context, periodId).Select(x => x.Value);


                // Rows are sorted by PeriodID, highest first, and cut to three, so fewer come back
                // when fewer match.
                return context.Assessments.Where(assess =>
                    assess.MerchantId == merchantId &&
                    assess.TaxPayerReferenceNumber == taxPayerReferenceNumber &&
                    assess.IsValid &&
                    assess.IsApproved == true &&
                    !assess.IsDeleted &&
                    periodList.Contains(assess.PeriodID)).OrderByDescending(x=>x.PeriodID).Take(3);

            
        }

        public static IQueryable<Assessment> GetAssessmentsForTccProcessingFreshOnly(this CyveNoSuiteDataContext context, int merchantId, string taxPayerReferenceNumber, int periodId)
        {


            var assessmentYears = GetCurrentTccAssessmentYearList(context, periodId);
            var periodList = assessmentYears.Select(x => x.Value);
            var yearList = assessmentYears.Select(x => x.Name);
            // Ordering by the string form of each year and taking the first entry picks the year
            // whose text sorts last, or the default value when the list is empty.
            var lesserYear = yearList.OrderByDescending(x => x.ToString()).FirstOrDefault();

            // The chosen year comes from yearList itself, so this holds whenever the list has an
            // entry. On an empty list the else branch runs, and with no period ids to match, it
            // returns no rows.
            if (yearList.Contains(lesserYear))
            {
                return context.Assessments.Where(assess =>
                    assess.MerchantId == merchantId &&
                    assess.TaxPayerReferenceNumber == taxPayerReferenceNumber &&
                    assess.IsValid &&
                    assess.IsApproved == true &&
                    !assess.IsDeleted &&
                    periodList.Contains(assess.PeriodID) &&
                    assess.IsFresh == true);
            }
            else
            {
                return context.Assessments.Where(assess =>
                    assess.MerchantId == merchantId &&
                    assess.TaxPayerReferenceNumber == taxPayerReferenceNumber &&
                    assess.IsValid &&
                    assess.IsApproved == true &&
                    !assess.IsDeleted &&
                    periodList.Contains(assess.PeriodID));
            }
        }
        #endregion




    }





}
