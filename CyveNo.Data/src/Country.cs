/*
 * A country by its code and name.
 */
using System;

namespace CyveNo.Data
{
    public partial class Country
    {
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
    }
}
