/*
 * Runs one VirtualPos call chosen by the first argument and prints its result. A sale prints every
 * public field of the response, an echo prints its status and text, and a cancel prints the
 * returned code. The exit code is 0 once a call is made, 1 when the sale amount is rejected before
 * anything is sent, and 2 for any other argument list.
 */
using System;
using System.Globalization;

namespace Galleza.Ecr.Bridge.Example
{
    /// <summary>
    /// A kiosk taking a payment through VirtualPos, one call a run: sale AMOUNT | echo TEXT | cancel
    /// </summary>
    public static class Program
    {
        private const string EcrNo = "1";
        private const string OperNo = "1";

        public static int Main(string[] args)
        {
            // With no arguments the empty string matches no case, so the usage text is printed.
            switch (args.Length > 0 ? args[0] : "")
            {
                case "sale" when args.Length == 2:
                    // Text that does not parse becomes 0, which Amount marks InValid. "abc"
                    // therefore exits with 1. The invariant culture reads "12.5" the same way
                    // under every machine locale.
                    var amount = new Amount(decimal.TryParse(args[1], NumberStyles.Number, CultureInfo.InvariantCulture, out var value) ? value : 0);
                    if (amount.InValid)
                    {
                        Console.WriteLine($"Invalid amount: {args[1]}, no sale sent");
                        return 1;
                    }
                    var sale = VirtualPos.PayTicket(new PosDto.SaleRequest(amount, EcrNo, OperNo));
                    // Reflection lists each public field, so fields added to SaleResponse are
                    // printed without changing this loop.
                    foreach (var field in typeof(PosDto.SaleResponse).GetFields())
                        Console.WriteLine($"{field.Name}: {field.GetValue(sale)}");
                    return 0;
                case "echo" when args.Length == 2:
                    var echo = VirtualPos.PosEcho(new PosDto.EchoRequest(args[1]));
                    Console.WriteLine($"status: {echo.status}\nechoText: {echo.echoText}");
                    return 0;
                // Any arguments after "cancel" are ignored.
                case "cancel":
                    var code = VirtualPos.CancelTransaction();
                    Console.WriteLine($"{(int)code} {code}");
                    return 0;
                default:
                    Console.WriteLine("usage: sale AMOUNT | echo TEXT | cancel");
                    return 2;
            }
        }
    }
}
