using GalriNo;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Logging;

namespace CyveNo.Data.Entity
{
    public partial class EntityManager : DisposableObject
    {
         
        public async Task<List<TccInfo>> GetValidTccDetail(string tccNo)
        {
            try
            {
                var tccData = await _context.TaxCertificatePaymentDetails.Join(
                    _context.Assessments,
                    a => a.AssessmentId,
                    b => b.AssessmentId,
                    (a, b) => new
                    {
                        a,
                        b
                    }).Where(x => x.a.TccNo == tccNo
                    && x.b.MerchantId == _merchant.MerchantId
                    && x.b.IsDeleted == false
                    && x.b.IsApproved == true
                    ).Select(x => new TccInfo
                    {
                        ReceiptNo = x.a.PaymentReceipt,
                        Year = x.a.TaxYear,
                        Income = x.b.TotalIncome.HasValue &&
                        x.b.TotalIncome.Value > 0 ? x.b.TotalIncome :
                        x.a.TotalIncome.HasValue && x.a.TotalIncome.Value > 0 ? x.a.TotalIncome :
                        x.b.GrossIncome,
                        Tax = x.a.TaxPaid,
                        TccNo = x.a.TccNo,
                    }).ToListAsync();
                if (tccData == null || !tccData.Any())
                    return new List<TccInfo>();
                return tccData.OrderByDescending(x => x.Year).Take(3).ToList();
            }
            catch (Exception ex)
            {
                CyveNoLog.LogException(ex);
                throw;
            }
        }
    }
}
