/*
 * Links a user to a role by the ssuser and ssrole values.
 */
using System;

namespace CyveNo.Data
{
    public partial class FcdbUserRole
    {
        public long ssuser { get; set; }
        public int ssrole { get; set; }
    }
}
