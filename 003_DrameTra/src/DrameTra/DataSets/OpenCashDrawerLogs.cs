/*
 * Declares an empty class that has no members.
 */
namespace DrameTra.DataSets
{
    public class OpenCashDrawerLogs
    {
    }
}
