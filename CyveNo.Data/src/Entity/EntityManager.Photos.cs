/*
 * Fetches a taxpayer's stored photograph by reference number, reading only the reference number
 * and photograph columns from the biometrics table without change tracking. The raw photograph
 * passes through CleanPhotograph, and the result is wrapped in a Response whose Succeeded flag
 * separates bad input or a missing record from a found record.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using CyveNo.Core.Domain;

namespace CyveNo.Data.Entity
{
    public partial class EntityManager
    {
        /// <summary>
        /// Gets taxpayer photo data only when needed (lazy loading)
        /// </summary>
        public async Task<Response<TaxPayerBiometric>> GetTaxPayerPhotoDataAsync(string taxPayerRefNo)
        {
            // Null, empty or whitespace-only input fails before any database call; the message
            // echoes the raw value, so a null input leaves nothing after the colon.
            if (string.IsNullOrWhiteSpace(taxPayerRefNo))
            {
                return new Response<TaxPayerBiometric>
                {
                    Succeeded = false,
                    Message = $"Invalid tax payer reference number: {taxPayerRefNo}"
                };
            }

            // Load only the photograph field, not the entire record
            var photoData = await _context.TaxPayerBiometrics
                .AsNoTracking()
                .Where(x => x.TaxPayerReferenceNumber == taxPayerRefNo)
                .Select(x => new
                {
                    x.TaxPayerReferenceNumber,
                    x.Photograph
                })
                .FirstOrDefaultAsync();

            // Null here means no row matched; a row whose cleaned photograph is empty still
            // succeeds below, with the message "No photograph available".
            if (photoData == null)
            {
                return new Response<TaxPayerBiometric>
                {
                    Succeeded = false,
                    Message = $"No photo record found for {taxPayerRefNo}"
                };
            }

            // Clean the photograph data if exists
            var cleanedPhotograph = CleanPhotograph(photoData.Photograph);
            var hasPhoto = !string.IsNullOrEmpty(cleanedPhotograph);

            return new Response<TaxPayerBiometric>
            {
                Succeeded = true,
                Message = hasPhoto ? "Photo retrieved successfully" : "No photograph available",
                Data = new TaxPayerBiometric
                {
                    TaxPayerReferenceNumber = photoData.TaxPayerReferenceNumber,
                    Photograph = cleanedPhotograph
                }
            };
        }
    }
}
