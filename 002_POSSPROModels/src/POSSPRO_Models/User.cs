namespace POSSPRO_Models
{
    /// <summary>
    /// One row of the users table, as the ERP sends it in the Users sync section. The password is
    /// the stored crypt hash that users.ValidateLogin checks against.
    /// </summary>
    public class User
    {
        public long id { get; set; }
        public string username { get; set; }
        public string password { get; set; }

        public User()
        {
            id = 0;
            username = "";
            password = "";
        }
    }
}
