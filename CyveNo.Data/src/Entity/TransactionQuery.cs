/*
 * Supplies fixed lookup data and predicates for the data layer: a hard-coded navigation menu and
 * filters over assessment records. The menu is rebuilt as a flat list on each call. Nesting is
 * expressed only through ParentId pointing at another entry's Id, and each entry's roles are held
 * as a comma-separated string. The two predicate members return delegates rather than results, so
 * they suit being passed as a Where predicate, and the filtering happens only when that sequence
 * is enumerated.
 */
using GalriNo.Extensions;
using System.Collections.Generic;
using System.Net.Http;
using CyveNo.Core;
using CyveNo.Core.Domain;
namespace CyveNo.Data.Entity
{
    /// <summary>
    /// Has no instance state; all members are static and can be used without constructing the
    /// class.
    /// </summary>
    public class TransactionQuery
    {
        /// <summary>
        /// Builds the whole menu in memory with no database or request input, so every call yields
        /// the same entries regardless of who is signed in. Nothing here filters by UserRole or
        /// PayerType; those fields are only carried on each entry for later use.
        /// </summary>
        public static IEnumerable<Navbar> NavbarIems()
        {
            // A new List is allocated on every call, so a caller that casts back and mutates it
            // does not affect other callers. The sequence is not sorted by Order: the TCC group
            // (Order 26 to 30) follows assessment entries with Order 31 and 32. Some siblings also
            // share an Order value, such as the 10 and 11 pairs under Monthly Returns.
            return new List<Navbar>
      {
        new Navbar
        {
          // Each entry places itself in the tree through ParentId: 0 marks a top-level item, and
          // any other value names the Id of its group. For example, "View Tax Payers" (Id 4,
          // ParentId 2) sits under "Payer Information" (Id 2, IsParent true). A group header and
          // one of its children can share the same Url, as ViewPayers does for that pair. UserRole
          // is a comma-separated list of role codes such as "1,2,8". PayerType is set only on the
          // two tax-history entries and is otherwise left at its default.
          Id = 1,
          Caption = "Dashboard",
          Url = PageRedirectionUrl.Dashboard,
          Status = true,
          Order = 0,
          ImageClass = "icon-th",
          IsParent = false,
          ParentId = 0,
          CategoryId = 1,
          CategoryName = "Summary",
          UserRole = "0"
        },
        new Navbar
        {
          Id = 2,
          Caption = "Payer Information",
          Url = PageRedirectionUrl.ViewPayers,
          Status = true,
          Order = 2,
          ImageClass = "icon-home",
          IsParent = true,
          ParentId = 0,
          CategoryId = 2,
          CategoryName = "Registration",
          UserRole = "1,2,8"
        },
        new Navbar
        {
          Id = 4,
          Caption = "View Tax Payers",
          Url = PageRedirectionUrl.ViewPayers,
          Status = true,
          Order = 4,
          ImageClass = "icon-th",
          IsParent = false,
          ParentId = 2,
          CategoryId = 2,
          CategoryName = "Registration",
          UserRole = "1,2,8"
        },
        new Navbar
        {
          Id = 5,
          Caption = "Agent Information",
          Url = PageRedirectionUrl.ViewAgents,
          Status = true,
          Order = 5,
          ImageClass = "icon-home",
          IsParent = true,
          ParentId = 0,
          CategoryId = 2,
          CategoryName = "Registration",
          UserRole = "1,2,8"
        },
        new Navbar
        {
          Id = 7,
          Caption = "View Tax Agents",
          Url = PageRedirectionUrl.ViewAgents,
          Status = true,
          Order = 6,
          ImageClass = "icon-th",
          IsParent = false,
          ParentId = 5,
          CategoryId = 2,
          CategoryName = "Registration",
          UserRole = "1,2,8"
        },
        new Navbar
        {
          CategoryId = 3,
          CategoryName = "Pay As You Earn",
          Id = 8,
          Caption = "Employer's Returns",
          Url = PageRedirectionUrl.AnnualReturns,
          Status = true,
          Order = 7,
          ImageClass = "icon-home",
          IsParent = true,
          ParentId = 0,
          UserRole = "1,2,8,6"
        },
        new Navbar
        {
          CategoryId = 3,
          CategoryName = "Pay As You Earn",
          Id = 9,
          Caption = "New Annual Returns",
          Url = PageRedirectionUrl.NewAnnualReturns,
          Status = true,
          Order = 8,
          ImageClass = "icon-home",
          IsParent = false,
          ParentId = 8,
          UserRole = "1,6"
        },
        new Navbar
        {
          CategoryId = 3,
          CategoryName = "Pay As You Earn",
          Id = 10,
          Caption = "View Annual Returns",
          Url = PageRedirectionUrl.AnnualReturns,
          Status = true,
          Order = 9,
          ImageClass = "icon-th",
          IsParent = false,
          ParentId = 8,
          UserRole = "1,2,8,6"
        },
        new Navbar
        {
          CategoryId = 3,
          CategoryName = "Pay As You Earn",
          Id = 11,
          Caption = "Validate Annual Returns",
          Url = PageRedirectionUrl.ViewAnnualReturnsValidation,
          Status = true,
          Order = 10,
          ImageClass = "icon-home",
          IsParent = false,
          ParentId = 8,
          UserRole = "2"
        },
        new Navbar
        {
          CategoryId = 3,
          CategoryName = "Pay As You Earn",
          Id = 12,
          Caption = "Approve Annual Returns",
          Url = PageRedirectionUrl.ViewAnnualReturnsApproval,
          Status = true,
          Order = 11,
          ImageClass = "icon-home",
          IsParent = false,
          ParentId = 8,
          UserRole = "8"
        },
        new Navbar
        {
          CategoryId = 3,
          CategoryName = "Pay As You Earn",
          Id = 13,
          Caption = "Monthly Returns",
          Url = PageRedirectionUrl.MonthlyReturns,
          Status = true,
          Order = 7,
          ImageClass = "icon-home",
          IsParent = true,
          ParentId = 0,
          UserRole = "1,2,8,6"
        },
        new Navbar
        {
          CategoryId = 3,
          CategoryName = "Pay As You Earn",
          Id = 14,
          Caption = "New Monthly Returns",
          Url = PageRedirectionUrl.NewMonthlyReturns,
          Status = true,
          Order = 10,
          ImageClass = "icon-home",
          IsParent = false,
          ParentId = 13,
          UserRole = "1,6"
        },
        new Navbar
        {
          CategoryId = 3,
          CategoryName = "Pay As You Earn",
          Id = 15,
          Caption = "View Monthly Returns",
          Url = PageRedirectionUrl.MonthlyReturns,
          Status = true,
          Order = 11,
          ImageClass = "icon-th",
          IsParent = false,
          ParentId = 13,
          UserRole = "1,2,8,6"
        },
        new Navbar
        {
          CategoryId = 3,
          CategoryName = "Pay As You Earn",
          Id = 16,
          Caption = "Validate Monthly Returns",
          Url = PageRedirectionUrl.ViewMonthlyReturnsValidation,
          Status = true,
          Order = 10,
          ImageClass = "icon-home",
          IsParent = false,
          ParentId = 13,
          UserRole = "2"
        },
        new Navbar
        {
          CategoryId = 3,
          CategoryName = "Pay As You Earn",
          Id = 12,
          Caption = "Approve Monthly Returns",
          Url = PageRedirectionUrl.ViewMonthlyReturnsApproval,
          Status = true,
          Order = 11,
          ImageClass = "icon-home",
          IsParent = false,
          ParentId = 13,
          UserRole = "8"
        },
        new Navbar
        {
          CategoryId = 6,
          CategoryName = "Assessments",
          Id = 21,
          Caption = "Manage Assessments",
          Url = "~/Assessments/Individual/ListAssessments",
          Status = true,
          Order = 19,
          ImageClass = "icon-home",
          IsParent = true,
          ParentId = 0,
          UserRole = "1,2,8,5"
        },
        new Navbar
        {
          CategoryId = 6,
          CategoryName = "Assessments",
          Id = 22,
          Caption = "New Assessment",
          Url = PageRedirectionUrl.NewIndTaxReturn,
          Status = true,
          Order = 20,
          ImageClass = "icon-th",
          IsParent = false,
          ParentId = 21,
          UserRole = "1,5"
        },
        new Navbar
        {
          CategoryId = 6,
          CategoryName = "Assessments",
          Id = 23,
          Caption = "View Assessments",
          Url = PageRedirectionUrl.ViewAssessments,
          Status = true,
          Order = 21,
          ImageClass = "icon-th",
          IsParent = false,
          ParentId = 21,
          UserRole = "1,2,8,5"
        },
        new Navbar
        {
          CategoryId = 6,
          CategoryName = "Assessments",
          Id = 24,
          Caption = "Validate Assessment",
          Url = PageRedirectionUrl.ValidateAssessments,
          Status = true,
          Order = 22,
          ImageClass = "icon-home",
          IsParent = false,
          ParentId = 21,
          UserRole = "2"
        },
        new Navbar
        {
          CategoryId = 6,
          CategoryName = "Assessments",
          Id = 25,
          Caption = "Authorize Assessment",
          Url = PageRedirectionUrl.ApproveAssessments,
          Status = true,
          Order = 23,
          ImageClass = "icon-home",
          IsParent = false,
          ParentId = 21,
          UserRole = "8"
        },
        new Navbar
        {
          CategoryId = 6,
          CategoryName = "Assessments",
          Id = 27,
          Caption = "Tax History (Self Employed)",
          Url = PageRedirectionUrl.TaxHistorySelfEmployed,
          Status = true,
          Order = 31,
          ImageClass = "icon-th",
          IsParent = false,
          ParentId = 21,
          UserRole = "1,2,8,5",
          PayerType = 2
        },
        new Navbar
        {
          CategoryId = 6,
          CategoryName = "Assessments",
          Id = 28,
          Caption = "Tax History (Employed)",
          Url = PageRedirectionUrl.TaxHistoryEmployed,
          Status = true,
          Order = 32,
          ImageClass = "icon-th",
          IsParent = false,
          ParentId = 21,
          UserRole = "1,2,8,5",
          PayerType = 1
        },
        new Navbar
        {
          CategoryId = 5,
          CategoryName = "Tax Clearance Certificate",
          Id = 18,
          Caption = "Manage TCC",
          Url = PageRedirectionUrl.ManageTcc,
          Status = true,
          Order = 26,
          ImageClass = "icon-home",
          IsParent = true,
          ParentId = 0,
          UserRole = "0"
        },
        new Navbar
        {
          CategoryId = 5,
          CategoryName = "Tax Clearance Certificate",
          Id = 19,
          Caption = "Apply for TCC",
          Url = PageRedirectionUrl.TccApplication,
          Status = true,
          Order = 27,
          ImageClass = "icon-home",
          IsParent = false,
          ParentId = 18,
          UserRole = "1,5"
        },
        new Navbar
        {
          CategoryId = 5,
          CategoryName = "Tax Clearance Certificate",
          Id = 20,
          Caption = "TCC Applications",
          Url = PageRedirectionUrl.ValidateTccApplication,
          Status = true,
          Order = 28,
          ImageClass = "icon-home",
          IsParent = false,
          ParentId = 18,
          UserRole = "2"
        },
        new Navbar
        {
          CategoryId = 5,
          CategoryName = "Tax Clearance Certificate",
          Id = 21,
          Caption = "Authorize TCC",
          Url = PageRedirectionUrl.TaxClearanceCertificateApproval,
          Status = true,
          Order = 29,
          ImageClass = "icon-home",
          IsParent = false,
          ParentId = 18,
          UserRole = "8"
        },
        new Navbar
        {
          CategoryId = 5,
          CategoryName = "Tax Clearance Certificate",
          Id = 26,
          Caption = "TCC History",
          Url = PageRedirectionUrl.ViewTaxClearanceCertificates,
          Status = true,
          Order = 30,
          ImageClass = "icon-home",
          IsParent = false,
          ParentId = 18,
          UserRole = "0"
        }
      };
        }

        /// <summary>
        /// Being an expression-bodied property, each read returns a new delegate. An item passes
        /// when at least one of its three year fields satisfies IsNotNullOrWhiteSpace, so a row is
        /// dropped only when Year1, Year2 and Year3 all fail that check. The checks short-circuit
        /// left to right, so Year2 and Year3 are not examined once Year1 passes.
        /// </summary>
        public static System.Func<AssessmentDisplayItem, bool> IsValidDisplayItem => x => x.Year1.IsNotNullOrWhiteSpace() || x.Year2.IsNotNullOrWhiteSpace() || x.Year3.IsNotNullOrWhiteSpace();

        /// <summary>
        /// Chooses one of two predicates by role. Validator gets assessments whose IsValidated has
        /// never been set. Every other enum value gets those whose IsValidated is true but whose
        /// IsApproved is still unset.
        /// </summary>
        public static System.Func<Assessment, bool> AssessmentFilterByRoleType(AssessmentUserRoleTypeEnum roleType)
        {
            // The cast on the first lambda gives the conditional operator a delegate type, which
            // the second lambda then converts to. Traced cases: IsValidated null matches the
            // Validator branch only. IsValidated true with IsApproved null matches the other
            // branch. IsValidated false has a value and reads as false through GetValueOrDefault,
            // so it matches neither branch. IsApproved set to either true or false drops the
            // record from the non-validator branch.
            return roleType == AssessmentUserRoleTypeEnum.Validator ? (System.Func<Assessment, bool>)(x => !x.IsValidated.HasValue) : x => x.IsValidated.GetValueOrDefault() && !x.IsApproved.HasValue;
        }
    }
}
