namespace GalriNo.Modulus
{
    /// <summary>
    /// The Luhn (mod 10) check digit of a payload. Letters count as two-digit numbers (A=10 … Z=35),
    /// so alphanumeric payloads such as merchant code + date + sequence get a digit too; other characters are skipped.
    /// </summary>
    public class Mod10
    {
        public Mod10(string payload)
        {
            CheckDigit = Compute(payload);
        }

        public int CheckDigit { get; }

        private static int Compute(string payload)
        {
            var digits = new System.Text.StringBuilder();
            foreach (var c in payload.ToUpperInvariant())
            {
                if (char.IsDigit(c)) digits.Append(c);
                else if (c >= 'A' && c <= 'Z') digits.Append(c - 'A' + 10);
            }

            // From the right, every other digit (starting with the rightmost) is doubled, as the check digit will follow it.
            var sum = 0;
            var doubleIt = true;
            for (var i = digits.Length - 1; i >= 0; i--)
            {
                var d = digits[i] - '0';
                if (doubleIt)
                {
                    d *= 2;
                    if (d > 9) d -= 9;
                }
                sum += d;
                doubleIt = !doubleIt;
            }
            return (10 - sum % 10) % 10;
        }
    }
}
