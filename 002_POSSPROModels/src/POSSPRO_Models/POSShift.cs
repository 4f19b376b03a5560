/*
 * Holds one register shift as a plain record: who opened and closed it, the day and shift open and
 * close dates and times kept as strings, and the cash and check amounts counted at open and close.
 */
using System;
using LorroNia;
using System.Windows;
using System.Data.SQLite;
using POSSPRO_Notifications;

namespace POSSPRO_Models
{
    public class PosShift
    {
        public Int64 id { get; set; }
        public Int64 company_id { get; set; }
        public Int64 warehouse_id { get; set; }
        public Int64 registerNumber { get; set; }
        /// <summary>
        /// Not set by the constructor, so it is null on a new instance.
        /// </summary>
        public String toSync { get; set; }
        public String dayOpenedOnDate { get; set; }
        public String dayOpenedOnTime { get; set; }
        public Int64 user_o_id { get; set; }
        public String openedOnDate { get; set; }
        public String openedOnTime { get; set; }
        /// <summary>
        /// Null until a closing user is stored; the day-close user id below works the same way.
        /// </summary>
        public Nullable<Int64> user_c_id { get; set; }
        public String closedOnDate { get; set; }
        public String closedOnTime { get; set; }
        public String dayClosedOnDate { get; set; }
        public String dayClosedOnTime { get; set; }
        public Nullable<Int64> user_day_c_id { get; set; }
        public Double openCash { get; set; }
        public Double openChecks { get; set; }
        public Double closeCash { get; set; }
        public Double closeChecks { get; set; }
        public String shortOverReason { get; set; }
        public Double shiftNumber { get; set; }

        /// <summary>
        /// Sets every numeric field to 0 and every date, time and reason string to empty, so only
        /// toSync and the two nullable user ids start out null.
        /// </summary>
        public PosShift()
        {
            this.id = 0;
            this.company_id = 0;
            this.warehouse_id = 0;
            this.registerNumber = 0;
            this.user_o_id = 0;
            this.openCash = 0;
            this.openChecks = 0;
            this.closeCash = 0;
            this.closeChecks = 0;
            this.shiftNumber = 0;
            this.dayOpenedOnDate = "";
            this.dayOpenedOnTime = "";
            this.openedOnDate = "";
            this.openedOnTime = "";
            this.closedOnDate = "";
            this.closedOnTime = "";
            this.dayClosedOnDate = "";
            this.dayClosedOnTime = "";
            this.shortOverReason = "";
        }
    }
}
