/*
 * Adds one batch of database changes: single-column indexes across the application's SQLite
 * tables, then ANALYZE statements that refresh the statistics the query planner uses for those
 * same tables. GetUpdates returns an ordered array of method names, and each name in it matches a
 * public method of this class that returns exactly one SQL statement as a string. Nothing in this
 * class calls those methods directly, so the shared name is the only link between an array entry
 * and its SQL. Tables appear in alphabetical order in both groups, and each table's index group
 * starts with its id index. All index entries come before the analyze entries, so when the
 * statements run in array order, ANALYZE sees indexes that already exist.
 */
using System.Windows;

namespace LorroNia.Migration
{
    /// <summary>
    /// A MigrationWorker whose only override is GetUpdates; every other member is a parameterless
    /// method returning a constant SQL string and keeping no state, so calling one any number of
    /// times has no side effect in this class.
    /// </summary>
    public class v_40 : MigrationWorker
    {
        /// <summary>
        /// Supplies the step list for this migration as a new array on each call, so a caller that
        /// edits the returned array cannot affect a later call. Order matters because SQLite runs
        /// each statement against the schema left by those before it: an ANALYZE placed ahead of a
        /// CREATE INDEX on the same table would gather statistics without that index.
        /// </summary>
        protected override string[] GetUpdates()
        {
            // The array holds 248 strings, 198 index names and 50 analyze names, and each must be
            // spelled exactly like a method below, including case, since C# member names are
            // case-sensitive; renaming a method means changing its string here to keep the two
            // matched.
            return new string[] {
                //index updates
                "index_update1",
                "index_update2",
                "index_update3",
                "index_update4",
                "index_update5",
                "index_update6",
                "index_update7",
                "index_update8",
                "index_update9",
                "index_update10",
                "index_update11",
                "index_update12",
                "index_update13",
                "index_update14",
                "index_update15",
                "index_update16",
                "index_update17",
                "index_update18",
                "index_update19",
                "index_update20",
                "index_update21",
                "index_update22",
                "index_update23",
                "index_update24",
                "index_update25",
                "index_update26",
                "index_update27",
                "index_update28",
                "index_update29",
                "index_update30",
                "index_update31",
                "index_update32",
                "index_update33",
                "index_update34",
                "index_update35",
                "index_update36",
                "index_update37",
                "index_update38",
                "index_update39",
                "index_update40",
                "index_update41",
                "index_update42",
                "index_update43",
                "index_update44",
                "index_update45",
                "index_update46",
                "index_update47",
                "index_update48",
                "index_update49",
                "index_update50",
                "index_update51",
                "index_update52",
                "index_update53",
                "index_update54",
                "index_update55",
                "index_update56",
                "index_update57",
                "index_update58",
                "index_update59",
                "index_update60",
                "index_update61",
                "index_update62",
                "index_update63",
                "index_update64",
                "index_update65",
                "index_update66",
                "index_update67",
                "index_update68",
                "index_update69",
                "index_update70",
                "index_update71",
                "index_update72",
                "index_update73",
                "index_update74",
                "index_update75",
                "index_update76",
                "index_update77",
                "index_update78",
                "index_update79",
                "index_update80",
                "index_update81",
                "index_update82",
                "index_update83",
                "index_update84",
                "index_update85",
                "index_update86",
                "index_update87",
                "index_update88",
                "index_update89",
                "index_update90",
                "index_update91",
                "index_update92",
                "index_update93",
                "index_update94",
                "index_update95",
                "index_update96",
                "index_update97",
                "index_update98",
                "index_update99",
                "index_update101",
                "index_update102",
                "index_update103",
                "index_update104",
                "index_update105",
                "index_update106",
                "index_update107",
                "index_update108",
                "index_update109",
                "index_update120",
                "index_update121",
                "index_update122",
                "index_update123",
                "index_update124",
                "index_update125",
                "index_update126",
                "index_update127",
                "index_update128",
                "index_update129",
                "index_update130",
                "index_update131",
                "index_update132",
                "index_update133",
                "index_update134",
                "index_update135",
                "index_update136",
                "index_update137",
                "index_update138",
                "index_update139",
                "index_update140",
                "index_update141",
                "index_update142",
                "index_update143",
                "index_update144",
                "index_update145",
                "index_update146",
                "index_update147",
                "index_update148",
                "index_update149",
                "index_update150",
                "index_update151",
                "index_update152",
                "index_update153",
                "index_update154",
                "index_update155",
                "index_update156",
                "index_update157",
                "index_update158",
                "index_update159",
                "index_update160",
                "index_update161",
                "index_update162",
                "index_update163",
                "index_update164",
                "index_update165",
                "index_update166",
                "index_update167",
                "index_update168",
                "index_update169",
                "index_update170",
                "index_update171",
                "index_update172",
                "index_update173",
                "index_update174",
                "index_update175",
                "index_update176",
                "index_update177",
                "index_update178",
                "index_update179",
                "index_update180",
                "index_update181",
                "index_update182",
                "index_update183",
                "index_update184",
                "index_update185",
                "index_update186",
                "index_update187",
                "index_update188",
                "index_update189",
                "index_update190",
                "index_update191",
                "index_update192",
                "index_update193",
                "index_update194",
                "index_update195",
                "index_update196",
                "index_update197",
                "index_update198",
                "index_update199",
                "index_update200",
                "index_update201",
                "index_update202",
                "index_update203",
                "index_update204",
                "index_update205",
                "index_update206",
                "index_update207",
                "index_update208",
                "index_update209",

                //analyze updates
                "analyze_update1",
                "analyze_update2",
                "analyze_update3",
                "analyze_update4",
                "analyze_update5",
                "analyze_update6",
                "analyze_update7",
                "analyze_update8",
                "analyze_update9",
                "analyze_update10",
                "analyze_update11",
                "analyze_update12",
                "analyze_update13",
                "analyze_update14",
                "analyze_update15",
                "analyze_update16",
                "analyze_update17",
                "analyze_update18",
                "analyze_update19",
                "analyze_update20",
                "analyze_update21",
                "analyze_update22",
                "analyze_update23",
                "analyze_update24",
                "analyze_update25",
                "analyze_update26",
                "analyze_update27",
                "analyze_update28",
                "analyze_update29",
                "analyze_update30",
                "analyze_update31",
                "analyze_update32",
                "analyze_update33",
                "analyze_update34",
                "analyze_update35",
                "analyze_update36",
                "analyze_update37",
                "analyze_update38",
                "analyze_update39",
                "analyze_update40",
                "analyze_update41",
                "analyze_update42",
                "analyze_update43",
                "analyze_update44",
                "analyze_update45",
                "analyze_update46",
                "analyze_update47",
                "analyze_update48",
                "analyze_update49",
                "analyze_update50",
            };
        }
        /// <summary>
        /// Index names follow the table_column_idx pattern, and SQLite requires an index name to be
        /// unique across the whole database, not per table, so the table prefix keeps
        /// acc_references_id_idx apart from brands_id_idx and the other id indexes. Plain CREATE
        /// INDEX without IF NOT EXISTS fails when an index of that name already exists, so this
        /// statement succeeds only on a database that lacks it.
        /// </summary>
        public string index_update1()
        {
            return "CREATE INDEX acc_references_id_idx ON acc_references (id);";
        }
        /// <summary>
        /// company_id appears on many tables here, and each table gets its own index because an
        /// SQLite index belongs to exactly one table; this one speeds lookups on acc_references
        /// only.
        /// </summary>
        public string index_update2()
        {
            return "CREATE INDEX acc_references_company_id_idx ON acc_references (company_id);";
        }
        /// <summary>
        /// The index is not declared UNIQUE, so duplicate id values in brands would not stop it
        /// from being built; it adds a lookup path and enforces nothing.
        /// </summary>
        public string index_update3()
        {
            return "CREATE INDEX brands_id_idx ON brands (id);";
        }
        public string index_update4()
        {
            return "CREATE INDEX brands_company_id_idx ON brands (company_id);";
        }
        /// <summary>
        /// Every index in this class is an ordinary B-tree over one column; SQLite stores each
        /// entry as the column value followed by the row's rowid, so rows sharing a value sit next
        /// to each other in rowid order.
        /// </summary>
        public string index_update5()
        {
            return "CREATE INDEX clients_id_idx ON clients (id);";
        }
        public string index_update6()
        {
            return "CREATE INDEX clients_company_id_idx ON clients (id);";
        }
        /// <summary>
        /// Indexing name lets an equality lookup, or a range such as name &gt;= 'A' AND name &lt;
        /// 'B', seek straight into the index; a pattern that starts with a wildcard cannot use it
        /// as a seek.
        /// </summary>
        public string index_update7()
        {
            return "CREATE INDEX clients_name_idx ON clients (name);";
        }
        /// <summary>
        /// companies receives only an id index, while most other tables here pair id with
        /// company_id.
        /// </summary>
        public string index_update8()
        {
            return "CREATE INDEX companies_id_idx ON companies (id);";
        }
        /// <summary>
        /// currencies gets three indexes, on id, company_id and nativeDescription, created in that
        /// order by index_update9 through index_update11.
        /// </summary>
        public string index_update9()
        {
            return "CREATE INDEX currencies_id_idx ON currencies (id);";
        }
        public string index_update10()
        {
            return "CREATE INDEX currencies_company_id_idx ON currencies (company_id);";
        }
        public string index_update11()
        {
            // An index on nativeDescription lets a currency be found by its text value without
            // scanning the table; NULL values are indexed too, so rows lacking a description still
            // have entries.
            return "CREATE INDEX currencies_nativeDescription_idx ON currencies (nativeDescription);";
        }
        public string index_update12()
        {
            // disc_sellprice_matrices gets six indexes, on id, item_id, client_id, cash_client_id
            // and the two date bounds, from index_update12 through index_update17.
            return "CREATE INDEX disc_sellprice_matrices_id_idx ON disc_sellprice_matrices (id);";
        }
        public string index_update13()
        {
            return "CREATE INDEX disc_sellprice_matrices_item_id_idx ON disc_sellprice_matrices (item_id);";
        }
        public string index_update14()
        {
            return "CREATE INDEX disc_sellprice_matrices_client_id_idx ON disc_sellprice_matrices (client_id);";
        }
        public string index_update15()
        {
            // cash_client_id and client_id are indexed separately, so a lookup by either column
            // can seek its own index rather than scan the table.
            return "CREATE INDEX disc_sellprice_matrices_cash_client_id_idx ON disc_sellprice_matrices (cash_client_id);";
        }
        public string index_update16()
        {
            // fromDateInt and toDateInt get separate indexes, so a condition such as fromDateInt
            // <= X can range-scan this one while a condition on toDateInt uses the next; a single
            // lookup usually seeks through just one of them.
            return "CREATE INDEX disc_sellprice_matrices_fromDateInt_idx ON disc_sellprice_matrices (fromDateInt);";
        }
        public string index_update17()
        {
            return "CREATE INDEX disc_sellprice_matrices_toDateInt_idx ON disc_sellprice_matrices (toDateInt);";
        }
        public string index_update18()
        {
            // fattmerchant_terminals receives only its id index in this class.
            return "CREATE INDEX fattmerchant_terminals_id_idx ON fattmerchant_terminals (id);";
        }
        public string index_update19()
        {
            // gasoline_items gets three indexes, on id, company_id and item_id, from
            // index_update19 through index_update21.
            return "CREATE INDEX gasoline_items_id_idx ON gasoline_items (id);";
        }
        public string index_update20()
        {
            return "CREATE INDEX gasoline_items_company_id_idx ON gasoline_items (company_id);";
        }
        public string index_update21()
        {
            return "CREATE INDEX gasoline_items_item_id_idx ON gasoline_items (item_id);";
        }
        public string index_update22()
        {
            // gasoline_pump_nozzle_items gets four indexes, on id, item_id, zone_id and
            // pos_warehouse_id, from index_update22 through index_update25.
            return "CREATE INDEX gasoline_pump_nozzle_items_id_idx ON gasoline_pump_nozzle_items (id);";
        }
        public string index_update23()
        {
            return "CREATE INDEX gasoline_pump_nozzle_items_item_id_idx ON gasoline_pump_nozzle_items (item_id);";
        }
        public string index_update24()
        {
            return "CREATE INDEX gasoline_pump_nozzle_items_zone_id_idx ON gasoline_pump_nozzle_items (zone_id);";
        }
        public string index_update25()
        {
            return "CREATE INDEX gasoline_pump_nozzle_items_pos_warehouse_id_idx ON gasoline_pump_nozzle_items (pos_warehouse_id);";
        }
        public string index_update26()
        {
            // The mixed-items table repeats the item_id, zone_id and pos_warehouse_id indexes of
            // gasoline_pump_nozzle_items and adds pump_nozzle_item_id, five indexes in all.
            return "CREATE INDEX gasoline_pump_nozzle_mixed_items_id_idx ON gasoline_pump_nozzle_mixed_items (id);";
        }
        public string index_update27()
        {
            // With pump_nozzle_item_id indexed, the mixed rows belonging to one nozzle item are
            // found by seeking to that value and reading forward, rather than checking every row.
            return "CREATE INDEX gasoline_pump_nozzle_mixed_items_pump_nozzle_item_id_idx ON gasoline_pump_nozzle_mixed_items (pump_nozzle_item_id);";
        }
        public string index_update28()
        {
            return "CREATE INDEX gasoline_pump_nozzle_mixed_items_item_id_idx ON gasoline_pump_nozzle_mixed_items (item_id);";
        }
        public string index_update29()
        {
            return "CREATE INDEX gasoline_pump_nozzle_mixed_items_zone_id_idx ON gasoline_pump_nozzle_mixed_items (zone_id);";
        }
        public string index_update30()
        {
            return "CREATE INDEX gasoline_pump_nozzle_mixed_items_pos_warehouse_id_idx ON gasoline_pump_nozzle_mixed_items (pos_warehouse_id);";
        }
        public string index_update31()
        {
            // groups gets two indexes, on id and company_id.
            return "CREATE INDEX groups_id_idx ON groups (id);";
        }
        public string index_update32()
        {
            return "CREATE INDEX groups_company_id_idx ON groups (company_id);";
        }
        public string index_update33()
        {
            // invoice_payments gets five indexes, on id, company_id, stock_mvtheader_id,
            // account_id and credit_card_payment_id, from index_update33 through index_update37.
            return "CREATE INDEX invoice_payments_id_idx ON invoice_payments (id);";
        }
        public string index_update34()
        {
            return "CREATE INDEX invoice_payments_company_id_idx ON invoice_payments (company_id);";
        }
        public string index_update35()
        {
            // Indexing stock_mvtheader_id lets every payment carrying one header value be
            // collected by a single index seek.
            return "CREATE INDEX invoice_payments_stock_mvtheader_id_idx ON invoice_payments (stock_mvtheader_id);";
        }
        public string index_update36()
        {
            return "CREATE INDEX invoice_payments_account_id_idx ON invoice_payments (account_id);";
        }
        public string index_update37()
        {
            return "CREATE INDEX invoice_payments_credit_card_payment_id_idx ON invoice_payments (credit_card_payment_id);";
        }
        public string index_update38()
        {
            // items gets six indexes, on id, company_id, barCode, code, isActive and name, from
            // index_update38 through index_update43.
            return "CREATE INDEX items_id_idx ON items (id);";
        }
        public string index_update39()
        {
            return "CREATE INDEX items_company_id_idx ON items (company_id);";
        }
        public string index_update40()
        {
            // SQLite matches identifiers without regard to ASCII letter case, so barCode here
            // resolves to the column whether the table declared it as barCode or barcode.
            return "CREATE INDEX items_barCode_idx ON items (barCode);";
        }
        public string index_update41()
        {
            return "CREATE INDEX items_code_idx ON items (code);";
        }
        public string index_update42()
        {
            // Once analyze_update13 runs, sqlite_stat1 records the average number of items rows
            // sharing each isActive value, which the planner weighs when deciding whether to use
            // this index at all.
            return "CREATE INDEX items_isActive_idx ON items (isActive);";
        }
        public string index_update43()
        {
            return "CREATE INDEX items_name_idx ON items (name);";
        }
        public string index_update44()
        {
            // loyalty_card_allocations gets four indexes, on id, company_id, client_id and
            // cardNbr, from index_update44 through index_update47.
            return "CREATE INDEX loyalty_card_allocations_id_idx ON loyalty_card_allocations (id);";
        }
        public string index_update45()
        {
            return "CREATE INDEX loyalty_card_allocations_company_id_idx ON loyalty_card_allocations (company_id);";
        }
        public string index_update46()
        {
            return "CREATE INDEX loyalty_card_allocations_client_id_idx ON loyalty_card_allocations (client_id);";
        }
        public string index_update47()
        {
            // The cardNbr index lets an allocation be found from a card number by seek rather than
            // by a full table scan.
            return "CREATE INDEX loyalty_card_allocations_cardNbr_idx ON loyalty_card_allocations (cardNbr);";
        }
        public string index_update48()
        {
            // nonscannable_items receives only its id index in this class.
            return "CREATE INDEX nonscannable_items_id_idx ON nonscannable_items (id);";
        }
        public string index_update49()
        {
            // order_mvtdetails gets four indexes, on id, header_id, company_id and item_id, from
            // index_update49 through index_update52.
            return "CREATE INDEX order_mvtdetails_id_idx ON order_mvtdetails (id);";
        }
        public string index_update50()
        {
            // With header_id indexed, fetching all rows whose header_id is 7 seeks to the first
            // index entry holding 7 and reads forward until the value changes, instead of scanning
            // every row.
            return "CREATE INDEX order_mvtdetails_header_id_idx ON order_mvtdetails (header_id);";
        }
        public string index_update51()
        {
            return "CREATE INDEX order_mvtdetails_company_id_idx ON order_mvtdetails (company_id);";
        }
        public string index_update52()
        {
            return "CREATE INDEX order_mvtdetails_item_id_idx ON order_mvtdetails (item_id);";
        }
        public string index_update53()
        {
            // order_mvtdetails_extra gets two indexes, on id and header_id; its index names keep
            // the full table name as prefix so they do not collide with the order_mvtdetails ones.
            return "CREATE INDEX order_mvtdetails_extra_id_idx ON order_mvtdetails_extra (id);";
        }
        public string index_update54()
        {
            return "CREATE INDEX order_mvtdetails_extra_header_id_idx ON order_mvtdetails_extra (header_id);";
        }
        public string index_update55()
        {
            // order_mvtdetails_nonscannable gets four indexes, on id, header_id, company_id and
            // item_id, the same column set as order_mvtdetails.
            return "CREATE INDEX order_mvtdetails_nonscannable_id_idx ON order_mvtdetails_nonscannable (id);";
        }
        public string index_update56()
        {
            return "CREATE INDEX order_mvtdetails_nonscannable_header_id_idx ON order_mvtdetails_nonscannable (header_id);";
        }
        public string index_update57()
        {
            return "CREATE INDEX order_mvtdetails_nonscannable_company_id_idx ON order_mvtdetails_nonscannable (company_id);";
        }
        public string index_update58()
        {
            return "CREATE INDEX order_mvtdetails_nonscannable_item_id_idx ON order_mvtdetails_nonscannable (item_id);";
        }
        public string index_update59()
        {
            // order_mvtheaders gets five indexes, on id, company_id, client_id, toSync and
            // shift_id, from index_update59 through index_update63.
            return "CREATE INDEX order_mvtheaders_id_idx ON order_mvtheaders (id);";
        }
        public string index_update60()
        {
            return "CREATE INDEX order_mvtheaders_company_id_idx ON order_mvtheaders (company_id);";
        }
        public string index_update61()
        {
            return "CREATE INDEX order_mvtheaders_client_id_idx ON order_mvtheaders (client_id);";
        }
        public string index_update62()
        {
            // The toSync index lets rows holding one toSync value be read in a single seek; SQLite
            // indexes columns of any type, so this works whatever values the column holds.
            return "CREATE INDEX order_mvtheaders_toSync_idx ON order_mvtheaders (toSync);";
        }
        public string index_update63()
        {
            return "CREATE INDEX order_mvtheaders_shift_id_idx ON order_mvtheaders (shift_id);";
        }
        public string index_update64()
        {
            // pos_credit_card_accounts gets three indexes, on id, company_id and account_id.
            return "CREATE INDEX pos_credit_card_accounts_id_idx ON pos_credit_card_accounts (id);";
        }
        public string index_update65()
        {
            return "CREATE INDEX pos_credit_card_accounts_company_id_idx ON pos_credit_card_accounts (company_id);";
        }
        public string index_update66()
        {
            return "CREATE INDEX pos_credit_card_accounts_account_id_idx ON pos_credit_card_accounts (account_id);";
        }
        public string index_update67()
        {
            // pos_drawer gets two indexes, on id and shift_id; the shift_id one lets all drawer
            // rows for one shift be found by seek.
            return "CREATE INDEX pos_drawer_id_idx ON pos_drawer (id);";
        }
        public string index_update68()
        {
            return "CREATE INDEX pos_drawer_shift_id_idx ON pos_drawer (shift_id);";
        }
        public string index_update69()
        {
            // pos_other_payment_options gets three indexes, on id, company_id and account_id.
            return "CREATE INDEX pos_other_payment_options_id_idx ON pos_other_payment_options (id);";
        }
        public string index_update70()
        {
            return "CREATE INDEX pos_other_payment_options_company_id_idx ON pos_other_payment_options (company_id);";
        }
        public string index_update71()
        {
            return "CREATE INDEX pos_other_payment_options_account_id_idx ON pos_other_payment_options (account_id);";
        }
        public string index_update72()
        {
            // pos_pay_settings gets four indexes, on id, company_id, warehouse_id and account_id,
            // from index_update72 through index_update75.
            return "CREATE INDEX pos_pay_settings_id_idx ON pos_pay_settings (id);";
        }
        public string index_update73()
        {
            return "CREATE INDEX pos_pay_settings_company_id_idx ON pos_pay_settings (company_id);";
        }
        public string index_update74()
        {
            return "CREATE INDEX pos_pay_settings_warehouse_id_idx ON pos_pay_settings (warehouse_id);";
        }
        public string index_update75()
        {
            return "CREATE INDEX pos_pay_settings_account_id_idx ON pos_pay_settings (account_id);";
        }
        public string index_update76()
        {
            // pos_pinned_items gets three indexes, on id, item_id and category.
            return "CREATE INDEX pos_pinned_items_id_idx ON pos_pinned_items (id);";
        }
        public string index_update77()
        {
            return "CREATE INDEX pos_pinned_items_item_id_idx ON pos_pinned_items (item_id);";
        }
        public string index_update78()
        {
            return "CREATE INDEX pos_pinned_items_category_idx ON pos_pinned_items (category);";
        }
        public string index_update79()
        {
            // pos_settings gets eight indexes, from index_update79 through index_update86,
            // covering id, company_id, pos_id, register_number, warehouse_id, zone_id and the two
            // default cash ids.
            return "CREATE INDEX pos_settings_id_idx ON pos_settings (id);";
        }
        public string index_update80()
        {
            return "CREATE INDEX pos_settings_company_id_idx ON pos_settings (company_id);";
        }
        public string index_update81()
        {
            return "CREATE INDEX pos_settings_pos_id_idx ON pos_settings (pos_id);";
        }
        public string index_update82()
        {
            return "CREATE INDEX pos_settings_register_number_idx ON pos_settings (register_number);";
        }
        public string index_update83()
        {
            return "CREATE INDEX pos_settings_warehouse_id_idx ON pos_settings (warehouse_id);";
        }
        public string index_update84()
        {
            return "CREATE INDEX pos_settings_zone_id_idx ON pos_settings (zone_id);";
        }
        public string index_update85()
        {
            return "CREATE INDEX pos_settings_default_cash_group_id_idx ON pos_settings (default_cash_group_id);";
        }
        public string index_update86()
        {
            return "CREATE INDEX pos_settings_default_cash_client_id_idx ON pos_settings (default_cash_client_id);";
        }
        public string index_update87()
        {
            // pos_shifts receives its indexes in the run that starts here, covering id,
            // company_id, warehouse_id, registerNumber, toSync, the opening and closing dates and
            // times, the three user ids and shiftNumber.
            return "CREATE INDEX pos_shifts_id_idx ON pos_shifts (id);";
        }
        public string index_update88()
        {
            return "CREATE INDEX pos_shifts_company_id_idx ON pos_shifts (company_id);";
        }
        public string index_update89()
        {
            return "CREATE INDEX pos_shifts_warehouse_id_idx ON pos_shifts (warehouse_id);";
        }
        public string index_update90()
        {
            return "CREATE INDEX pos_shifts_registerNumber_idx ON pos_shifts (registerNumber);";
        }
        public string index_update91()
        {
            return "CREATE INDEX pos_shifts_toSync_idx ON pos_shifts (toSync);";
        }
        public string index_update92()
        {
            // Date and time are indexed separately, so a seek can narrow rows by dayOpenedOnDate
            // alone; ordering by date and then time still sorts the matching rows after that seek.
            return "CREATE INDEX pos_shifts_dayOpenedOnDate_idx ON pos_shifts (dayOpenedOnDate);";
        }
        public string index_update93()
        {
            return "CREATE INDEX pos_shifts_dayOpenedOnTime_idx ON pos_shifts (dayOpenedOnTime);";
        }
        public string index_update94()
        {
            // user_o_id, user_c_id and user_day_c_id each get their own index, so a lookup by any
            // one user column seeks directly without touching the others.
            return "CREATE INDEX pos_shifts_user_o_id_idx ON pos_shifts (user_o_id);";
        }
        public string index_update95()
        {
            return "CREATE INDEX pos_shifts_openedOnDate_idx ON pos_shifts (openedOnDate);";
        }
        public string index_update96()
        {
            return "CREATE INDEX pos_shifts_openedOnTime_idx ON pos_shifts (openedOnTime);";
        }
        public string index_update97()
        {
            return "CREATE INDEX pos_shifts_user_c_id_idx ON pos_shifts (user_c_id);";
        }
        public string index_update98()
        {
            return "CREATE INDEX pos_shifts_closedOnDate_idx ON pos_shifts (closedOnDate);";
        }
        public string index_update99()
        {
            return "CREATE INDEX pos_shifts_closedOnTime_idx ON pos_shifts (closedOnTime);";
        }
        public string index_update100()
        {
            return "CREATE INDEX pos_shifts_dayClosedOnDate_idx ON pos_shifts (dayClosedOnDate);";
        }
        public string index_update101()
        {
            return "CREATE INDEX pos_shifts_dayClosedOnTime_idx ON pos_shifts (dayClosedOnTime);";
        }
        public string index_update102()
        {
            return "CREATE INDEX pos_shifts_user_day_c_id_idx ON pos_shifts (user_day_c_id);";
        }
        public string index_update103()
        {
            // The shiftNumber index supports lookups and ordering by shift number on pos_shifts
            // alone; scm_inventory_audit gets its own shiftNumber index further down.
            return "CREATE INDEX pos_shifts_shiftNumber_idx ON pos_shifts (shiftNumber);";
        }
        public string index_update104()
        {
            // pos_system_preferences gets three indexes, on id, preferenceDescription and
            // preferenceValue, so a row can be found from any one of the three.
            return "CREATE INDEX pos_system_preferences_id_idx ON pos_system_preferences (id);";
        }
        public string index_update105()
        {
            return "CREATE INDEX pos_system_preferences_preferenceDescription_idx ON pos_system_preferences (preferenceDescription);";
        }
        public string index_update106()
        {
            return "CREATE INDEX pos_system_preferences_preferenceValue_idx ON pos_system_preferences (preferenceValue);";
        }
        public string index_update107()
        {
            // salesmen gets three indexes, on id, company_id and user_id.
            return "CREATE INDEX salesmen_id_idx ON salesmen (id);";
        }
        public string index_update108()
        {
            return "CREATE INDEX salesmen_company_id_idx ON salesmen (company_id);";
        }
        public string index_update109()
        {
            return "CREATE INDEX salesmen_user_id_idx ON salesmen (user_id);";
        }
        public string index_update120()
        {
            // scm_cashout_accounts gets four indexes, on id, company_id, warehouse_id and
            // account_id, from index_update120 through index_update123.
            return "CREATE INDEX scm_cashout_accounts_id_idx ON scm_cashout_accounts (id);";
        }
        public string index_update121()
        {
            return "CREATE INDEX scm_cashout_accounts_company_id_idx ON scm_cashout_accounts (company_id);";
        }
        public string index_update122()
        {
            return "CREATE INDEX scm_cashout_accounts_warehouse_id_idx ON scm_cashout_accounts (warehouse_id);";
        }
        public string index_update123()
        {
            return "CREATE INDEX scm_cashout_accounts_account_id_idx ON scm_cashout_accounts (account_id);";
        }
        public string index_update124()
        {
            // scm_cashout_details gets four indexes, on id, cashout_id, cashout_account_id and
            // account_id, from index_update124 through index_update127.
            return "CREATE INDEX scm_cashout_details_id_idx ON scm_cashout_details (id);";
        }
        public string index_update125()
        {
            return "CREATE INDEX scm_cashout_details_cashout_id_idx ON scm_cashout_details (cashout_id);";
        }
        public string index_update126()
        {
            return "CREATE INDEX scm_cashout_details_cashout_account_id_idx ON scm_cashout_details (cashout_account_id);";
        }
        public string index_update127()
        {
            return "CREATE INDEX scm_cashout_details_account_id_idx ON scm_cashout_details (account_id);";
        }
        public string index_update128()
        {
            // scm_cashouts gets seven indexes, from index_update128 through index_update134,
            // ending with registerNumber, toSync and cashoutType.
            return "CREATE INDEX scm_cashouts_id_idx ON scm_cashouts (id);";
        }
        public string index_update129()
        {
            return "CREATE INDEX scm_cashouts_company_id_idx ON scm_cashouts (company_id);";
        }
        public string index_update130()
        {
            return "CREATE INDEX scm_cashouts_shift_id_idx ON scm_cashouts (shift_id);";
        }
        public string index_update131()
        {
            return "CREATE INDEX scm_cashouts_warehouse_id_idx ON scm_cashouts (warehouse_id);";
        }
        public string index_update132()
        {
            return "CREATE INDEX scm_cashouts_registerNumber_idx ON scm_cashouts (registerNumber);";
        }
        public string index_update133()
        {
            return "CREATE INDEX scm_cashouts_toSync_idx ON scm_cashouts (toSync);";
        }
        public string index_update134()
        {
            return "CREATE INDEX scm_cashouts_cashoutType_idx ON scm_cashouts (cashoutType);";
        }
        public string index_update135()
        {
            // scm_inventory_audit gets seven indexes, from index_update135 through
            // index_update141, on id, company_id, posWarehouse_id, register, shift_id, shiftNumber
            // and item_id.
            return "CREATE INDEX scm_inventory_audit_id_idx ON scm_inventory_audit (id);";
        }
        public string index_update136()
        {
            return "CREATE INDEX scm_inventory_audit_company_id_idx ON scm_inventory_audit (company_id);";
        }
        public string index_update137()
        {
            return "CREATE INDEX scm_inventory_audit_posWarehouse_id_idx ON scm_inventory_audit (posWarehouse_id);";
        }
        public string index_update138()
        {
            return "CREATE INDEX scm_inventory_audit_register_idx ON scm_inventory_audit (register);";
        }
        public string index_update139()
        {
            return "CREATE INDEX scm_inventory_audit_shift_id_idx ON scm_inventory_audit (shift_id);";
        }
        public string index_update140()
        {
            return "CREATE INDEX scm_inventory_audit_shiftNumber_idx ON scm_inventory_audit (shiftNumber);";
        }
        public string index_update141()
        {
            return "CREATE INDEX scm_inventory_audit_item_id_idx ON scm_inventory_audit (item_id);";
        }
        public string index_update142()
        {
            // scm_prize_items gets five indexes, on id, company_id, item_id, account_id and
            // itemType, from index_update142 through index_update146.
            return "CREATE INDEX scm_prize_items_id_idx ON scm_prize_items (id);";
        }
        public string index_update143()
        {
            return "CREATE INDEX scm_prize_items_company_id_idx ON scm_prize_items (company_id);";
        }
        public string index_update144()
        {
            return "CREATE INDEX scm_prize_items_item_id_idx ON scm_prize_items (item_id);";
        }
        public string index_update145()
        {
            return "CREATE INDEX scm_prize_items_account_id_idx ON scm_prize_items (account_id);";
        }
        public string index_update146()
        {
            return "CREATE INDEX scm_prize_items_itemType_idx ON scm_prize_items (itemType);";
        }
        public string index_update147()
        {
            // stock_mvtdetails gets eight indexes, from index_update147 through index_update154,
            // including three on text-like number and code columns.
            return "CREATE INDEX stock_mvtdetails_id_idx ON stock_mvtdetails (id);";
        }
        public string index_update148()
        {
            return "CREATE INDEX stock_mvtdetails_header_id_idx ON stock_mvtdetails (header_id);";
        }
        public string index_update149()
        {
            return "CREATE INDEX stock_mvtdetails_company_id_idx ON stock_mvtdetails (company_id);";
        }
        public string index_update150()
        {
            return "CREATE INDEX stock_mvtdetails_item_id_idx ON stock_mvtdetails (item_id);";
        }
        public string index_update151()
        {
            return "CREATE INDEX stock_mvtdetails_warehouse_id_idx ON stock_mvtdetails (warehouse_id);";
        }
        public string index_update152()
        {
            // The giftCardNumber index lets detail rows for one card number be found by seek; rows
            // with NULL in that column still get index entries, since SQLite indexes NULLs too.
            return "CREATE INDEX stock_mvtdetails_giftCardNumber_idx ON stock_mvtdetails (giftCardNumber);";
        }
        public string index_update153()
        {
            return "CREATE INDEX stock_mvtdetails_itemCode_idx ON stock_mvtdetails (itemCode);";
        }
        public string index_update154()
        {
            return "CREATE INDEX stock_mvtdetails_loyaltyCardNumber_idx ON stock_mvtdetails (loyaltyCardNumber);";
        }
        public string index_update155()
        {
            // stock_mvtdetails_extra gets two indexes, on id and header_id.
            return "CREATE INDEX stock_mvtdetails_extra_id_idx ON stock_mvtdetails_extra (id);";
        }
        public string index_update156()
        {
            return "CREATE INDEX stock_mvtdetails_extra_header_id_idx ON stock_mvtdetails_extra (header_id);";
        }
        public string index_update157()
        {
            // stock_mvtdetails_hold gets four indexes, on id, header_id, company_id and item_id,
            // from index_update157 through index_update160.
            return "CREATE INDEX stock_mvtdetails_hold_id_idx ON stock_mvtdetails_hold (id);";
        }
        public string index_update158()
        {
            return "CREATE INDEX stock_mvtdetails_hold_header_id_idx ON stock_mvtdetails_hold (header_id);";
        }
        public string index_update159()
        {
            return "CREATE INDEX stock_mvtdetails_hold_company_id_idx ON stock_mvtdetails_hold (company_id);";
        }
        public string index_update160()
        {
            return "CREATE INDEX stock_mvtdetails_hold_item_id_idx ON stock_mvtdetails_hold (item_id);";
        }
        public string index_update161()
        {
            // stock_mvtdetails_nonscannable gets three indexes, on id, header_id and company_id.
            return "CREATE INDEX stock_mvtdetails_nonscannable_id_idx ON stock_mvtdetails_nonscannable (id);";
        }
        public string index_update162()
        {
            return "CREATE INDEX stock_mvtdetails_nonscannable_header_id_idx ON stock_mvtdetails_nonscannable (header_id);";
        }
        public string index_update163()
        {
            return "CREATE INDEX stock_mvtdetails_nonscannable_company_id_idx ON stock_mvtdetails_nonscannable (company_id);";
        }
        public string index_update164()
        {
            // stock_mvtdetails_nonscannable_hold gets five indexes, from index_update164 through
            // index_update168, adding mainLineNbr to the usual id, header_id, company_id and
            // item_id.
            return "CREATE INDEX stock_mvtdetails_nonscannable_hold_id_idx ON stock_mvtdetails_nonscannable_hold (id);";
        }
        public string index_update165()
        {
            return "CREATE INDEX stock_mvtdetails_nonscannable_hold_header_id_idx ON stock_mvtdetails_nonscannable_hold (header_id);";
        }
        public string index_update166()
        {
            return "CREATE INDEX stock_mvtdetails_nonscannable_hold_company_id_idx ON stock_mvtdetails_nonscannable_hold (company_id);";
        }
        public string index_update167()
        {
            return "CREATE INDEX stock_mvtdetails_nonscannable_hold_item_id_idx ON stock_mvtdetails_nonscannable_hold (item_id);";
        }
        public string index_update168()
        {
            // Indexing mainLineNbr lets every row carrying one line-number value be read in a
            // single seek instead of a scan.
            return "CREATE INDEX stock_mvtdetails_nonscannable_hold_mainLineNbr_idx ON stock_mvtdetails_nonscannable_hold (mainLineNbr);";
        }
        public string index_update169()
        {
            // stock_mvtheaders gets ten indexes, from index_update169 through index_update178,
            // including the numeric columns eoiDiscount, vat and vatLc.
            return "CREATE INDEX stock_mvtheaders_id_idx ON stock_mvtheaders (id);";
        }
        public string index_update170()
        {
            return "CREATE INDEX stock_mvtheaders_company_id_idx ON stock_mvtheaders (company_id);";
        }
        public string index_update171()
        {
            return "CREATE INDEX stock_mvtheaders_client_id_idx ON stock_mvtheaders (client_id);";
        }
        public string index_update172()
        {
            // Because index entries are sorted by value, this index serves range conditions such
            // as eoiDiscount > 0 as well as equality lookups.
            return "CREATE INDEX stock_mvtheaders_eoiDiscount_idx ON stock_mvtheaders (eoiDiscount);";
        }
        public string index_update173()
        {
            return "CREATE INDEX stock_mvtheaders_vat_idx ON stock_mvtheaders (vat);";
        }
        public string index_update174()
        {
            return "CREATE INDEX stock_mvtheaders_vatLc_idx ON stock_mvtheaders (vatLc);";
        }
        public string index_update175()
        {
            return "CREATE INDEX stock_mvtheaders_posWarehouse_id_idx ON stock_mvtheaders (posWarehouse_id);";
        }
        public string index_update176()
        {
            return "CREATE INDEX stock_mvtheaders_cashClient_id_idx ON stock_mvtheaders (cashClient_id);";
        }
        public string index_update177()
        {
            return "CREATE INDEX stock_mvtheaders_shift_id_idx ON stock_mvtheaders (shift_id);";
        }
        public string index_update178()
        {
            return "CREATE INDEX stock_mvtheaders_register_number_idx ON stock_mvtheaders (register_number);";
        }
        public string index_update179()
        {
            // stock_mvtheaders_hold gets eleven indexes, index_update179 through index_update189,
            // mirroring stock_mvtheaders and adding stock_mvtheader_id; for example table
            // stock_mvtheaders_hold with column posWarehouse_id yields
            // stock_mvtheaders_hold_posWarehouse_id_idx.
            return "CREATE INDEX stock_mvtheaders_hold_id_idx ON stock_mvtheaders_hold (id);";
        }
        public string index_update180()
        {
            return "CREATE INDEX stock_mvtheaders_hold_company_id_idx ON stock_mvtheaders_hold (company_id);";
        }
        public string index_update181()
        {
            return "CREATE INDEX stock_mvtheaders_hold_client_id_idx ON stock_mvtheaders_hold (client_id);";
        }
        public string index_update182()
        {
            return "CREATE INDEX stock_mvtheaders_hold_eoiDiscount_idx ON stock_mvtheaders_hold (eoiDiscount);";
        }
        public string index_update183()
        {
            return "CREATE INDEX stock_mvtheaders_hold_vat_idx ON stock_mvtheaders_hold (vat);";
        }
        public string index_update184()
        {
            return "CREATE INDEX stock_mvtheaders_hold_vatLc_idx ON stock_mvtheaders_hold (vatLc);";
        }
        public string index_update185()
        {
            return "CREATE INDEX stock_mvtheaders_hold_posWarehouse_id_idx ON stock_mvtheaders_hold (posWarehouse_id);";
        }
        public string index_update186()
        {
            return "CREATE INDEX stock_mvtheaders_hold_cashClient_id_idx ON stock_mvtheaders_hold (cashClient_id);";
        }
        public string index_update187()
        {
            return "CREATE INDEX stock_mvtheaders_hold_shift_id_idx ON stock_mvtheaders_hold (shift_id);";
        }
        public string index_update188()
        {
            return "CREATE INDEX stock_mvtheaders_hold_register_number_idx ON stock_mvtheaders_hold (register_number);";
        }
        public string index_update189()
        {
            // The stock_mvtheader_id index lets held headers carrying one stock_mvtheader_id value
            // be found by seek.
            return "CREATE INDEX stock_mvtheaders_hold_stock_mvtheader_id_idx ON stock_mvtheaders_hold (stock_mvtheader_id);";
        }
        public string index_update190()
        {
            // stock_parameters gets two indexes, on id and company_id.
            return "CREATE INDEX stock_parameters_id_idx ON stock_parameters (id);";
        }
        public string index_update191()
        {
            return "CREATE INDEX stock_parameters_company_id_idx ON stock_parameters (company_id);";
        }
        public string index_update192()
        {
            // sub_groups gets two indexes, on id and company_id.
            return "CREATE INDEX sub_groups_id_idx ON sub_groups (id);";
        }
        public string index_update193()
        {
            return "CREATE INDEX sub_groups_company_id_idx ON sub_groups (company_id);";
        }
        public string index_update194()
        {
            // user_groups receives only its id index in this class.
            return "CREATE INDEX user_groups_id_idx ON user_groups (id);";
        }
        public string index_update195()
        {
            // user_permissions gets six indexes, on id, company_id, user_id, action, permission
            // and allowed, from index_update195 through index_update200.
            return "CREATE INDEX user_permissions_id_idx ON user_permissions (id);";
        }
        public string index_update196()
        {
            return "CREATE INDEX user_permissions_company_id_idx ON user_permissions (company_id);";
        }
        public string index_update197()
        {
            return "CREATE INDEX user_permissions_user_id_idx ON user_permissions (user_id);";
        }
        public string index_update198()
        {
            // action and permission are indexed separately, so a lookup filtering on both seeks
            // through one index and checks the other column row by row.
            return "CREATE INDEX user_permissions_action_idx ON user_permissions (action);";
        }
        public string index_update199()
        {
            return "CREATE INDEX user_permissions_permission_idx ON user_permissions (permission);";
        }
        public string index_update200()
        {
            return "CREATE INDEX user_permissions_allowed_idx ON user_permissions (allowed);";
        }
        public string index_update201()
        {
            // user_profiles gets two indexes, on id and user_id.
            return "CREATE INDEX user_profiles_id_idx ON user_profiles (id);";
        }
        public string index_update202()
        {
            return "CREATE INDEX user_profiles_user_id_idx ON user_profiles (user_id);";
        }
        public string index_update203()
        {
            // users gets two indexes, on id and username.
            return "CREATE INDEX users_id_idx ON users (id);";
        }
        public string index_update204()
        {
            // The index is not UNIQUE, so duplicate usernames already in the table do not make
            // this statement fail.
            return "CREATE INDEX users_username_idx ON users (username);";
        }
        public string index_update205()
        {
            // warehouses gets two indexes, on id and company_id.
            return "CREATE INDEX warehouses_id_idx ON warehouses (id);";
        }
        public string index_update206()
        {
            return "CREATE INDEX warehouses_company_id_idx ON warehouses (company_id);";
        }
        public string index_update207()
        {
            // zones gets three indexes, on id, company_id and warehouse_id; index_update209 is the
            // final index step in the array.
            return "CREATE INDEX zones_id_idx ON zones (id);";
        }
        public string index_update208()
        {
            return "CREATE INDEX zones_company_id_idx ON zones (company_id);";
        }
        public string index_update209()
        {
            return "CREATE INDEX zones_warehouse_id_idx ON zones (warehouse_id);";
        }


        /// <summary>
        /// ANALYZE with a table name makes SQLite read each index on that table and write one row
        /// per index into sqlite_stat1, recording the row count and the average rows per distinct
        /// value. The table must exist, or the statement fails with an error.
        /// </summary>
        public string analyze_update1()
        {
            return "ANALYZE acc_references;";
        }
        public string analyze_update2()
        {
            return "ANALYZE brands;";
        }
        public string analyze_update3()
        {
            // clients is analyzed after its three indexes from index_update5 through
            // index_update7, so each of them gets a statistics row.
            return "ANALYZE clients;";
        }
        public string analyze_update4()
        {
            return "ANALYZE companies;";
        }
        public string analyze_update5()
        {
            return "ANALYZE currencies;";
        }
        public string analyze_update6()
        {
            return "ANALYZE disc_sellprice_matrices;";
        }
        public string analyze_update7()
        {
            return "ANALYZE fattmerchant_terminals;";
        }
        public string analyze_update8()
        {
            return "ANALYZE gasoline_items;";
        }
        public string analyze_update9()
        {
            return "ANALYZE gasoline_pump_nozzle_items;";
        }
        public string analyze_update10()
        {
            // Each analyze step names one table, so the work of gathering statistics is split into
            // fifty separate statements instead of one database-wide ANALYZE.
            return "ANALYZE gasoline_pump_nozzle_mixed_items;";
        }
        public string analyze_update11()
        {
            return "ANALYZE groups;";
        }
        public string analyze_update12()
        {
            return "ANALYZE invoice_payments;";
        }
        public string analyze_update13()
        {
            // For example, if items holds 1000 rows and its two isActive values cover 500 rows
            // each, the sqlite_stat1 row for items_isActive_idx reads "1000 500".
            return "ANALYZE items;";
        }
        public string analyze_update14()
        {
            return "ANALYZE loyalty_card_allocations;";
        }
        public string analyze_update15()
        {
            return "ANALYZE nonscannable_items;";
        }
        public string analyze_update16()
        {
            return "ANALYZE order_mvtdetails;";
        }
        public string analyze_update17()
        {
            return "ANALYZE order_mvtdetails_extra;";
        }
        public string analyze_update18()
        {
            return "ANALYZE order_mvtdetails_nonscannable;";
        }
        public string analyze_update19()
        {
            return "ANALYZE order_mvtheaders;";
        }
        public string analyze_update20()
        {
            return "ANALYZE pos_credit_card_accounts;";
        }
        public string analyze_update21()
        {
            return "ANALYZE pos_drawer;";
        }
        public string analyze_update22()
        {
            return "ANALYZE pos_other_payment_options;";
        }
        public string analyze_update23()
        {
            return "ANALYZE pos_pay_settings;";
        }
        public string analyze_update24()
        {
            return "ANALYZE pos_pinned_items;";
        }
        public string analyze_update25()
        {
            return "ANALYZE pos_settings;";
        }
        public string analyze_update26()
        {
            // ANALYZE on pos_shifts writes one sqlite_stat1 row for each index on that table, so
            // the date, time, user and shift indexes created above each add a row.
            return "ANALYZE pos_shifts;";
        }
        public string analyze_update27()
        {
            return "ANALYZE pos_system_preferences;";
        }
        public string analyze_update28()
        {
            return "ANALYZE salesmen;";
        }
        public string analyze_update29()
        {
            return "ANALYZE scm_cashout_accounts;";
        }
        public string analyze_update30()
        {
            return "ANALYZE scm_cashout_details;";
        }
        public string analyze_update31()
        {
            return "ANALYZE scm_cashouts;";
        }
        public string analyze_update32()
        {
            return "ANALYZE scm_inventory_audit;";
        }
        public string analyze_update33()
        {
            return "ANALYZE scm_prize_items;";
        }
        public string analyze_update34()
        {
            // sqlite_sequence is SQLite's internal table for AUTOINCREMENT counters and exists
            // only once a table declared with AUTOINCREMENT has been created, so this statement
            // needs such a table in the schema.
            return "ANALYZE sqlite_sequence;";
        }
        public string analyze_update35()
        {
            // sqlite_stat1 is created by the first ANALYZE, so the analyze steps before it in the
            // array have already made it exist when this one runs in array order.
            return "ANALYZE sqlite_stat1;";
        }
        public string analyze_update36()
        {
            // ANALYZE reads the whole of every index on the table, so its running time grows with
            // the number of rows in stock_mvtdetails and its eight indexes.
            return "ANALYZE stock_mvtdetails;";
        }
        public string analyze_update37()
        {
            return "ANALYZE stock_mvtdetails_extra;";
        }
        public string analyze_update38()
        {
            return "ANALYZE stock_mvtdetails_hold;";
        }
        public string analyze_update39()
        {
            return "ANALYZE stock_mvtdetails_nonscannable;";
        }
        public string analyze_update40()
        {
            return "ANALYZE stock_mvtdetails_nonscannable_hold;";
        }
        public string analyze_update41()
        {
            return "ANALYZE stock_mvtheaders;";
        }
        public string analyze_update42()
        {
            return "ANALYZE stock_mvtheaders_hold;";
        }
        public string analyze_update43()
        {
            return "ANALYZE stock_parameters;";
        }
        public string analyze_update44()
        {
            return "ANALYZE sub_groups;";
        }
        public string analyze_update45()
        {
            return "ANALYZE user_groups;";
        }
        public string analyze_update46()
        {
            return "ANALYZE user_permissions;";
        }
        public string analyze_update47()
        {
            return "ANALYZE user_profiles;";
        }
        public string analyze_update48()
        {
            return "ANALYZE users;";
        }
        public string analyze_update49()
        {
            return "ANALYZE warehouses;";
        }
        public string analyze_update50()
        {
            // zones is the last table in the array, ending the alphabetical run of analyze steps
            // that matches the index group order above.
            return "ANALYZE zones;";
        }
    }
}
