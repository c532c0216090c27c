/*
 * Holds a decimal amount, flags zero or negative values as invalid, and renders it as text in two
 * ways.
 */
using System.Linq;

namespace Galleza.Ecr.Bridge
{
    public class Amount
    {
        private decimal _amount = 0;

        public bool InValid { get; }
        public Amount(decimal amount)
        {
            _amount = amount;
            InValid = _amount <= decimal.Zero;
         
        }
        /// <summary>
        /// Keeps only the digits of the two-decimal text, so 125.5 gives "125.50" and then "12550".
        /// </summary>
        public static implicit operator string(Amount amount) => 
            string.Join("", amount._amount.ToString("F2").Where(char.IsDigit));
        public override string ToString() => _amount.ToString("#.00");
    }
}
