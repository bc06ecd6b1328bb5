/*
 * Identity of a service user, with the revenue offices and maker user ids tied to it. Neither list
 * is created here, so both may be null.
 */
using System.Collections.Generic; 

using CyveNo.Core.Extensions;

namespace CyveNo.Core.Domain
{
    public class ServiceUserInfo
    {
        public long UserId { get; set; }
        public string Username { get; set; }
        public string Fullname { get; set; }
        public List<long> RevenueOffices { get; set; }
        public List<long?> MakerUserId { get; set; }
        public string ReferenceNumber { get; set; }
        public bool IsSelfServiceUser { get; set; }
        public UserType UserType { get; set; }
    }
}
