/*
 * Runs PHP snippets and returns what they print. RunPHPCommand starts PHP/php-win.exe with the
 * code passed to -r, waits for the process to exit and then reads its standard output; PHPcrypt
 * builds a crypt call for it. Both log, show and swallow exceptions and return an empty string.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace LorroNia
{
    public class RUNPHPTELBEVIO
    {
        public static string RunPHPCommand(string command)
        {
            try
            {
                string cmd = command;
                Process php = new Process();
                php.StartInfo.FileName = "PHP/php-win.exe";
                php.StartInfo.Arguments = string.Format("-r \"{0}\"", cmd);
                php.StartInfo.UseShellExecute = false;
                php.StartInfo.CreateNoWindow = true;
                php.StartInfo.RedirectStandardOutput = true;
                php.Start();
                php.WaitForExit();
                string rs = php.StandardOutput.ReadToEnd();
                return rs;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
                return string.Empty;
            }
        }

        public static string PHPcrypt(string password, string stored_hash)
        {
            try
            {
                // Base64 keeps quotes and other characters in the password and stored hash from
                // breaking the single-quoted PHP literals or the double-quoted -r argument; PHP
                // decodes them before calling crypt, and null becomes an empty string.
                string passwordBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(password ?? ""));
                string storedHashBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(stored_hash ?? ""));
                // crypt salted with a stored hash returns that same hash when the password
                // matches, so the two strings can be compared.
                string pos_phpcrypt = RUNPHPTELBEVIO.RunPHPCommand("echo crypt(base64_decode('" + passwordBase64 + "'), base64_decode('" + storedHashBase64 + "'));");
                return pos_phpcrypt;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod()?.Name);
                return string.Empty;
            }
        }
    }
}
