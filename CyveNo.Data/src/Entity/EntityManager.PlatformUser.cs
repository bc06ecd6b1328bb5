/*
 * Looks up one officer with the given role by joining platform users to their revenue office rows
 * on UserId, returning a TssUserInfo, or null when none matches.
 */
using GalriNo;
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using CyveNo.Core.Domain;

namespace CyveNo.Data.Entity
{
    public partial class EntityManager : DisposableObject
    {
        public async Task<TssUserInfo> GetSelfRegistrationOfficers(int selfServiceRoleId)
        {
            // Being an inner join, it drops users with no revenue office row; no ordering is
            // applied, so with several matches the one returned is not fixed.
            return await _context.PlatformUsers.Join(_context.PlatformUserRevenueOffices,
                p => p.UserId,
                r => r.UserId,
            (p, r) => new
            {
                p,
                r,
            }).Where(x => x.p.RoleId == selfServiceRoleId).Select(x => new TssUserInfo
            {
                UserId = x.r.UserId,
                Fullname = x.p.FirstName + " " + x.p.LastName,
                Username = x.p.Username,
                RevenueOfficeId = x.r.RevenueOfficeId,
            }).FirstOrDefaultAsync();
        }
    }
}
