/*
 * Plain data holder for a group record: three 64-bit ids, a name and an item code prefix, all
 * publicly settable.
 */
using System;

namespace POSSPRO_Models
{
    public class Group
    {
        public Int64 id { get; set; }
        public Int64 company_id { get; set; }
        public Int64 department_id { get; set; }
        public string name { get; set; }
        public string itemCodePrefix { get; set; }

        /// <summary>
        /// Strings start empty rather than null, so a fresh instance can be read without null
        /// checks.
        /// </summary>
        public Group()
        {
            this.id = 0;
            this.company_id = 0;
            this.department_id = 0;
            this.name = "";
            this.itemCodePrefix = "";
        }
    }
}
