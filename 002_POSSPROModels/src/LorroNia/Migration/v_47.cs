/*
 * Creates the sales_discounts table and then compacts the database. GetUpdates names, in that
 * order, the two methods below that return the SQL.
 */
namespace LorroNia.Migration
{
    public class v_47 : MigrationWorker
    {
        protected override string[] GetUpdates()
        {
            return new[] {
                "sales_discounts1",
                "vacuum"
            };
        }

        public string sales_discounts1() {
            // With foreign keys enforced, deleting a company that still has discount rows is
            // refused, and a changed company id is carried into its rows.
            return @"CREATE TABLE sales_discounts (id INTEGER PRIMARY KEY AUTOINCREMENT UNIQUE NOT NULL, company_id INTEGER REFERENCES companies (id) ON DELETE RESTRICT ON UPDATE CASCADE NOT NULL, discPerc DOUBLE NOT NULL);";
        }

        public string vacuum() {
            return @"VACUUM;";
        }
    }
    
    
}
