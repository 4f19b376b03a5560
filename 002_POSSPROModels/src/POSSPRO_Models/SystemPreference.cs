/*
 * Holds one system preference as a plain data object whose properties any caller can read and set,
 * and the constructor gives each property a non-null starting value.
 */
namespace POSSPRO_Models
{
    public class SystemPreference
    {
        public long id { get; set; }
        public string preferenceDescription { get; set; }
        public string preferenceValue { get; set; }
        public long isPreferenceVisibile { get; set; }
        public long isValueVisible { get; set; }
        public string notes { get; set; }
        public string preferenceType { get; set; }
        public string functionName { get; set; }
        public long table_id { get; set; }
        public string category { get; set; }
        public long listOrder { get; set; }
    

    public SystemPreference()
        {
            id = 0;
            isPreferenceVisibile = 0;
            isValueVisible = 0;
            table_id = 0;
            listOrder = 0;
            // Strings start empty rather than null, so reading or comparing them needs no null
            // check unless a caller later assigns null.
            preferenceDescription = "";
            preferenceValue = "";
            notes = "";
            preferenceType = "";
            functionName = "";
            category = "";
        }
    }
    }
