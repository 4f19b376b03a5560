namespace POSSPRO_Models
{
    /// <summary>
    /// One row of user_profiles: the name and department of a user. user_id links it to users.id.
    /// </summary>
    public class UserProfile
    {
        public long id { get; set; }
        public long user_id { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public long department_id { get; set; }

        public UserProfile()
        {
            id = 0;
            user_id = 0;
            department_id = 0;
            firstName = "";
            lastName = "";
        }
    }
}
