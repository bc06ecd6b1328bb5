/*
 * Builds the queryable lists behind the assessment and objection validation pages, scoping each to
 * the merchant and to the requesting user's revenue offices. Two private filters define the
 * queues. GetAssessmentsForValidation separates assessments awaiting validation from validated
 * ones awaiting approval. GetObjectionsForValidation does the same for objections and also hides
 * from validators the objections they have already acted on. MapToObjectionViewModels projects
 * objections while the query is still an IQueryable, so filters and ordering applied before it are
 * translated to SQL. The details method reuses the queue filter, so a user can only open an
 * objection that is still in their queue.
 */
using System.Collections.Generic;
using System.Linq;
using GalriNo;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.ViewModel;

namespace CyveNo.Data.Entity
{
    public partial class EntityManager : DisposableObject
    {
        /// <summary>
        /// The payers whose assessments await validation (or approval) in the user's revenue offices, one row per payer:
        /// the validation pages open the payer's assessments together.
        /// </summary>
        public IQueryable<PayerSummaryDetail> GetAssessmentForValidation(ServiceUserInfo userInfo, AssessmentValidationTranStatus transType)
        {
            // A user with no revenue offices gets an empty list, so Contains matches nothing and
            // the result is empty instead of failing on null.
            var revenueOffices = userInfo.RevenueOffices ?? new List<long>();

            // Rows are grouped per payer, so several pending assessments of one payer appear as
            // one row. Where they differ, Max picks one value per column: offices 3 and 7 give
            // RevenueOfficeId 7. The office name is maximised separately, so it need not be office
            // 7's name.
            return GetAssessmentsForValidation(transType == AssessmentValidationTranStatus.Approval)
                .Where(x => revenueOffices.Contains(x.RevenueOfficeId))
                .GroupBy(x => new
                {
                    x.TaxPayerReferenceNumber,
                    x.TaxPayer.PayerUtin,
                    PayerName = x.TaxPayer.LastName + " " + x.TaxPayer.FirstName + " " + x.TaxPayer.Othernames
                })
                .Select(grp => new PayerSummaryDetail
                {
                    TaxPayerReferenceNumber = grp.Key.TaxPayerReferenceNumber,
                    PayerUtin = grp.Key.PayerUtin,
                    PayerName = grp.Key.PayerName,
                    RevenueOfficeId = grp.Max(x => x.RevenueOfficeId),
                    RevenueOfficeName = grp.Max(x => x.RevenueOffice.RevenueOfficeName),
                    CreatedBy = grp.Max(x => x.CreatedBy)
                });
        }

        /// <summary>The objections raised on assessments of the user's revenue offices, or on the self-service payer's own.</summary>
        public IQueryable<AssessmentObjectionViewModel> GetAssessmentObjectionsForView(ServiceUserInfo userInfo)
        {
            var revenueOffices = userInfo.RevenueOffices ?? new List<long>();
            // Objections are tied to the merchant through their assessment.
            var objections = _context.AssessmentObjections.Where(x => x.Assessment.MerchantId == _merchant.MerchantId);

            // A self-service payer sees only objections on their own reference number, whatever
            // their offices. Other users see objections raised in their revenue offices, newest
            // first.
            objections = userInfo.IsSelfServiceUser
                ? objections.Where(x => x.Assessment.TaxPayerReferenceNumber == userInfo.ReferenceNumber)
                : objections.Where(x => revenueOffices.Contains(x.Assessment.RevenueOfficeId));

            return MapToObjectionViewModels(objections.OrderByDescending(x => x.CreatedDate));
        }

        /// <summary>
        /// The objections awaiting validation (those the user has not signed yet) or approval (validated, not yet decided),
        /// as PostAssessmentObjectionValidateDetails takes them.
        /// </summary>
        public IQueryable<AssessmentObjectionViewModel> GetAssessmentObjectionValidate(ServiceUserInfo userInfo, bool isApproval)
        {
            var revenueOffices = userInfo.RevenueOffices ?? new List<long>();

            // Unlike the view list, this queue is oldest first, and office scoping is added on top
            // of the per-user queue filter.
            return MapToObjectionViewModels(GetObjectionsForValidation(userInfo.UserId, isApproval)
                .Where(x => revenueOffices.Contains(x.Assessment.RevenueOfficeId))
                .OrderBy(x => x.CreatedDate));
        }

        /// <summary>
        /// Returns null when the objection is not in this user's queue, for example when the user
        /// has already signed it during validation. The reference number must match the objection's
        /// assessment as well as the id.
        /// </summary>
        public AssessmentObjectionDetailsViewModel GetAssessmentObjectionValidateDetails(int objectionId, string taxPayerReferenceNumber, long userId, bool isApproval)
        {
            // SingleOrDefault expects at most one match and throws if the query returns more.
            var item = MapToObjectionViewModels(GetObjectionsForValidation(userId, isApproval)
                    .Where(x => x.ObjectionId == objectionId && x.Assessment.TaxPayerReferenceNumber == taxPayerReferenceNumber))
                .SingleOrDefault();

            if (item == null)
            {
                return null;
            }

            var details = new AssessmentObjectionDetailsViewModel
            {
                ObjectionId = item.ObjectionId,
                PayerUtin = item.PayerUtin,
                TaxPayerReferenceNumber = item.TaxPayerReferenceNumber,
                PayerName = item.PayerName,
                AssessmentNo = item.AssessmentNo,
                AssessmentId = item.AssessmentId,
                ObjectionRefNo = item.ObjectionRefNo,
                GrossIncome = item.GrossIncome,
                Tax = item.Tax,
                IsValid = item.IsValid,
                CreatedBy = item.CreatedBy,
                CreatedDate = item.CreatedDate,
                MaxApprovalCount = item.MaxApprovalCount,
                ApprovalCount = item.ApprovalCount
            };

            // The entity is loaded again by id to reach its detail and document collections, which
            // the view model does not carry.
            var objection = _context.AssessmentObjections.Single(x => x.ObjectionId == objectionId);
            // Details are listed in approval-date order, and each copies the objection's approval
            // counts so progress can be shown beside every step.
            details.ObjectionDetails = objection.AssessmentObjectionDetails
                .OrderBy(x => x.ApprovedDate)
                .Select(x => new AssessmentObjectionDetailsDto
                {
                    ObjectionDetailId = (int)x.AssessmentObjectionDetailId,
                    GrossIncome = x.GrossIncome,
                    Tax = x.Tax,
                    ApprovalStatus = x.ApprovalStatus,
                    ApprovedBy = x.ApprovedBy,
                    ApprovedDate = x.ApprovedDate,
                    ApprovedComment = x.ApprovedComment,
                    UserId = x.UserId,
                    MaxApprovalCount = objection.MaxApprovalCount,
                    ApprovalCount = objection.ApprovalCount
                }).ToList();
            details.DocumentPaths = objection.AssessmentObjectionDocuments.Select(x => x.DocumentPath).ToList();

            return details;
        }

        /// <summary>
        /// Only valid, undeleted assessments of this merchant are queued. Validation takes those
        /// with IsValidated still null. Approval takes those validated as true and not yet decided,
        /// so an assessment validated as false leaves both queues. The pending counts use this same
        /// filter, so the counts match these lists.
        /// </summary>
        private IQueryable<Assessment> GetAssessmentsForValidation(bool isApproval)
        {
            var query = _context.Assessments.Where(x => x.MerchantId == _merchant.MerchantId && x.IsValid && !x.IsDeleted);

            return isApproval
                ? query.Where(x => x.IsValidated == true && x.IsApproved == null)
                : query.Where(x => x.IsValidated == null);
        }

        /// <summary>
        /// In validation, an objection stays in a user's queue only while none of its details carry
        /// that user's id. All is true on an empty collection, so an objection nobody has signed is
        /// shown to everyone. Approval has no per-user exclusion.
        /// </summary>
        private IQueryable<AssessmentObjection> GetObjectionsForValidation(long userId, bool isApproval)
        {
            var objections = _context.AssessmentObjections.Where(x => x.Assessment.MerchantId == _merchant.MerchantId && x.IsValid);

            return isApproval
                ? objections.Where(x => x.IsValidated == true && x.IsApproved == null)
                : objections.Where(x => x.IsValidated == null && x.AssessmentObjectionDetails.All(y => y.UserId != userId));
        }

        /// <summary>
        /// Works query-to-query so callers can keep composing. PayerName joins last, first and
        /// other names with single spaces.
        /// </summary>
        private static IQueryable<AssessmentObjectionViewModel> MapToObjectionViewModels(IQueryable<AssessmentObjection> objections)
        {
            return objections.Select(x => new AssessmentObjectionViewModel
            {
                ObjectionId = x.ObjectionId,
                PayerUtin = x.Assessment.TaxPayer.PayerUtin,
                TaxPayerReferenceNumber = x.Assessment.TaxPayerReferenceNumber,
                PayerName = x.Assessment.TaxPayer.LastName + " " + x.Assessment.TaxPayer.FirstName + " " + x.Assessment.TaxPayer.Othernames,
                AssessmentNo = x.Assessment.AssessmentNo,
                AssessmentId = x.AssessmentId,
                ObjectionRefNo = x.ObjectionRefNo,
                GrossIncome = x.GrossIncome,
                Tax = x.Tax,
                IsValid = x.IsValid,
                CreatedBy = x.CreatedBy,
                CreatedDate = x.CreatedDate,
                MaxApprovalCount = x.MaxApprovalCount,
                ApprovalCount = x.ApprovalCount
            });
        }
    }
}
