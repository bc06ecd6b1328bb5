/*
 * Registers or updates tax payers and tax agents in the context, and exposes two assessment
 * filters. Each RegiserOrUpdate overload works the same way. It takes the trimmed, non-blank,
 * distinct identifiers from its input and finds the merchant's stored records that carry them. It
 * overwrites those records through the matching UpdateTo method, then builds entities for the
 * remaining inputs through the matching MapTo method and adds them to the context. Nothing here
 * saves, so the caller must save the context before the edits and inserts reach the database.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using CyveNo.Core.Domain.Dto;
using System;
using GalriNo.Extensions;
using GalriNo.Utilities;
using GalriNo.Collections.Extensions;
using CyveNo.Core.Extensions;
using CyveNo.Core.Domain.ViewModel;

namespace CyveNo.Data.Entity
{
    public static partial class ContextExtensions
    {
        /// <summary>
        /// Returns a composable query, not results. It selects one merchant's and payer's
        /// assessments that are valid, approved and not deleted, and whose PeriodID is one of the
        /// periods reported by GetCurrentTccAssessmentYearList. An assessment in any other period
        /// is left out even when it passes every other check.
        /// </summary>
        public static IQueryable<Assessment> GetAllValidAssessmentsForTccProcessing(this CyveNoSuiteDataContext context, int merchantId, string taxPayerReferenceNumber)
        {
            List<NameValue<int, int>> assessmentYears = GetCurrentTccAssessmentYearList(context);
            // Each entry's Value is used as a PeriodID. The list is already in memory, so Entity
            // Framework turns the Contains below into a set test on PeriodID in the generated SQL.
            var periodList = assessmentYears.Select(x => x.Value);
            return context.Assessments.Where(assess => assess.MerchantId == merchantId
                                                && assess.TaxPayerReferenceNumber == taxPayerReferenceNumber
                                                && assess.IsValid
                                                && assess.IsApproved == true && !assess.IsDeleted
                                                && periodList.Contains(assess.PeriodID));
        }

        /// <summary>
        /// Applies the same validity filters as the TCC query, but selects by AssessmentYear
        /// instead of period. Which year counts as preceding is decided entirely by the taxYear the
        /// caller passes. Several rows come back when the payer has more than one approved
        /// assessment for that year.
        /// </summary>
        public static IQueryable<Assessment> GetPreceedingAssessment(this CyveNoSuiteDataContext context, int merchantId, string taxPayerReferenceNumber, int taxYear)
        {
            return context.Assessments.Where(assess => assess.MerchantId == merchantId
                                            && assess.TaxPayerReferenceNumber == taxPayerReferenceNumber
                                            && assess.IsValid
                                            && assess.IsApproved == true && !assess.IsDeleted && assess.AssessmentYear == taxYear);
        }

        /// <summary>
        /// Pull-response overload. An input payer whose trimmed UTIN matches a stored PayerUtin for
        /// this merchant updates that record, and every other input becomes a new TaxPayer.
        /// Example: inputs " 100", "200" and null, with only "100" stored. The "100" record is
        /// updated, while "200" and the null one are mapped and added, so three records are
        /// returned.
        /// </summary>
        public static List<TaxPayer> RegiserOrUpdateTaxPayer(this CyveNoSuiteDataContext context, Merchant merchant, List<RegistrationPullResponse> payers, string createdBy = null, string taxAgentReferenceNumber = null)
        {
            List<TaxPayer> result = new List<TaxPayer>();
            // Null and whitespace UTINs are dropped here, so an input without a UTIN can never
            // match a stored payer and is always inserted. Because of the trimming, stored UTINs
            // are only found when they are held without surrounding spaces.
            var distinctPayerUtins = payers.Select(x => x.PayerUtin?.Trim()).Where(x => x.IsNotNullOrWhiteSpace()).Distinct();
            // This is a deferred query. Any, the update loop, AddRange and the filter below each
            // run it against the database again.
            var existingPayers = context.TaxPayers.Where(x => x.MerchantId == merchant.MerchantId && distinctPayerUtins.Contains(x.PayerUtin));

            if (existingPayers.Any())
            {
                // The argument has to be named because this overload's third parameter is
                // createdby; passed by position, the value would land there instead.
                UpdateToTaxPayers(existingPayers, payers, taxAgentReferenceNumber: taxAgentReferenceNumber);
                // On re-query Entity Framework hands back the instances it already tracks, so
                // these are the same objects the update loop just edited.
                result.AddRange(existingPayers);
            }

            // An input counts as new when its trimmed UTIN is not among the stored matches. The
            // stored-UTIN query is evaluated again for each input payer.
            var nonExistingPayers = payers.Where(x => !existingPayers.Select(y => y.PayerUtin).Contains(x.PayerUtin?.Trim())).ToList();

            if (nonExistingPayers.Any())
            {
                // The mapping keeps every input it is given, so repeated UTINs among new payers
                // each produce their own entity.
                var mapResult = nonExistingPayers.MapToTaxPayers(merchant, createdBy);
                if (mapResult.Any())
                {
                    // AddRange only marks the entities as added; they receive their keys when the
                    // caller saves.
                    context.TaxPayers.AddRange(mapResult);
                    result.AddRange(mapResult);
                }
            }

            // Updated records come first, then new ones; an empty input list yields an empty
            // result.
            return result;
        }

        public static List<TaxPayer> MapToTaxPayers(this List<RegistrationPullResponse> payers, Merchant merchant, string createdBy = null)
        {
            // The three phone fields are gathered first so that blanks can be dropped and the rest
            // joined with commas; "111", null, "222" gives "111,222". The supplied reference
            // number is kept only when it is non-blank and starts with the merchant code. With
            // code "AB", "AB0009" is kept, while "XY0009" or a blank value gets a newly generated
            // number. Names are title-cased, email lower-cased and occupation upper-cased, and
            // IsRegConfirmed copies IsActive.
            return payers.Select(x => new { x, phone = new List<string> { x.PhoneNo, x.PhoneNo2, x.PhoneNo3 } })
                .Select(a => new { a, refNum = a.x.TaxPayerReferenceNumber.IsNotNullOrWhiteSpace() && a.x.TaxPayerReferenceNumber.StartsWith(merchant.MerchantCode) ? a.x.TaxPayerReferenceNumber : CyveNo.Core.Extensions.StringExtensions.GenerateTaxPayerReferenceNumber(merchant.MerchantCode) })
                .Select(a => new TaxPayer
                {
                    MerchantId = merchant.MerchantId,
                    TaxPayerReferenceNumber = a.refNum,
                    CourtesyTitle = a.a.x.CourtesyTitle?.ToTitleCase(),
                    PayerUtin = a.a.x.PayerUtin?.ToTitleCase(),
                    FirstName = a.a.x.FirstName?.ToTitleCase(),
                    LastName = a.a.x.Surname?.ToTitleCase(),
                    Othernames = a.a.x.OtherName?.ToTitleCase(),
                    DateOfBirth = a.a.x.DateofBirth,
                    Email = a.a.x.Email?.ToLower(),
                    PhoneNo = a.a.phone.Where(y => y.IsNotNullOrWhiteSpace()).JoinAsString(","),
                    GenderId = a.a.x.GenderId,
                    Occupation = a.a.x.Occupation?.ToUpper(),
                    MaritalStatusId = a.a.x.MaritalStatusId,
                    RevenueOfficeId = a.a.x.RevenueOfficeId,
                    JtbUtin = a.a.x.JtbTin,
                    CountryCode = a.a.x.CountryCode,
                    IsActive = a.a.x.IsActive,
                    IsRegConfirmed = a.a.x.IsActive,
                    CreatedDate = DateTime.Now,
                    CreatedBy = createdBy ?? "N/A",
                    RegMode = a.a.x.RegMode,
                    Address = new Address
                    {
                        AddressLine1 = a.a.x.Address1,
                        AddressLine2 = a.a.x.Address2,
                        City = a.a.x.City,
                        LgaId = a.a.x.LgaID,
                    },
                    TaxPayerBiometric = a.a.x.PhotographFileName.IsNotNullOrWhiteSpace() ? new TaxPayerBiometric { Photograph = a.a.x.PhotographFileName } : null,
                }).ToList();
        }

        /// <summary>
        /// Copies response fields onto each stored payer whose UTIN equals a trimmed input UTIN.
        /// Enumerating taxPayers runs the query once more, and the query returned is the same
        /// unexecuted one.
        /// </summary>
        public static IQueryable<TaxPayer> UpdateToTaxPayers(IQueryable<TaxPayer> taxPayers, List<RegistrationPullResponse> payers, string createdby = null, string taxAgentReferenceNumber = null)
        {
            foreach (var taxPayer in taxPayers)
            {
                // Only the input side is trimmed; the stored UTIN is compared exactly. When
                // several inputs share a UTIN, only the first in list order is used.
                var payer = payers.FirstOrDefault(x => x.PayerUtin?.Trim() == taxPayer.PayerUtin);

                if (payer != null)
                {
                    // Unlike the mapping for new payers, CourtesyTitle and Occupation are copied
                    // here without any case change.
                    taxPayer.CourtesyTitle = payer.CourtesyTitle;
                    taxPayer.LastName = payer.Surname?.ToTitleCase();
                    taxPayer.FirstName = payer.FirstName?.ToTitleCase();
                    taxPayer.Othernames = payer.OtherName?.ToTitleCase();
                    taxPayer.DateOfBirth = payer.DateofBirth;
                    taxPayer.Email = payer.Email?.ToLower();
                    var phone = new List<string> { payer.PhoneNo, payer.PhoneNo2, payer.PhoneNo3 };
                    // Blank phone fields are skipped, and the rest are joined with commas as in
                    // the insert mapping.
                    taxPayer.PhoneNo = phone.Where(x => x.IsNotNullOrWhiteSpace()).JoinAsString(",");
                    taxPayer.Occupation = payer.Occupation;
                    taxPayer.GenderId = payer.GenderId;
                    taxPayer.MaritalStatusId = payer.MaritalStatusId;
                    taxPayer.JtbUtin = payer.JtbTin;
                    taxPayer.CountryCode = payer.CountryCode;
                    // A stored payer may have no address yet, so one is created before the four
                    // address fields are written.
                    taxPayer.Address = taxPayer.Address ?? new Address();
                    taxPayer.Address.AddressLine1 = payer.Address1;
                    taxPayer.Address.AddressLine2 = payer.Address2;
                    taxPayer.Address.City = payer.City;
                    taxPayer.Address.LgaId = payer.LgaID;
                    // This is overwritten on every matched payer, so calling without an agent
                    // reference clears any stored one.
                    taxPayer.TaxAgentReferenceNumber = taxAgentReferenceNumber;

                    // A blank photograph name leaves the stored biometric untouched; biometrics
                    // are replaced or created here, never removed.
                    if (payer.PhotographFileName.IsNotNullOrWhiteSpace())
                    {
                        if (taxPayer.TaxPayerBiometric != null)
                        {
                            taxPayer.TaxPayerBiometric.Photograph = payer.PhotographFileName;
                        }
                        else
                        {
                            taxPayer.TaxPayerBiometric = new TaxPayerBiometric
                            {
                                Photograph = payer.PhotographFileName,
                            };
                        }
                    }
                }
            }

            return taxPayers;
        }

        /// <summary>
        /// TaxPayerDto overload with the same match, update and insert flow as the pull-response
        /// version; only the field mapping differs.
        /// </summary>
        public static List<TaxPayer> RegiserOrUpdateTaxPayer(this CyveNoSuiteDataContext context, Merchant merchant, List<TaxPayerDto> payers, string createdBy = null, string taxAgentReferenceNumber = null)
        {
            List<TaxPayer> result = new List<TaxPayer>();
            var distinctPayerUtins = payers.Select(x => x.PayerUtin?.Trim()).Where(x => x.IsNotNullOrWhiteSpace()).Distinct();
            var existingPayers = context.TaxPayers.Where(x => x.MerchantId == merchant.MerchantId && distinctPayerUtins.Contains(x.PayerUtin));

            if (existingPayers.Any())
            {
                // In this overload the third parameter is taxAgentReferenceNumber, so the
                // positional argument lands there.
                UpdateToTaxPayers(existingPayers, payers, taxAgentReferenceNumber);
                result.AddRange(existingPayers);
            }

            var nonExistingPayers = payers.Where(x => !existingPayers.Select(y => y.PayerUtin).Contains(x.PayerUtin?.Trim())).ToList();

            if (nonExistingPayers.Any())
            {
                var mapResult = nonExistingPayers.MapToTaxPayers(merchant, createdBy);
                if (mapResult.Any())
                {
                    context.TaxPayers.AddRange(mapResult);
                    result.AddRange(mapResult);
                }
            }

            return result;
        }

        /// <summary>
        /// Differs from the pull-response mapping in several ways. Any non-blank reference number
        /// is kept without checking the merchant prefix, and PhoneNo is copied as a single value.
        /// No biometric, birth date, gender or marital status is set. The address also gets LGA and
        /// state names, all title-cased.
        /// </summary>
        public static List<TaxPayer> MapToTaxPayers(this List<TaxPayerDto> payers, Merchant merchant, string createdBy = null)
        {
            // A reference number is generated only for rows whose DTO number is null or
            // whitespace.
            return payers.Select(x => new { x, refNum = x.TaxPayerReferenceNumber.IsNullOrWhiteSpace() ? CyveNo.Core.Extensions.StringExtensions.GenerateTaxPayerReferenceNumber(merchant.MerchantCode) : x.TaxPayerReferenceNumber })
                .Select(a => new TaxPayer
                {
                    MerchantId = merchant.MerchantId,
                    TaxPayerReferenceNumber = a.refNum,
                    CourtesyTitle = a.x.CourtesyTitle?.ToTitleCase(),
                    PayerUtin = a.x.PayerUtin?.ToTitleCase(),
                    FirstName = a.x.FirstName?.ToTitleCase(),
                    LastName = a.x.LastName?.ToTitleCase(),
                    Othernames = a.x.Othernames?.ToTitleCase(),
                    Email = a.x.Email?.ToLower(),
                    PhoneNo = a.x.PhoneNo,
                    Occupation = a.x.Occupation?.ToUpper(),
                    RevenueOfficeId = a.x.RevenueOfficeId,
                    CountryCode = a.x.CountryCode,
                    IsActive = a.x.IsActive,
                    IsRegConfirmed = a.x.IsActive,
                    CreatedDate = DateTime.Now,
                    CreatedBy = createdBy ?? "N/A",
                    Address = new Address
                    {
                        AddressLine1 = a.x.AddressLine1?.ToTitleCase(),
                        AddressLine2 = a.x.AddressLine2?.ToTitleCase(),
                        City = a.x.City?.ToTitleCase(),
                        LgaId = a.x.LgaId,
                        LgaName = a.x.LgaName?.ToTitleCase(),
                        StateName = a.x.StateName?.ToTitleCase(),
                    },
                }).ToList();
        }

        /// <summary>
        /// Uses the same first-match rule on trimmed UTINs as the pull-response update. This
        /// version also sets RevenueOfficeId and the LGA and state names, leaves birth date, gender
        /// and marital status alone, and copies address text without title-casing.
        /// </summary>
        public static IQueryable<TaxPayer> UpdateToTaxPayers(IQueryable<TaxPayer> taxPayers, List<TaxPayerDto> payers, string taxAgentReferenceNumber = null)
        {
            foreach (var taxPayer in taxPayers)
            {
                var payer = payers.FirstOrDefault(x => x.PayerUtin?.Trim() == taxPayer.PayerUtin);

                if (payer != null)
                {
                    taxPayer.CourtesyTitle = payer.CourtesyTitle;
                    taxPayer.LastName = payer.LastName?.ToTitleCase();
                    taxPayer.FirstName = payer.FirstName?.ToTitleCase();
                    taxPayer.Othernames = payer.Othernames?.ToTitleCase();
                    taxPayer.Email = payer.Email?.ToLower();
                    taxPayer.PhoneNo = payer.PhoneNo;
                    taxPayer.Occupation = payer.Occupation;
                    taxPayer.RevenueOfficeId = payer.RevenueOfficeId;
                    taxPayer.CountryCode = payer.CountryCode;
                    taxPayer.Address = taxPayer.Address ?? new Address();
                    taxPayer.Address.AddressLine1 = payer.AddressLine1;
                    taxPayer.Address.AddressLine2 = payer.AddressLine2;
                    taxPayer.Address.City = payer.City;
                    taxPayer.Address.LgaId = payer.LgaId;
                    taxPayer.Address.LgaName = payer.LgaName;
                    taxPayer.Address.StateName = payer.StateName;
                    // As in the other update, a null argument clears the payer's stored agent
                    // reference.
                    taxPayer.TaxAgentReferenceNumber = taxAgentReferenceNumber;
                }
            }

            return taxPayers;
        }

        /// <summary>
        /// Agent counterpart of the payer flow. The trimmed TaxAgentTIN from each input is matched
        /// against the merchant's stored TaxAgentUtin values. Matches are passed to
        /// UpdateToTaxAgents and the rest are mapped and added. Agents with a blank TIN never match
        /// and are always inserted.
        /// </summary>
        public static List<TaxAgent> RegiserOrUpdateTaxAgent(this CyveNoSuiteDataContext context, Merchant merchant, List<RegistrationPullResponseAgent> agents, string createdBy = null)
        { 
            List<TaxAgent> result = new List<TaxAgent>();
            var distinctPayerUtins = agents.Select(x => x.TaxAgentTIN?.Trim()).Where(x => x.IsNotNullOrWhiteSpace()).Distinct();
            var existingAgents = context.TaxAgents.Where(x => x.MerchantId == merchant.MerchantId && distinctPayerUtins.Contains(x.TaxAgentUtin));

            if (existingAgents.Any())
            {
                UpdateToTaxAgents(existingAgents, agents);
                result.AddRange(existingAgents);
            }

            // The existing-agents query runs again for each input agent while the new ones are
            // picked out.
            var nonExistingAgents = agents.Where(x => !existingAgents.Select(y => y.TaxAgentUtin).Contains(x.TaxAgentTIN?.Trim())).ToList();

            if (nonExistingAgents.Any())
            {
                var mapResult = nonExistingAgents.MapToTaxAgents(merchant, createdBy);
                if (mapResult.Any())
                {
                    context.TaxAgents.AddRange(mapResult);
                    result.AddRange(mapResult);
                }
            }

            return result;
        }

        /// <summary>
        /// Every mapped agent gets a freshly generated reference number from the merchant code; no
        /// reference from the input is read. The remaining fields are copied one to one, with the
        /// licence, registration and business-type fields placed onto the entity's differently
        /// named columns.
        /// </summary>
        public static List<TaxAgent> MapToTaxAgents(this List<RegistrationPullResponseAgent> payers, Merchant merchant, string createdBy = null)
        {
            return payers.Select(x => new { x })
                .Select(a => new TaxAgent
                {
                    MerchantId = merchant.MerchantId,
                    TaxAgentUtin = a.x.TaxAgentTIN,
                    TaxAgentName = a.x.TaxAgentName,
                    TaxAgentAccountNumber = a.x.TaxAgentAccountNumber,
                    TaxAgentBankCode = a.x.TaxAgentBankCode,
                    TaxAgentCourtesyTitle = a.x.TaxAgentCourtesyTitle,
                    TaxAgentLastName = a.x.TaxAgentLastName,
                    TaxAgentFirstName = a.x.TaxAgentFirstName,
                    TaxAgentOtherNames = a.x.TaxAgentOtherNames,
                    TaxAgentGenderId = a.x.TaxAgentGenderID,
                    TaxAgentDateOfBirth = a.x.TaxAgentDateofBirth,
                    TaxAgentEmail = a.x.TaxAgentEmail,
                    TaxAgentPhoneNo = a.x.TaxAgentPhoneNo,
                    TaxAgentResidentialAddress = a.x.TaxAgentResidentialAddress,
                    TaxAgentResidentialCityID = a.x.TaxAgentResidentialCityID,
                    TaxAgentResidentialLGAID = a.x.TaxAgentResidentialLGAID,
                    TaxAgentResidentialStateID = a.x.TaxAgentResidentialStateID,
                    TaxAgentJTB_TIN = a.x.TaxAgentJTB_TIN,
                    TaxAgentNationalIdentityNumber = a.x.TaxAgentNationalIdentityNumber,
                    TaxAgentReferenceNo = CyveNo.Core.Extensions.StringExtensions.GenerateTaxAgentReferenceNumber(merchant.MerchantCode),
                    LicenseNumber = a.x.TaxAgentLicenceNo,
                    LicenceIssueDate = a.x.LicenceIssueDate,
                    LicenceEXpiryDate = a.x.LicenceExpirtyDate,
                    RegNo = a.x.BusinessRegistrationNo,
                    RegistrationDate = a.x.BusinessRegistrationDate,
                    TaxAgentBusinessSegment = a.x.BusinessType,
                    TaxAgentBusinessSegmentID = a.x.BusinessTypeID,
                }).ToList();
        }
    }
}
