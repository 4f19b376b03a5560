namespace POSSPRO_Models
{
    /// <summary>Sales type model.</summary>
    public class SalesType
    {

        /// <summary>Id</summary>
        public long id { get; set; }
        /// <summary>description</summary>
        public string description { get; set; }
        /// <summary>Flag to set default type of sale</summary>
        public string defaultSelection { get; set; }

        /// <summary>
        /// A new record starts with id 0, an empty description and defaultSelection "0", never
        /// null.
        /// </summary>
        public SalesType() {
            id = 0;
            description = "";
            // The default flag is a string, so "0" marks off rather than a boolean false.
            defaultSelection = "0";
        }
    }
}
