/*
 * Forces text to an exact length: null or empty text becomes all zeros, longer text is cut, and
 * shorter text is left-padded with '0'.
 */
namespace Galleza.Ecr.Bridge
{
    public class SafeString
    {
        private string _internalString = string.Empty;
        private readonly char _padchar = '0';

        public SafeString(string unsafeString, ushort safeLen)
        {
            if (string.IsNullOrEmpty(unsafeString))
            {
                _internalString = "".PadLeft(safeLen, _padchar);
            }
            else if(unsafeString.Length > safeLen)
            {
                // Keeps the leading characters, so "123456" at length 4 becomes "1234".
                _internalString = unsafeString.Substring(0, safeLen);
            }
            else if(unsafeString.Length <= safeLen)
            {
                // "42" at length 5 becomes "00042".
                _internalString = unsafeString.PadLeft(safeLen , _padchar);
            }
        }

        public static implicit operator string(SafeString safe) => safe._internalString;

        public override string ToString() => _internalString;

    }
}
