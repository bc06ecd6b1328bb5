/*
 * Flattens persistence entities for tax payers, tax agents, assessments, employee returns,
 * payments, ledger entries, users and approvals into view models and DTOs. Almost every method
 * extends IQueryable and only composes a Select, or a GroupBy followed by a Select. Nothing runs
 * until the caller enumerates the result, and the query provider then translates each projection,
 * including reads through navigation properties, together with any filters applied before it.
 * Because the result is still IQueryable, Where, OrderBy or paging can be chained onto the
 * projected type. The single-entity and IEnumerable overloads instead run as ordinary C# over
 * objects already in memory. The methods share no state and can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Domain.ViewModel;

namespace CyveNo.Data.Entity
{
    /// <summary>
    /// A static extension class for all data related entities
    /// </summary>
    public static partial class DataExtensions
    {
        /// <summary>
        /// Maps the database entity taxPayers Collection to a Collection of TaxPayerViewModel
        /// </summary>
        /// <param name="taxPayers">The tax payers.</param>
        /// <returns>
        /// System.Linq.IQueryable&lt;CyveNo.Core.Domain.ViewModel.TaxPayerViewModel&gt;.
        /// </returns>
        public static IQueryable<TaxPayerViewModel> MapToPayerViewModels(this IQueryable<TaxPayer> taxPayers)
        {
            // Projects each payer into a list row. LastName and FirstName are trimmed, both on
            // their own and inside PayerName, but Othernames is not: LastName "Last ", FirstName "
            // First" and Othernames "Other" give PayerName "Last First Other". Reads such as
            // x.RegistrationChannel.RegChannelName and x.RevenueOffice.RevenueOfficeName are part
            // of the expression handed to the query provider, not C# member access. IsActiveStatus
            // is "Active" only when IsActive equals true, and any other value gives "Inactive".
            return taxPayers.Select(x => new TaxPayerViewModel()
            {
                TaxPayerReferenceNumber = x.TaxPayerReferenceNumber,
                CourtesyTitle = x.CourtesyTitle,
                LastName = x.LastName.Trim(),
                FirstName = x.FirstName.Trim(),
                Othernames = x.Othernames,
                PayerName = x.LastName.Trim() + " " + x.FirstName.Trim() + " " + x.Othernames,
                PayerUtin = x.PayerUtin,
                PhoneNo = x.PhoneNo,
                Email = x.Email,
                MerchantId = x.MerchantId,
                DateOfBirth = x.DateOfBirth,
                CountryCode = x.CountryCode,
                IsActive = x.IsActive,
                IsActiveStatus = x.IsActive == true ? "Active" : "Inactive",
                RegMode = x.RegMode,
                RegChannelName = x.RegistrationChannel.RegChannelName,
                RevenueOfficeId = x.RevenueOfficeId,
                RevenueOfficeCode = x.RevenueOffice.RevenueOfficeCode,
                RevenueOfficeName = x.RevenueOffice.RevenueOfficeName,
                TaxAgentReferenceNumber = x.TaxAgentReferenceNumber,
                EmployerAddress = x.EmployerAddress,
                EmployerName = x.EmployerName,
                CreatedDate = x.CreatedDate,
                JtbUtin = x.JtbUtin,
                IsRegConfirmed = x.IsRegConfirmed,
                StateOfOrigin = x.StateOfOrigin,
                AddressId = x.AddressId,
                PostalAddress = x.PostalAddress
            });
        }

        /// <summary>
        /// Maps the database entity taxPayers Collection to a Collection of TaxPayerViewModel with full details
        /// </summary>
        /// <param name="taxPayers">The tax payers.</param>
        /// <returns>
        /// System.Linq.IQueryable&lt;CyveNo.Core.Domain.ViewModel.TaxPayerViewModel&gt;.
        /// </returns>
        public static IQueryable<TaxPayerViewModel> MapToPayerViewModelsFull(this IQueryable<TaxPayer> taxPayers)
        {
            // Builds the same row as MapToPayerViewModels, adding marital status, occupation,
            // nationality from the related Country, the tax agent's name and UTIN, the biometric
            // Photograph and Signature, and a one-line PayerAddress. Names are not trimmed here,
            // so spaces around LastName or FirstName carry into both the name fields and
            // PayerName. PayerAddress joins house number, both address lines, city, LGA name and
            // state name with single spaces: "12", "Line1", "Line2", "City", "Lga" and "State"
            // give "12 Line1 Line2 City Lga State". MapTaxAgentViewModelsFull builds
            // OrganisationAddress from the same six parts in the same order.
            return taxPayers.Select(x => new TaxPayerViewModel()
            {
                TaxPayerReferenceNumber = x.TaxPayerReferenceNumber,
                CourtesyTitle = x.CourtesyTitle,
                LastName = x.LastName,
                FirstName = x.FirstName,
                Othernames = x.Othernames,
                PayerName = x.LastName + " " + x.FirstName + " " + x.Othernames,
                PayerUtin = x.PayerUtin,
                PhoneNo = x.PhoneNo,
                Email = x.Email,
                MerchantId = x.MerchantId,
                DateOfBirth = x.DateOfBirth,
                CountryCode = x.CountryCode,
                MaritalStatusId = x.MaritalStatusId,
                MaritalStatusType = x.MaritalStatu.MaritalStatusType,
                Occupation = x.Occupation,
                Photograph = x.TaxPayerBiometric.Photograph,
                Nationality = x.Country.CountryName,
                IsActive = x.IsActive,
                IsActiveStatus = x.IsActive == true ? "Active" : "Inactive",
                RegMode = x.RegMode,
                RegChannelName = x.RegistrationChannel.RegChannelName,
                RevenueOfficeId = x.RevenueOfficeId,
                RevenueOfficeCode = x.RevenueOffice.RevenueOfficeCode,
                RevenueOfficeName = x.RevenueOffice.RevenueOfficeName,
                TaxAgentName = x.TaxAgent.TaxAgentName,
                TaxAgentReferenceNumber = x.TaxAgentReferenceNumber,
                TaxAgentUtin = x.TaxAgent.TaxAgentUtin,
                EmployerAddress = x.EmployerAddress,
                EmployerName = x.EmployerName,
                CreatedDate = x.CreatedDate,
                JtbUtin = x.JtbUtin,
                IsRegConfirmed = x.IsRegConfirmed,
                StateOfOrigin = x.StateOfOrigin,
                AddressId = x.AddressId,
                PostalAddress = x.PostalAddress,
                Signature = x.TaxPayerBiometric.Signature,
                PayerAddress = x.Address.HouseNo + " " + x.Address.AddressLine1 + " " + x.Address.AddressLine2 + " " + x.Address.City + " " + x.Address.LGA.LgaName + " " + x.Address.LGA.State.StateName
            });
        }

        /// <summary>
        /// Maps tax agents to list rows. Revenue office, registration channel, business type and
        /// business class names are resolved through navigation properties inside one
        /// provider-translated projection.
        /// </summary>
        public static IQueryable<TaxAgentViewModel> MapTaxAgentViewModels(this IQueryable<TaxAgent> taxAgents)
        {
            // Only TaxAgentName is trimmed. BusinessClassId and BusinessClassName come from the
            // agent's BusinessType, two hops away, not from a column on the agent. IsActive is
            // used directly as the condition, so true gives "Active" and false gives "Inactive".
            return taxAgents.Select(x => new TaxAgentViewModel()
            {
                TaxAgentName = x.TaxAgentName.Trim(),
                TaxAgentUtin = x.TaxAgentUtin,
                TaxAgentReferenceNumber = x.TaxAgentReferenceNumber,
                Email = x.Email,
                PhoneNo = x.PhoneNo,
                OfficeLandLine = x.OfficeLandLine,
                RevenueOfficeId = x.RevenueOfficeId,
                RevenueOfficeCode = x.RevenueOffice.RevenueOfficeCode,
                RevenueOfficeName = x.RevenueOffice.RevenueOfficeName,
                RegMode = x.RegMode,
                RegChannelName = x.RegistrationChannel.RegChannelName,
                RegistrationNo = x.RegistrationNo,
                RegistrationDate = x.RegistrationDate,
                BusinessTypeId = x.BusinessTypeId,
                BusinessTypeName = x.BusinessType.BusinessTypeName,
                BusinessClassId = x.BusinessType.BusinessClassId,
                BusinessClassName = x.BusinessType.BusinessTypeClass.BusinessClassName,
                IsActive = x.IsActive,
                IsActiveStatus = x.IsActive ? "Active" : "Inactive"
            });
        }

        /// <summary>
        /// Variant of MapTaxAgentViewModels that returns the same fields plus OrganisationAddress.
        /// </summary>
        public static IQueryable<TaxAgentViewModel> MapTaxAgentViewModelsFull(this IQueryable<TaxAgent> taxAgents)
        {
            // Every field up to IsActiveStatus matches MapTaxAgentViewModels exactly, so a field
            // added to one list is not seen in the other unless it is added there too.
            // OrganisationAddress joins HouseNo, AddressLine1, AddressLine2, City, the LGA name
            // and the state name with single spaces. For example, "12", "Line1", "Line2", "City",
            // "Lga" and "State" become "12 Line1 Line2 City Lga State".
            return taxAgents.Select(x => new TaxAgentViewModel()
            {
                TaxAgentName = x.TaxAgentName.Trim(),
                TaxAgentUtin = x.TaxAgentUtin,
                TaxAgentReferenceNumber = x.TaxAgentReferenceNumber,
                Email = x.Email,
                PhoneNo = x.PhoneNo,
                OfficeLandLine = x.OfficeLandLine,
                RevenueOfficeId = x.RevenueOfficeId,
                RevenueOfficeCode = x.RevenueOffice.RevenueOfficeCode,
                RevenueOfficeName = x.RevenueOffice.RevenueOfficeName,
                RegMode = x.RegMode,
                RegChannelName = x.RegistrationChannel.RegChannelName,
                RegistrationNo = x.RegistrationNo,
                RegistrationDate = x.RegistrationDate,
                BusinessTypeId = x.BusinessTypeId,
                BusinessTypeName = x.BusinessType.BusinessTypeName,
                BusinessClassId = x.BusinessType.BusinessClassId,
                BusinessClassName = x.BusinessType.BusinessTypeClass.BusinessClassName,
                IsActive = x.IsActive,
                IsActiveStatus = x.IsActive ? "Active" : "Inactive",
                OrganisationAddress = x.Address.HouseNo + " " + x.Address.AddressLine1 + " " + x.Address.AddressLine2 + " " + x.Address.City + " " + x.Address.LGA.LgaName + " " + x.Address.LGA.State.StateName
            });
        }

        /// <summary>
        /// Maps to assessment view models.
        /// </summary>
        /// <param name="assessments">The assessments.</param>
        /// <param name="transType">Type of the trans.</param>
        /// <returns>
        /// System.Linq.IQueryable&lt;CyveNo.Core.Domain.ViewModel.AssessmentViewModel&gt;.
        /// </returns>
        public static IQueryable<AssessmentViewModel> MapToAssessmentViewModels(this IQueryable<Assessment> assessments, AssessmentValidationTranStatus transType = AssessmentValidationTranStatus.None)
        {
            // Held in a local so the lambda below captures it. It is compared with
            // AssessmentDetail.UserRoleType, and only when transType is not None.
            int authorizerRoleId = 4;
            // Builds one row per assessment, copying the payer's title, UTIN and name from the
            // related TaxPayer. TransType is not read from the entity; every row gets the caller's
            // transType. IsEmployed is true when the payer has any TaxAgentReferenceNumber.
            // IsDisapproved is IsDeleted and not IsValid: IsDeleted true with IsValid false gives
            // true, while IsDeleted true with IsValid true gives false. Comments comes from the
            // first detail with ItemStatus false. For any transType other than None, that detail
            // must also have UserRoleType equal to authorizerRoleId. BusinessName is the first
            // business item's name, with no ordering applied.
            return assessments.Select(x => new AssessmentViewModel()
            {
                AssessmentId = x.AssessmentId,
                AssessmentYear = x.AssessmentYear,
                AssessmentCount = x.AssessmentCount,
                AssessmentDate = x.AssessmentDate,
                AssessmentNo = x.AssessmentNo,
                TaxPayerReferenceNumber = x.TaxPayerReferenceNumber,
                CourtesyTitle = x.TaxPayer.CourtesyTitle,
                PayerUtin = x.TaxPayer.PayerUtin,
                PayerName = x.TaxPayer.LastName + " " + x.TaxPayer.FirstName + " " + x.TaxPayer.Othernames,
                MerchantId = x.MerchantId,
                Months = x.Months,
                PeriodId = x.PeriodID,
                TransactionId = x.TransactionId,
                GrossIncomeSelf = x.GrossIncomeSelf,
                GrossIncomeEmployer = x.GrossIncomeEmployer,
                GrossIncome = x.GrossIncome,
                TotalReliefs = x.TotalReliefs,
                TotalDeductions = x.TotalDeductions,
                TaxableIncome = x.TaxableIncome,
                TaxCredit = x.TaxCredit,
                TaxPayable = x.TaxPayable,
                TaxPaid = x.TaxPaid,
                NetPayable = x.NetPayable,
                PaymentReceipt = x.PaymentReceipt,
                RegMode = x.RegMode,
                IsValid = x.IsValid,
                CreatedDate = x.CreatedDate,
                CreatedBy = x.CreatedBy,
                TransType = transType,
                IsValidated = x.IsValidated,
                IsApproved = x.IsApproved,
                RevenueOfficeId = x.RevenueOfficeId,
                RevenueOfficeName = x.RevenueOffice.RevenueOfficeName,
                IncomeSourceDefinition = x.IncomeSourceClassification.IncomeSourceDefinition,
                IsEmployed = x.TaxPayer.TaxAgentReferenceNumber != null,
                IsDisapproved = x.IsDeleted && !x.IsValid,
                Comments = transType == AssessmentValidationTranStatus.None ? x.AssessmentDetails.FirstOrDefault(y => !y.ItemStatus).Comments : x.AssessmentDetails.FirstOrDefault(y => y.ItemStatus == false && y.UserRoleType == authorizerRoleId).Comments,
                BusinessName = x.PayerReturnsBusinessItems.FirstOrDefault().BusinessName,
                EncodedAssessmentNo = ""
            });
        }

        /// <summary>
        /// In-memory counterpart of MapToAssessmentViewModels for one loaded Assessment. TaxPayer,
        /// RevenueOffice and IncomeSourceClassification are dereferenced without null checks, so
        /// each must be loaded. AssessmentDetails must be non-null when transType is None. Unlike
        /// the queryable version, it does not set GrossIncomeSelf, GrossIncomeEmployer or
        /// BusinessName. For any other transType, Comments stays null instead of being filtered by
        /// role.
        /// </summary>
        public static AssessmentViewModel MapToAssessmentViewModel(this Assessment assessments, AssessmentValidationTranStatus transType = AssessmentValidationTranStatus.None)
        {
            // PayerName uses C# concatenation here, where a null part becomes empty: LastName
            // "Last", FirstName "First" and a null Othernames give "Last First " with a trailing
            // space. The ?. after FirstOrDefault yields null Comments, instead of throwing, when
            // no detail has ItemStatus false.
            var assessment = new AssessmentViewModel()
            {
                AssessmentId = assessments.AssessmentId,
                AssessmentYear = assessments.AssessmentYear,
                AssessmentCount = assessments.AssessmentCount,
                AssessmentDate = assessments.AssessmentDate,
                AssessmentNo = assessments.AssessmentNo,
                TaxPayerReferenceNumber = assessments.TaxPayerReferenceNumber,
                CourtesyTitle = assessments.TaxPayer.CourtesyTitle,
                PayerUtin = assessments.TaxPayer.PayerUtin,
                PayerName = assessments.TaxPayer.LastName + " " + assessments.TaxPayer.FirstName + " " + assessments.TaxPayer.Othernames,
                MerchantId = assessments.MerchantId,
                Months = assessments.Months,
                PeriodId = assessments.PeriodID,
                TransactionId = assessments.TransactionId,

                GrossIncome = assessments.GrossIncome,
                TotalReliefs = assessments.TotalReliefs,
                TotalDeductions = assessments.TotalDeductions,
                TaxableIncome = assessments.TaxableIncome,
                TaxCredit = assessments.TaxCredit,
                TaxPayable = assessments.TaxPayable,
                TaxPaid = assessments.TaxPaid,
                NetPayable = assessments.NetPayable,
                PaymentReceipt = assessments.PaymentReceipt,
                RegMode = assessments.RegMode,
                IsValid = assessments.IsValid,
                CreatedDate = assessments.CreatedDate,
                CreatedBy = assessments.CreatedBy,
                TransType = transType,
                IsValidated = assessments.IsValidated,
                IsApproved = assessments.IsApproved,
                RevenueOfficeId = assessments.RevenueOfficeId,
                RevenueOfficeName = assessments.RevenueOffice.RevenueOfficeName,
                IncomeSourceDefinition = assessments.IncomeSourceClassification.IncomeSourceDefinition,
                IsEmployed = assessments.TaxPayer.TaxAgentReferenceNumber != null,
                IsDisapproved = assessments.IsDeleted && !assessments.IsValid,
                Comments = transType == AssessmentValidationTranStatus.None ? assessments.AssessmentDetails.FirstOrDefault(y => !y.ItemStatus)?.Comments : null,
                EncodedAssessmentNo = ""

            };

            return assessment;
        }

        /// <summary>
        /// List projection that also builds a notice link and employer fields. assessmentNoticeUrl
        /// is used as a prefix with no separator inserted, so prefix "notice/" and AssessmentNo
        /// "A1" give "notice/A1". Any slash or query marker must already end the prefix.
        /// </summary>
        public static IQueryable<AssessmentViewModel> MapToAssessmentListViewModels(this IQueryable<Assessment> assessments, string assessmentNoticeUrl, AssessmentValidationTranStatus transType = AssessmentValidationTranStatus.None)
        {
            // Shared fields follow MapToAssessmentViewModels, except that GrossIncomeSelf,
            // GrossIncomeEmployer and BusinessName are not set and Comments is null for any
            // transType other than None. OrganisationName and OfficeName are filled only when the
            // payer has a TaxAgentReferenceNumber; otherwise both are empty strings. OfficeName is
            // read from the payer's own RevenueOffice, not from the agent.
            return assessments.Select(x => new AssessmentViewModel()
            {
                AssessmentId = x.AssessmentId,
                AssessmentYear = x.AssessmentYear,
                AssessmentCount = x.AssessmentCount,
                AssessmentDate = x.AssessmentDate,
                AssessmentNo = x.AssessmentNo,
                TaxPayerReferenceNumber = x.TaxPayerReferenceNumber,
                CourtesyTitle = x.TaxPayer.CourtesyTitle,
                PayerUtin = x.TaxPayer.PayerUtin,
                PayerName = x.TaxPayer.LastName + " " + x.TaxPayer.FirstName + " " + x.TaxPayer.Othernames,
                MerchantId = x.MerchantId,
                Months = x.Months,
                PeriodId = x.PeriodID,
                TransactionId = x.TransactionId,

                GrossIncome = x.GrossIncome,
                TotalReliefs = x.TotalReliefs,
                TotalDeductions = x.TotalDeductions,
                TaxableIncome = x.TaxableIncome,
                TaxCredit = x.TaxCredit,
                TaxPayable = x.TaxPayable,
                TaxPaid = x.TaxPaid,
                NetPayable = x.NetPayable,
                PaymentReceipt = x.PaymentReceipt,
                RegMode = x.RegMode,
                IsValid = x.IsValid,
                CreatedDate = x.CreatedDate,
                CreatedBy = x.CreatedBy,
                TransType = transType,
                IsValidated = x.IsValidated,
                IsApproved = x.IsApproved,
                RevenueOfficeId = x.RevenueOfficeId,
                RevenueOfficeName = x.RevenueOffice.RevenueOfficeName,
                IncomeSourceDefinition = x.IncomeSourceClassification.IncomeSourceDefinition,
                IsEmployed = x.TaxPayer.TaxAgentReferenceNumber != null,
                IsDisapproved = x.IsDeleted && !x.IsValid,
                Comments = transType == AssessmentValidationTranStatus.None ? x.AssessmentDetails.FirstOrDefault(y => !y.ItemStatus).Comments : null,
                AssessmentNoticeUrl = $"{assessmentNoticeUrl}{x.AssessmentNo}",
                OrganisationName = x.TaxPayer.TaxAgentReferenceNumber != null ? x.TaxPayer.TaxAgent.TaxAgentName : "",
                OfficeName = x.TaxPayer.TaxAgentReferenceNumber != null ? x.TaxPayer.RevenueOffice.RevenueOfficeName : "",
            });
        }

        /// <summary>
        /// Summarises employee annual returns into one row per merchant, agent reference, agent
        /// UTIN, agent name, period and year. Each row carries the number of returns and the totals
        /// of the amount fields.
        /// </summary>
        public static IQueryable<TaxAgentAnnualReturnSummaryViewModel> MapToTaxAgentAnnualReturnSummaryViewModels(this IQueryable<EmployeeAnnualReturn> returns)
        {
            // PeriodID is cast to int inside the key, so the key's PeriodId, and the view model's,
            // is an int. Example: three returns for the same agent, period and year with
            // GrossIncome 100, 200 and 300 give one row with RecordCount 3 and GrossIncome 600.
            // The other totals are summed the same way per group.
            return returns.GroupBy(a => new { a.MerchantId, a.TaxAgentReferenceNumber, a.TaxAgent.TaxAgentUtin, a.TaxAgent.TaxAgentName, PeriodId = (int)a.PeriodID, a.Year })
            .Select(grp => new TaxAgentAnnualReturnSummaryViewModel
            {
                MerchantId = grp.Key.MerchantId,
                TaxAgentReferenceNumber = grp.Key.TaxAgentReferenceNumber,
                TaxAgentName = grp.Key.TaxAgentName,
                TaxAgentUtin = grp.Key.TaxAgentUtin,
                PeriodId = grp.Key.PeriodId,
                Year = grp.Key.Year,
                RecordCount = grp.Count(),
                GrossIncome = grp.Sum(x => x.GrossIncome),
                TotalDeductions = grp.Sum(x => x.TotalDeductions),
                Reliefs = grp.Sum(x => x.Reliefs),
                TaxDeducted = grp.Sum(x => x.TaxDeducted),
                TaxPayable = grp.Sum(x => x.TaxPayable)
            });
        }

        /// <summary>
        /// Same summary as MapToTaxAgentAnnualReturnSummaryViewModels, but also split by CreatedBy,
        /// so each creator gets a separate row for the same agent, period and year.
        /// </summary>
        public static IQueryable<TaxAgentAnnualReturnSummaryViewModel> MapToTaxAgentAnnualReturnSummaryViewModelsPage(this IQueryable<EmployeeAnnualReturn> returns)
        {
            // Adding CreatedBy to the key changes the counts. Of three matching returns, two
            // created by one user and one by another give two rows, with RecordCount 2 and 1,
            // instead of a single row with 3. CreatedBy is then copied from the key.
            return returns.GroupBy(a => new { a.MerchantId, a.TaxAgentReferenceNumber, a.TaxAgent.TaxAgentUtin, a.TaxAgent.TaxAgentName, PeriodId = (int)a.PeriodID, a.Year, a.CreatedBy })
            .Select(grp => new TaxAgentAnnualReturnSummaryViewModel
            {
                MerchantId = grp.Key.MerchantId,
                TaxAgentReferenceNumber = grp.Key.TaxAgentReferenceNumber,
                TaxAgentName = grp.Key.TaxAgentName,
                TaxAgentUtin = grp.Key.TaxAgentUtin,
                PeriodId = grp.Key.PeriodId,
                Year = grp.Key.Year,
                RecordCount = grp.Count(),
                GrossIncome = grp.Sum(x => x.GrossIncome),
                TotalDeductions = grp.Sum(x => x.TotalDeductions),
                Reliefs = grp.Sum(x => x.Reliefs),
                TaxDeducted = grp.Sum(x => x.TaxDeducted),
                TaxPayable = grp.Sum(x => x.TaxPayable),
                CreatedBy = grp.Key.CreatedBy
            });
        }

        /// <summary>
        /// Finest-grained summary: the key adds CreatedDate, CreatedBy and BatchId, giving one row
        /// per batch, creator and creation moment.
        /// </summary>
        public static IQueryable<TaxAgentAnnualReturnSummaryViewModel> MapToTaxAgentAnnualReturnSummaryViewModelsWithCreatedDate(this IQueryable<EmployeeAnnualReturn> returns)
        {
            // CreatedDate is in the key, so returns in the same batch by the same user merge only
            // when their CreatedDate values are exactly equal. Each distinct value becomes its own
            // row. BatchId and CreatedDate are copied into the row so the caller can tell these
            // rows apart.
            return returns.GroupBy(a => new { a.MerchantId, a.TaxAgentReferenceNumber, a.TaxAgent.TaxAgentUtin, a.TaxAgent.TaxAgentName, PeriodId = (int)a.PeriodID, a.Year, a.CreatedDate, a.CreatedBy, a.BatchId })
            .Select(grp => new TaxAgentAnnualReturnSummaryViewModel
            {
                MerchantId = grp.Key.MerchantId,
                TaxAgentReferenceNumber = grp.Key.TaxAgentReferenceNumber,
                BatchId = grp.Key.BatchId,
                TaxAgentName = grp.Key.TaxAgentName,
                TaxAgentUtin = grp.Key.TaxAgentUtin,
                PeriodId = grp.Key.PeriodId,
                Year = grp.Key.Year,
                RecordCount = grp.Count(),
                GrossIncome = grp.Sum(x => x.GrossIncome),
                TotalDeductions = grp.Sum(x => x.TotalDeductions),
                Reliefs = grp.Sum(x => x.Reliefs),
                TaxDeducted = grp.Sum(x => x.TaxDeducted),
                TaxPayable = grp.Sum(x => x.TaxPayable),
                CreatedDate = grp.Key.CreatedDate,
                CreatedBy = grp.Key.CreatedBy
            });
        }

        /// <summary>
        /// Flattens each employee annual return into a detail row without grouping.
        /// </summary>
        public static IQueryable<TaxAgentAnnualReturnDetailsViewModel> MapToTaxAgentAnnualReturnDetailsViewModels(this IQueryable<EmployeeAnnualReturn> returns)
        {
            // PayerName is Surname and Othernames joined by one space; for example, "Last" and
            // "First Other" give "Last First Other". Months is copied, but MonthId and MonthName
            // are not set here; the monthly details mapping fills those instead.
            return returns.Select(x => new TaxAgentAnnualReturnDetailsViewModel()
            {
                EmployeeReturnsId = x.EmployeeReturnsId,
                Surname = x.Surname,
                Othernames = x.Othernames,
                PayerName = x.Surname + " " + x.Othernames,
                Utin = x.Utin,
                TaxPayerReferenceNumber = x.TaxPayerReferenceNumber,
                TaxAgentReferenceNumber = x.TaxAgentReferenceNumber,
                StaffId = x.StaffId,
                PeriodId = x.PeriodID,
                Year = x.Year,
                Months = x.Months,
                GrossIncome = x.GrossIncome,
                Reliefs = x.Reliefs,
                TotalDeductions = x.TotalDeductions,
                TaxDeducted = x.TaxDeducted,
                TaxPayable = x.TaxPayable,
                NetTax = x.NetTax,

            });
        }

        /// <summary>
        /// Monthly counterpart of the annual summary. It reuses
        /// TaxAgentAnnualReturnSummaryViewModel and adds MonthId and MonthName.
        /// </summary>
        public static IQueryable<TaxAgentAnnualReturnSummaryViewModel> MapToTaxAgentMonthlyReturnSummaryViewModels(this IQueryable<EmployeeMonthlyReturn> returns)
        {
            // The key extends the annual summary key with MonthId and the related month's
            // MonthName, so each month of a period and year gets its own row. For example, twelve
            // monthly returns for one agent spread over twelve months give twelve rows with
            // RecordCount 1 each, while the annual summary of the same data would give one row
            // with 12.
            return returns.GroupBy(a => new { a.MerchantId, a.TaxAgentReferenceNumber, a.TaxAgent.TaxAgentUtin, a.TaxAgent.TaxAgentName, PeriodId = (int)a.PeriodID, a.Year, a.MonthId, a.Month.MonthName })
            .Select(grp => new TaxAgentAnnualReturnSummaryViewModel
            {
                MerchantId = grp.Key.MerchantId,
                TaxAgentReferenceNumber = grp.Key.TaxAgentReferenceNumber,
                TaxAgentName = grp.Key.TaxAgentName,
                TaxAgentUtin = grp.Key.TaxAgentUtin,
                PeriodId = grp.Key.PeriodId,
                Year = grp.Key.Year,
                MonthId = grp.Key.MonthId,
                MonthName = grp.Key.MonthName,
                RecordCount = grp.Count(),
                GrossIncome = grp.Sum(x => x.GrossIncome),
                TotalDeductions = grp.Sum(x => x.TotalDeductions),
                Reliefs = grp.Sum(x => x.Reliefs),
                TaxDeducted = grp.Sum(x => x.TaxDeducted),
                TaxPayable = grp.Sum(x => x.TaxPayable)
            });
        }

        /// <summary>
        /// Maps monthly returns into the same TaxAgentAnnualReturnDetailsViewModel that the annual
        /// details use.
        /// </summary>
        public static IQueryable<TaxAgentAnnualReturnDetailsViewModel> MapToTaxAgentMonthlyReturnDetailsViewModels(this IQueryable<EmployeeMonthlyReturn> returns)
        {
            // MonthlyReturnsId goes into EmployeeReturnsId, so the id in the result belongs to the
            // monthly table, not to an annual return. MonthName is read through the Month
            // navigation, and Months is not set.
            return returns.Select(x => new TaxAgentAnnualReturnDetailsViewModel()
            {
                EmployeeReturnsId = x.MonthlyReturnsId,
                Surname = x.Surname,
                Othernames = x.Othernames,
                PayerName = x.Surname + " " + x.Othernames,
                Utin = x.Utin,
                TaxPayerReferenceNumber = x.TaxPayerReferenceNumber,
                TaxAgentReferenceNumber = x.TaxAgentReferenceNumber,
                StaffId = x.StaffId,
                PeriodId = x.PeriodID,
                Year = x.Year,
                MonthId = x.MonthId,
                MonthName = x.Month.MonthName,
                GrossIncome = x.GrossIncome,
                Reliefs = x.Reliefs,
                TotalDeductions = x.TotalDeductions,
                TaxDeducted = x.TaxDeducted,
                TaxPayable = x.TaxPayable,
                NetTax = x.NetTax,
            });
        }

        /// <summary>
        /// Maps to payment norm dto.
        /// </summary>
        /// <param name="payments">The payments.</param>
        /// <returns>
        /// System.Linq.IQueryable&lt;CyveNo.Core.Domain.Dto.PaymentNormDto&gt;.
        /// </returns>
        public static IQueryable<PaymentNormDto> MapToPaymentNormDto(this IQueryable<PaymentNormalisation> payments)
        {
            // Renames several columns on the way out: PayerUtin becomes Utin,
            // TaxPayerReferenceNumber becomes ReferenceNumber and PayerName becomes Name. The
            // explicit cast makes AmountRemaining a decimal in the DTO, while AmountUsed is copied
            // as declared.
            return payments.Select(x => new PaymentNormDto()
            {
                MerchantId = x.MerchantId,
                PaymentReferenceNumber = x.PaymentReferenceNumber,
                PaymentDate = x.PaymentDate,
                Utin = x.PayerUtin,
                Amount = x.Amount,
                AmountUsed = x.AmountUsed,
                AmountRemaining = (decimal)x.AmountRemaining,
                ReferenceNumber = x.TaxPayerReferenceNumber,
                ReceiptNo = x.ReceiptNo,
                RevenueCode = x.RevenueCode,
                RevenueName = x.RevenueName,
                Name = x.PayerName,
                PaymentId = x.PaymentId
            });
        }

        /// <summary>
        /// Maps to tax clearance application view models.
        /// </summary>
        /// <param name="tccApplications">The TCC applications.</param>
        /// <returns>
        /// System.Linq.IQueryable&lt;CyveNo.Core.Domain.ViewModel.TaxClearanceApplicationViewModel&gt;.
        /// </returns>
        public static IQueryable<TaxClearanceApplicationViewModel> MapToTaxClearanceApplicationViewModels(this IQueryable<TccApplication> tccApplications)
        {
            // Column-for-column copy of each TCC application. PayerName and PayerUtin come from
            // the application row itself, not from the related payer, and PeriodID is exposed as
            // PeriodId.
            return tccApplications.Select(x => new TaxClearanceApplicationViewModel()
            {
                TccApplicationId = x.TccApplicationId,
                ApplicationNo = x.ApplicationNo,
                ApplicationDate = x.ApplicationDate,
                PayerName = x.PayerName,
                MerchantId = x.MerchantId,
                TaxPayerReferenceNumber = x.TaxPayerReferenceNumber,
                PayerUtin = x.PayerUtin,
                PeriodId = x.PeriodID,
                TccNo = x.TccNo,
                RequestedBy = x.RequestedBy,
                ApprovedComments = x.ApprovedComments,
                ApprovedBy = x.ApprovedBy,
                IsApproved = x.IsApproved,
                ApprovedDate = x.ApprovedDate,
                TaxYear = x.TaxYear
            });
        }

        /// <summary>
        /// Reduced assessment projection for listing a payer's assessments.
        /// </summary>
        public static IQueryable<PayerAssessmentDetails> MapToPayerAssessmentDetails(this IQueryable<Assessment> assessments)
        {
            // AssessmentAmount is taken from TaxPayable and TaxYear from AssessmentYear, and no
            // related tables are read.
            return assessments.Select(x => new PayerAssessmentDetails()
            {
                AssessmentId = x.AssessmentId,
                AssessmentNo = x.AssessmentNo,
                AssessmentAmount = x.TaxPayable,
                TaxYear = x.AssessmentYear,
                GrossIncome = x.GrossIncome,
                PaymentReceipt = x.PaymentReceipt,
                TaxPayerReferenceNumber = x.TaxPayerReferenceNumber
            });
        }

        /// <summary>
        /// Builds display rows for assessments awaiting action. isValidation picks which pending
        /// stage ActionStatus reports, and userId is checked against the users recorded on each
        /// assessment's details.
        /// </summary>
        public static IQueryable<AssessmentDisplayView> MapToAssessmentDisplayViews(this IQueryable<Assessment> assessments, bool isValidation, long userId)
        {
            // With isValidation true, ActionStatus is true while IsValidated is still null. With
            // isValidation false, it is true only when IsValidated is true and IsApproved is null:
            // IsValidated true with IsApproved null gives true, but IsApproved false gives false.
            // UserActionStatus is true when no AssessmentDetail has UserId equal to userId,
            // including an assessment with no details, since All over an empty set is true.
            // TotalIncome falls back to GrossIncome when TotalIncome is null.
            return assessments.Select(x => new AssessmentDisplayView()
            {
                AssessmentId = x.AssessmentId,
                AssessmentNo = x.AssessmentNo,
                AssessmentAmount = x.TaxPayable,
                TaxYear = x.AssessmentYear,
                GrossIncome = x.GrossIncome,
                PaymentReceipt = x.PaymentReceipt,
                PeriodId = x.PeriodID,
                TransactionId = x.TransactionId,
                IncomeSourceClassify = x.IncomeSourceClassifyId,
                IncomeSourceClassifyName = x.IncomeSourceClassification.IncomeSourceClassifyName,

                ActionStatus = isValidation ? x.IsValidated == null : (x.IsValidated == true && x.IsApproved == null),
                UserActionStatus = x.AssessmentDetails.All(y => y.UserId != userId),

                TaxPayerReferenceNumber = x.TaxPayerReferenceNumber,
                TotalIncome = x.TotalIncome == null ? x.GrossIncome : x.TotalIncome
            }

           );
        }

        /// <summary>
        /// Queryable notice projection that copies the assessment figures and payer identity. It
        /// leaves the income breakdown, BusinessName and PayerAddress unset; the single-entity
        /// overload fills those.
        /// </summary>
        public static IQueryable<AssessmentNoticeDto> MapToAssessmentNoticeDto(this IQueryable<Assessment> assessments)
        {
            // PayerName joins the related TaxPayer's LastName, FirstName and Othernames without
            // trimming. IsEmployed is true whenever the payer has a TaxAgentReferenceNumber.
            return assessments.Select(x => new AssessmentNoticeDto()
            {
                AssessmentId = x.AssessmentId,
                AssessmentYear = x.AssessmentYear,
                AssessmentCount = x.AssessmentCount,
                AssessmentDate = x.AssessmentDate,
                AssessmentNo = x.AssessmentNo,
                TaxPayerReferenceNumber = x.TaxPayerReferenceNumber,
                PayerUtin = x.TaxPayer.PayerUtin,
                PayerName = x.TaxPayer.LastName + " " + x.TaxPayer.FirstName + " " + x.TaxPayer.Othernames,
                MerchantId = x.MerchantId,
                Months = x.Months,
                PeriodId = x.PeriodID,
                TransactionId = x.TransactionId,

                GrossIncome = x.GrossIncome,
                TotalReliefs = x.TotalReliefs,
                TotalDeductions = x.TotalDeductions,
                TaxableIncome = x.TaxableIncome,
                TaxCredit = x.TaxCredit,
                TaxPayable = x.TaxPayable,
                TaxPaid = x.TaxPaid,
                NetPayable = x.NetPayable,
                PaymentReceipt = x.PaymentReceipt,
                RegMode = x.RegMode,
                IsValid = x.IsValid,
                CreatedDate = x.CreatedDate,
                CreatedBy = x.CreatedBy,
                IsValidated = x.IsValidated,
                IsApproved = x.IsApproved,
                RevenueOfficeId = x.RevenueOfficeId,
                IsEmployed = x.TaxPayer.TaxAgentReferenceNumber != null,
            });
        }

        /// <summary>
        /// Builds a full notice in memory for one loaded Assessment. TaxPayer is dereferenced
        /// directly, so it must be loaded and non-null. Every PayerReturns collection must be
        /// non-null, because Sum, First and FirstOrDefault are called on them. Address, LGA, State
        /// and TaxAgent are reached through ?., so those may be missing.
        /// </summary>
        public static AssessmentNoticeDto MapToAssessmentNoticeDto(this Assessment assessment)
        {
            var x = assessment;
            // BusinessIncome, NonTaxableIncome, IncomeWithTaxDeducted and OtherIncome are sums
            // over their item collections and are zero when a collection is empty.
            // EmploymentIncome has three outcomes. With no employment items, it is GrossIncome for
            // a payer with a TaxAgentReferenceNumber and zero otherwise. With items, it sums the
            // detail amounts of the first item only, so item A with details 100 and 50 plus item B
            // with 70 gives 150. BusinessName is the first business item's name for a payer
            // without an agent reference, and the agent's name otherwise.
            var dto = new AssessmentNoticeDto()
            {
                AssessmentId = x.AssessmentId,
                AssessmentYear = x.AssessmentYear,
                AssessmentCount = x.AssessmentCount,
                AssessmentDate = x.AssessmentDate,
                AssessmentNo = x.AssessmentNo,
                TaxPayerReferenceNumber = x.TaxPayerReferenceNumber,
                PayerUtin = x.TaxPayer.PayerUtin,
                PayerName = x.TaxPayer.LastName + " " + x.TaxPayer.FirstName + " " + x.TaxPayer.Othernames,
                MerchantId = x.MerchantId,
                Months = x.Months,
                PeriodId = x.PeriodID,
                TransactionId = x.TransactionId,

                GrossIncome = x.GrossIncome,
                TotalReliefs = x.TotalReliefs,
                TotalDeductions = x.TotalDeductions,
                TaxableIncome = x.TaxableIncome,
                TaxCredit = x.TaxCredit,
                TaxPayable = x.TaxPayable,
                TaxPaid = x.TaxPaid,
                NetPayable = x.NetPayable,
                PaymentReceipt = x.PaymentReceipt,
                RegMode = x.RegMode,
                IsValid = x.IsValid,
                CreatedDate = x.CreatedDate,
                CreatedBy = x.CreatedBy,
                IsValidated = x.IsValidated,
                IsApproved = x.IsApproved,
                RevenueOfficeId = x.RevenueOfficeId,

                BusinessIncome = x.PayerReturnsBusinessItems.Sum(y => y.NetProfit),
                EmploymentIncome = x.PayerReturnsEmploymentItems.FirstOrDefault() == null
                    ? x.TaxPayer.TaxAgentReferenceNumber != null ? x.GrossIncome : decimal.Zero
                    : x.PayerReturnsEmploymentItems.First().PayerReturnsEmploymentItemDetails.Sum(y => y.Amount),
                NonTaxableIncome = x.PayerReturnsNonTaxableIncomeItems.Sum(y => y.Amount),
                IncomeWithTaxDeducted = x.PayerReturnsIncomeWithDeductionItems.Sum(y => y.GrossAmount),
                OtherIncome = x.PayerReturnsOtherIncomeItems.Sum(y => y.Amount),
                BusinessName = x.TaxPayer.TaxAgentReferenceNumber == null
                    ? x.PayerReturnsBusinessItems.FirstOrDefault()?.BusinessName
                    : x.TaxPayer.TaxAgent?.TaxAgentName,
                PayerAddress = x.TaxPayer.Address?.HouseNo + " " + x.TaxPayer.Address?.AddressLine1 + " " + x.TaxPayer.Address?.AddressLine2 + " " + x.TaxPayer.Address?.City + " " + x.TaxPayer.Address?.LGA?.LgaName + " " + x.TaxPayer.Address?.LGA?.State?.StateName,
                IsEmployed = x.TaxPayer.TaxAgentReferenceNumber != null
            };

            // PayerAddress in the returned dto is never null, because it joins six parts with
            // single spaces and C# turns null parts into empty text. A payer without an Address
            // therefore yields five spaces.
            return dto;
        }

        /// <summary>
        /// Copies general-ledger rows one to one into TaxHistoryAccountDetails, keeping Debit,
        /// Credit and Balance as stored.
        /// </summary>
        public static IQueryable<TaxHistoryAccountDetails> MapToTaxHistoryAccountDetails(this IQueryable<GeneralLedger> ledgers)
        {
            return ledgers.Select(x => new TaxHistoryAccountDetails()
            {
                LedgerId = x.LedgerId,
                MerchantId = x.MerchantId,
                TaxPayerReferenceNumber = x.TaxPayerReferenceNumber,
                ReferenceNo = x.ReferenceNo,
                Narration = x.Narration,
                Debit = x.Debit,
                Credit = x.Credit,
                Balance = x.Balance,
                CreatedDate = x.CreatedDate,
                CreatedBy = x.CreatedBy,
                LedgerTransTypeId = x.LedgerTransTypeId,
                Remarks = x.Remarks
            });
        }

        /// <summary>
        /// Overload for monthly deduction accounts that produces the same row type as the
        /// general-ledger overload.
        /// </summary>
        public static IQueryable<TaxHistoryAccountDetails> MapToTaxHistoryAccountDetails(this IQueryable<EmployeeMonthlyDeductionAccount> ledgers)
        {
            // MonthlyDeductionAccountId is placed in LedgerId and Amount in Credit. Debit,
            // Balance, LedgerTransTypeId and Remarks are not set, so they keep the view model's
            // defaults.
            return ledgers.Select(x => new TaxHistoryAccountDetails()
            {
                LedgerId = x.MonthlyDeductionAccountId,
                MerchantId = x.MerchantId,
                TaxPayerReferenceNumber = x.TaxPayerReferenceNumber,
                ReferenceNo = x.ReferenceNo,
                Narration = x.Narration,
                Credit = x.Amount,
                CreatedDate = x.CreatedDate,
                CreatedBy = x.CreatedBy
            });
        }

        /// <summary>
        /// Minimal payer identity and contact projection, with the revenue office name.
        /// </summary>
        public static IQueryable<TaxPayerBasicInfoDto> MapToTaxPayerBasicInfoDto(this IQueryable<TaxPayer> payers)
        {
            // PayerName trims LastName and FirstName but not Othernames, matching
            // MapToPayerViewModels, while the separate FirstName and LastName fields stay
            // untrimmed.
            return payers.Select(x => new TaxPayerBasicInfoDto()
            {
                TaxPayerId = x.TaxPayerId,
                TaxPayerReferenceNumber = x.TaxPayerReferenceNumber,
                PayerUtin = x.PayerUtin,
                CourtesyTitle = x.CourtesyTitle,
                FirstName = x.FirstName,
                LastName = x.LastName,
                Othernames = x.Othernames,
                PayerName = x.LastName.Trim() + " " + x.FirstName.Trim() + " " + x.Othernames,
                PhoneNo = x.PhoneNo,
                Email = x.Email,
                DateOfBirth = x.DateOfBirth,
                RevenueOfficeId = x.RevenueOfficeId,
                RevenueOfficeName = x.RevenueOffice.RevenueOfficeName,
            });
        }

        /// <summary>
        /// Extends the basic payer projection with the agent reference, name and UTIN, the creation
        /// date and the biometric photograph.
        /// </summary>
        public static IQueryable<TaxPayerDetailsDto> MapToTaxPayerDetailsDtos(this IQueryable<TaxPayer> payers)
        {
            // The leading fields match MapToTaxPayerBasicInfoDto. TaxAgentName, TaxAgentUtin and
            // Photograph are read through the TaxAgent and TaxPayerBiometric navigations inside
            // the translated expression.
            return payers.Select(x => new TaxPayerDetailsDto()
            {
                TaxPayerId = x.TaxPayerId,
                TaxPayerReferenceNumber = x.TaxPayerReferenceNumber,
                PayerUtin = x.PayerUtin,
                CourtesyTitle = x.CourtesyTitle,
                FirstName = x.FirstName,
                LastName = x.LastName,
                Othernames = x.Othernames,
                PayerName = x.LastName.Trim() + " " + x.FirstName.Trim() + " " + x.Othernames,
                PhoneNo = x.PhoneNo,
                Email = x.Email,
                DateOfBirth = x.DateOfBirth,
                RevenueOfficeId = x.RevenueOfficeId,
                RevenueOfficeName = x.RevenueOffice.RevenueOfficeName,
                TaxAgentReferenceNumber = x.TaxAgentReferenceNumber,
                TaxAgentName = x.TaxAgent.TaxAgentName,
                TaxAgentUtin = x.TaxAgent.TaxAgentUtin,
                CreatedDate = x.CreatedDate,
                Photograph = x.TaxPayerBiometric.Photograph
            });
        }

        /// <summary>
        /// Projects each agent's identity, contact and registration fields plus its revenue office
        /// name.
        /// </summary>
        public static IQueryable<TaxAgentBasicInfoDto> MapToTaxAgentBasicInfoDto(this IQueryable<TaxAgent> agents)
        {
            // TaxAgentName is copied untrimmed here, unlike in MapTaxAgentViewModels.
            return agents.Select(x => new TaxAgentBasicInfoDto()
            {
                TaxAgentReferenceNumber = x.TaxAgentReferenceNumber,
                TaxAgentName = x.TaxAgentName,
                TaxAgentUtin = x.TaxAgentUtin,
                PhoneNo = x.PhoneNo,
                Email = x.Email,
                OfficeLandLine = x.OfficeLandLine,
                RegistrationDate = x.RegistrationDate,
                RegistrationNo = x.RegistrationNo,
                RevenueOfficeId = x.RevenueOfficeId,
                RevenueOfficeName = x.RevenueOffice.RevenueOfficeName

            });
        }

        /// <summary>
        /// Produces AnnualReturnsSelfServiceTempDto rows holding only TaxAgentReferenceNumber;
        /// every other member of the DTO keeps its default.
        /// </summary>
        public static IQueryable<AnnualReturnsSelfServiceTempDto> MapToTaxAgentBasicInfoDtos(this IQueryable<TaxAgent> agents)
        {
            return agents.Select(x => new AnnualReturnsSelfServiceTempDto()
            {
                TaxAgentReferenceNumber = x.TaxAgentReferenceNumber
            });
        }

        /// <summary>
        /// Maps to approval details. Transform TCC Approval Detail Entity to Data Transfer Object
        /// </summary>
        /// <param name="approvalDetails">The approval details.</param>
        /// <returns>
        /// System.Linq.IQueryable&lt;CyveNo.Core.Domain.Dto.TccApprovalDetails&gt;.
        /// </returns>
        public static IQueryable<TccApprovalDetails> MapToApprovalDetails(this IQueryable<TccApprovalDetail> approvalDetails)
        {
            // ApprovedDate is exposed as ApprovalDate and Comments as ApprovalComments, while the
            // other fields keep their names.
            return approvalDetails.Select(x => new TccApprovalDetails()
            {
                ApprovalStatus = x.ApprovalStatus,
                ApprovedBy = x.ApprovedBy,
                ApprovalDate = x.ApprovedDate,
                ApprovalComments = x.Comments,
                UserId = x.UserId
            });
        }

        /// <summary>
        /// Maps to agent returns approval details. Transform Employee Returns Approval Entity to Data Transfer Object
        /// </summary>
        /// <param name="approvalDetails">The approval details.</param>
        /// <returns>
        /// System.Linq.IQueryable&lt;CyveNo.Core.Domain.Dto.AgentReturnsApprovalDetails&gt;.
        /// </returns>
        public static IQueryable<AgentReturnsApprovalDetails> MapToAgentReturnsApprovalDetails(this IQueryable<EmployeeReturnsApproval> approvalDetails)
        {
            // Uses the same renaming as MapToApprovalDetails, with Comments becoming
            // ApprovalComments. It adds the returns-approval id, agent reference, period and year
            // that identify which agent return the approval belongs to.
            return approvalDetails.Select(x => new AgentReturnsApprovalDetails()
            {
                ApprovalStatus = x.ApprovalStatus,
                ApprovedBy = x.ApprovedBy,
                ApprovalDate = x.ApprovalDate,
                ApprovalComments = x.Comments,
                UserId = x.UserId,
                ReturnsApprovalId = x.ReturnsApprovalId,
                TaxAgentReferenceNumber = x.TaxAgentReferenceNumber,
                PeriodID = x.PeriodID,
                Year = x.Year
            });
        }

        /// <summary>
        /// Copies objection rows as they are, without reading any related tables.
        /// </summary>
        public static IQueryable<AssessmentObjectionViewModel> MapToAssessmentObjectionViewModels(this IQueryable<AssessmentObjection> assessmentObjections)
        {
            return assessmentObjections.Select(x => new AssessmentObjectionViewModel()
            {
                ObjectionId = x.ObjectionId,
                ObjectionRefNo = x.ObjectionRefNo,
                AssessmentId = x.AssessmentId,
                GrossIncome = x.GrossIncome,
                Tax = x.Tax,
                IsValid = x.IsValid,
                CreatedDate = x.CreatedDate,
                CreatedBy = x.CreatedBy
            });
        }

        /// <summary>
        /// Maps platform users to account DTOs, including the revenue offices and menu items each
        /// user is linked to.
        /// </summary>
        public static IQueryable<UserAccountDto> MapToUserAccountDtos(this IQueryable<PlatformUser> users)
        {
            // UserFullname is FirstName then LastName, the reverse of the payer name order used
            // elsewhere in this class. UserType is a plain enum cast of RoleId, and such a cast
            // does not check that the value is a defined member. RevenueOffices and AccessRightIds
            // are nested projections over the link tables, with MenuItemId cast to int.
            return users.Select(x => new UserAccountDto()
            {
                UserId = x.UserId,
                MerchantId = x.MerchantId,
                UserFullname = x.FirstName + " " + x.LastName,
                Username = x.Username,
                FirstName = x.FirstName,
                LastName = x.LastName,
                Email = x.Email,
                Telephone = x.Telephone,
                IsActive = x.IsActive,
                IsActivationRequired = x.IsActivationRequired,
                IsSetPassword = x.IsSetPassword,
                ActivationTypeId = x.ActivationTypeId,
                LastLoginDate = x.LastLoginDate,
                LockoutEnabled = x.LockoutEnabled,
                RoleId = x.RoleId,
                UserType = (UserType)x.RoleId,
                RevenueOffices = x.PlatformUserRevenueOffices.Select(a => a.RevenueOfficeId),
                AccessRightIds = x.PlatformAppUserMenus.Select(a => (int)a.MenuItemId)
            });
        }

        /// <summary>
        /// Maps to assessment details item.
        /// </summary>
        /// <param name="assessmentDetails">The assessment details.</param>
        /// <returns>
        /// System.Linq.IQueryable&lt;CyveNo.Core.Domain.AssessmentDetailsItem&gt;.
        /// </returns>
        public static IQueryable<AssessmentDetailsItem> MapToAssessmentDetailsItems(this IQueryable<AssessmentDetail> assessmentDetails)
        {
            // The field list matches the IEnumerable overload exactly, so a field added here is
            // missing from in-memory results unless it is added there too.
            return assessmentDetails.Select(x => new AssessmentDetailsItem()
            {
                AssessmentDetailId = x.AssessmentDetailId,
                AssessmentId = x.AssessmentId,
                IncomeTypeId = x.IncomeTypeId,
                PeriodId = x.PeriodID,
                AssessmentYear = x.AssessmentYear,
                Amount = x.Amount,
                Comments = x.Comments,
                CreatedDate = x.CreatedDate,
                CreatedBy = x.CreatedBy,
                ItemStatus = x.ItemStatus,
                UserRoleType = x.UserRoleType
            });
        }

        /// <summary>
        /// In-memory overload for details already loaded. IQueryable&lt;T&gt; derives from
        /// IEnumerable&lt;T&gt;, so a queryable argument binds to the more specific IQueryable
        /// overload. This one is chosen only for plain sequences such as a loaded collection.
        /// </summary>
        public static IEnumerable<AssessmentDetailsItem> MapToAssessmentDetailsItems(this IEnumerable<AssessmentDetail> assessmentDetails)
        {
            // Select here is lazy LINQ to Objects, so new items are built each time the result is
            // enumerated. A null assessmentDetails throws ArgumentNullException at this call
            // rather than on enumeration.
            return assessmentDetails.Select(x => new AssessmentDetailsItem()
            {
                AssessmentDetailId = x.AssessmentDetailId,
                AssessmentId = x.AssessmentId,
                IncomeTypeId = x.IncomeTypeId,
                PeriodId = x.PeriodID,
                AssessmentYear = x.AssessmentYear,
                Amount = x.Amount,
                Comments = x.Comments,
                CreatedDate = x.CreatedDate,
                CreatedBy = x.CreatedBy,
                ItemStatus = x.ItemStatus,
                UserRoleType = x.UserRoleType
            });
        }
    }

    
}
