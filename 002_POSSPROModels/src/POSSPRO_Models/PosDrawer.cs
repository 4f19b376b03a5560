/*
 * Plain data holder for a drawer record with its id, user and shift ids, a reason and a log time
 * kept as text.
 */
using System.Data.SQLite;
using System.Windows;
using System.Windows.Controls;
using LorroNia;
using POSSPRO_Notifications;

namespace POSSPRO_Models
{
    public class PosDrawer
    {
        public long id { get; set; }
        public long user_id { get; set; }
        public long shift_id { get; set; }
        public string reason { get; set; }
        public string LogDateTime { get; set; }

        /// <summary>
        /// Ids start at zero and both text fields start empty.
        /// </summary>
        public PosDrawer()
        {
            id = 0;
            user_id = 0;
            shift_id = 0;
            reason = "";
            LogDateTime = "";
        }

    }

}
