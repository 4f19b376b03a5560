/*
 * Static class holding only an empty static constructor.
 */
using SolleRia;

namespace ShowMeTheXAML
{
    public static class XamlDictionary
    {
        static XamlDictionary()
        {
        }
    }
}
