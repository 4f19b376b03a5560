using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Reflection;
using LorroNia;
using POSSPRO_Notifications;

namespace SolleRia
{
    public static class users
    {
        /// <summary>
        /// Checks a login against the users table: the password is accepted when crypt() of it,
        /// salted with the stored hash, gives the stored hash back. Returns "Login Accepted", or
        /// the reason the login was refused. Both arguments arrive with single quotes doubled
        /// (StringManipulation.EscapeSingleQuote); they are undone here because the values are
        /// passed as SQL parameters.
        /// </summary>
        public static string ValidateLogin(string username, string password)
        {
            try
            {
                username = (username ?? "").Replace("''", "'");
                password = (password ?? "").Replace("''", "'");

                if (username.Trim() == "" || password == "")
                {
                    return "Please Fill Username and Password";
                }

                string storedHash = null;
                var parameters = new Dictionary<string, string> { { "@username", username } };
                using (SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString("SELECT password FROM users WHERE username = @username LIMIT 1", parameters))
                {
                    if (reader.Read())
                    {
                        storedHash = reader.IsDBNull(0) ? "" : reader.GetValue(0).ToString();
                    }
                }
                DBConnect.CloseDBConnection();

                if (storedHash == null || storedHash == "")
                {
                    return "Invalid Username or Password";
                }

                if (RUNPHPTELBEVIO.PHPcrypt(password, storedHash).Trim() != storedHash)
                {
                    return "Invalid Username or Password";
                }

                return "Login Accepted";
            }
            catch (Exception w)
            {
                Log.LogError(w);
                Message.Show(null, w.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK");
                return "Login Failed";
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
        }
    }
}
