/*
 * Gathers what is needed to print a clearance certificate: a four-part tuple bundling certificate,
 * local settings, signatory and a string, plus those parts as separate properties, QR and
 * photograph paths, tax and transaction id.
 */
using System;
using System.Collections.Generic;

namespace CyveNo.Core.Domain.Dto
{
    public class PrintingTccInfo
    {
        public Tuple<TccDto, Dictionary<MerchantLocalSettingEnum, string>, TccSignatory, string> TccInfo { get; set; }
        public string ConfirmTccQrCodeUrl { get; set; }
        public string GetBackgroundTemplate { get; set; }
        public Dictionary<MerchantLocalSettingEnum, string> TccConfig { get; set; }
        public TccDto TccDtos { get; set; }
        public TccSignatory TccSign { get; set; }
        public string PhotographPath { get; set; }
        public decimal? Tax { get; set; }
        public Guid TransactionId { get; set; }
    }
}
