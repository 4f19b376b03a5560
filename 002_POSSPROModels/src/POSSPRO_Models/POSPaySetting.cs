/*
 * Holds one payment setting as plain data: the numeric ids of a company, warehouse and account, a
 * register number and a free-text description, with every value given a default on creation.
 */
using System;
using System.Security.Cryptography;
using System.Data.OleDb;
using System.Windows;
using System.Data.SqlClient;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Linq.Expressions;
using System.Printing;
using System.Windows.Media.Effects;
using Microsoft.Reporting.WinForms;
using System.Data.SQLite;
using System.Security.Permissions;

namespace POSSPRO_Models
{
    #region POSPaySetting

    //POS POSPaySetting
    public class POSPaySetting
    {
        public Int64 id { get; set; }
        public Int64 company_id { get; set; }
        public Int64 warehouse_id { get; set; }
        public Int64 account_id { get; set; }
        public Int64 registerNumber { get; set; }
        public string description { get; set; }

        /// <summary>
        /// All four ids and registerNumber start at 0 and description starts as an empty string
        /// rather than null, so a new instance can be read before any property is assigned.
        /// </summary>
        public POSPaySetting()
        {

            this.id = 0;
            this.company_id = 0;
            this.warehouse_id = 0;
            this.account_id = 0;
            this.registerNumber = 0;
            this.description = "";
        }
    }
    //POS POSPaySetting
    #endregion
}
