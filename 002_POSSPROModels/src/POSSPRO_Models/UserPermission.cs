namespace POSSPRO_Models
{
    /// <summary>
    /// One row of user_permissions: whether a user may do a permission ("add", "edit", ...) on an
    /// action (a screen such as "printer_setup"). allowed is text, and only "1" grants.
    /// </summary>
    public class UserPermission
    {
        public long id { get; set; }
        public long company_id { get; set; }
        public long user_id { get; set; }
        public string action { get; set; }
        public string permission { get; set; }
        public string allowed { get; set; }

        public UserPermission()
        {
            id = 0;
            company_id = 0;
            user_id = 0;
            action = "";
            permission = "";
            allowed = "0";
        }
    }
}
