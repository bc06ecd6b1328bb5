// Stands in for the maker's Finance Act 2023 tax calculator (settings TaxCalculatorServiceUrl and
// TaxCalculatorService): `api/TaxCalculator` takes a TaxComputeRequest and answers Response<TaxComputeResponseDto>;
// `api/TaxCalculator/ComputeTax2` takes a TaxComputationRequestDto and answers Response<TaxComputationResultDto>.
// Personal income tax, PAYE style: consolidated relief allowance = the higher of 200,000 or 1% of gross income,
// plus 20% of gross income; the reliefs sent are added to it; the chargeable income is taxed by the annual bands
// 7% of the first 300,000, 11% of the next 300,000, 15% of the next 500,000, 19% of the next 500,000, 21% of the
// next 1,600,000 and 24% above 3,200,000; when that is below 1% of gross income, 1% of gross income is due
// (minimum tax). api/TaxCalculator pro-rates the annual tax by NoOfMonths/12.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace CyveNoRemoteServices
{
    public static class TaxCalculator
    {
        private static readonly (decimal Width, decimal Rate)[] Bands =
        {
            (300000m, 7m), (300000m, 11m), (500000m, 15m), (500000m, 19m), (1600000m, 21m), (decimal.MaxValue, 24m),
        };

        /// <summary>POST api/TaxCalculator: TaxComputeRequest -> Response&lt;TaxComputeResponseDto&gt; (amounts as text).</summary>
        public static void Compute(HttpListenerContext context)
        {
            var request = Program.ReadJson<JObject>(context, Failure);
            if (request == null) return;

            decimal gross;
            int months;
            List<decimal> reliefs;
            try
            {
                gross = Amount(request, "GrossIncome") + Amount(request, "OtherTaxableIncome");
                months = (int)Amount(request, "NoOfMonths");
                reliefs = new[] { "Pension", "HousingFund", "HealthInsurance", "LifeAssurance" }.Select(f => Amount(request, f)).ToList();
            }
            catch (ArgumentException e)
            {
                Program.WriteJson(context, 400, Failure(e.Message));
                return;
            }

            if (gross < 0 || reliefs.Any(x => x < 0))
            {
                Program.WriteJson(context, 200, Failure("Income and relief amounts must not be negative."));
                return;
            }

            if (months < 1 || months > 12)
            {
                Program.WriteJson(context, 200, Failure($"NoOfMonths must be from 1 to 12, not {months}."));
                return;
            }

            var period = request.Value<string>("TaxFiscalPeriod");
            var totalReliefs = ConsolidatedRelief(gross) + reliefs.Sum();
            var taxable = Math.Max(0m, gross - totalReliefs);
            var annualTax = Tax(gross, taxable, out _);
            var proRated = Round(annualTax * months / 12m);

            Program.WriteJson(context, 200, new
            {
                Succeeded = true,
                Message = $"Tax computed for {months} month(s){(string.IsNullOrWhiteSpace(period) ? "" : $" of fiscal period {period}")}.",
                Errors = (object)null,
                InnerErrors = (object)null,
                Data = new
                {
                    TaxableIncome = Text(taxable),
                    AnnualTaxPayable = Text(annualTax),
                    FinalProRatedTaxPayable = Text(proRated),
                    GrossIncome = Text(gross),
                    TotalReliefs = Text(totalReliefs),
                },
            });
        }

        /// <summary>POST api/TaxCalculator/ComputeTax2: TaxComputationRequestDto (GrossIncome, ActiveIncome,
        /// TotalDeduction, HasDisability) -> Response&lt;TaxComputationResultDto&gt; with the band details.</summary>
        public static void ComputeTax2(HttpListenerContext context)
        {
            var request = Program.ReadJson<JObject>(context, Failure);
            if (request == null) return;

            decimal gross, active, deduction;
            try
            {
                gross = Amount(request, "GrossIncome");
                active = Amount(request, "ActiveIncome");
                deduction = Amount(request, "TotalDeduction");
            }
            catch (ArgumentException e)
            {
                Program.WriteJson(context, 400, Failure(e.Message));
                return;
            }

            if (gross < 0 || active < 0 || deduction < 0)
            {
                Program.WriteJson(context, 200, Failure("Income and deduction amounts must not be negative."));
                return;
            }

            var consolidated = ConsolidatedRelief(gross);
            // Disabled persons' allowance: 20% of the earned (active) income, or of gross income when none is given.
            var disability = request.Value<bool?>("HasDisability") == true ? Round(0.2m * (active > 0 ? active : gross)) : 0m;
            var assessable = Math.Max(0m, gross - deduction);
            var reliefs = consolidated + disability;
            var chargeable = Math.Max(0m, assessable - reliefs);
            var liability = Tax(gross, chargeable, out var bandDetails);

            Program.WriteJson(context, 200, new
            {
                Succeeded = true,
                Message = "Tax computed.",
                Errors = (object)null,
                InnerErrors = (object)null,
                Data = new
                {
                    GrossIncome = gross,
                    ActiveIncome = active,
                    TotalDeduction = deduction,
                    AssessableIncome = assessable,
                    ReliefsAndAllowance = reliefs,
                    DisabilityReliefAmount = disability,
                    ConsolidatedReliefAmount = consolidated,
                    ChargeableIncome = chargeable,
                    TaxLiability = liability,
                    TaxBandDetails = bandDetails,
                },
            });
        }

        private static decimal ConsolidatedRelief(decimal gross)
        {
            return Round(Math.Max(200000m, 0.01m * gross) + 0.2m * gross);
        }

        /// <summary>The annual tax on chargeable income by the bands, or the minimum tax (1% of gross) when that is more;
        /// bandDetails lists the bands used (Band, Rate in %, TaxableAmount, Tax), or the one minimum-tax line.</summary>
        private static decimal Tax(decimal gross, decimal chargeable, out List<object> bandDetails)
        {
            bandDetails = new List<object>();
            var left = chargeable;
            var lower = 0m;
            var total = 0m;
            foreach (var band in Bands)
            {
                if (left <= 0) break;
                var amount = Math.Min(left, band.Width);
                var tax = Round(amount * band.Rate / 100m);
                var name = band.Width == decimal.MaxValue
                    ? string.Format(CultureInfo.InvariantCulture, "Above {0:N0}", lower)
                    : string.Format(CultureInfo.InvariantCulture, "{0} {1:N0}", lower == 0 ? "First" : "Next", band.Width);
                bandDetails.Add(new { Band = name, Rate = band.Rate, TaxableAmount = amount, Tax = tax });
                total += tax;
                left -= amount;
                lower += band.Width == decimal.MaxValue ? 0 : band.Width;
            }

            var minimum = Round(0.01m * gross);
            if (total >= minimum) return total;

            bandDetails = new List<object> { new { Band = "Minimum tax (1% of gross income)", Rate = 1m, TaxableAmount = gross, Tax = minimum } };
            return minimum;
        }

        private static decimal Amount(JObject request, string field)
        {
            var token = request.GetValue(field, StringComparison.OrdinalIgnoreCase);
            if (token == null || token.Type == JTokenType.Null) return 0m;
            try
            {
                if (token.Type == JTokenType.Integer || token.Type == JTokenType.Float) return token.Value<decimal>();
            }
            catch (OverflowException)
            {
            }

            if (token.Type == JTokenType.String
                && decimal.TryParse((string)token, NumberStyles.Number, CultureInfo.InvariantCulture, out var value))
                return value;
            throw new ArgumentException($"{field} is not a number: {token.ToString(Newtonsoft.Json.Formatting.None)}");
        }

        private static decimal Round(decimal value) => Math.Round(value, 2, MidpointRounding.AwayFromZero);

        private static string Text(decimal value) => value.ToString("0.00", CultureInfo.InvariantCulture);

        private static object Failure(string message) =>
            new { Succeeded = false, Message = message, Errors = (object)null, InnerErrors = (object)null, Data = (object)null };
    }
}
