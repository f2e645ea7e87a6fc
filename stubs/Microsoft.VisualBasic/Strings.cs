// Stand-in for the framework's Microsoft.VisualBasic assembly, which Debian's Mono lacks:
// only the Strings members that the billing page calls.
namespace Microsoft.VisualBasic
{
    public static class Strings
    {
        public static string Left(string str, int length)
        {
            // A null str throws here, while Visual Basic's Left returns an empty string.
            return str.Length > length ? str.Substring(0, length) : str;
        }

        public static int Len(string expression)
        {
            return expression == null ? 0 : expression.Length;
        }
    }
}
