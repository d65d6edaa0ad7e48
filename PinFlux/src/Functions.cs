/*
 * String helpers shared by the workers.
 */
namespace Functions
{
    public static class StringFunctions
    {
        public static bool IsNullOrEmptyOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }
    }
}
