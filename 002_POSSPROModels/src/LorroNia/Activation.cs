using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Win32;

namespace LorroNia
{
    /// <summary>
    /// The installation's system-id file ("POSSPRO.sysid" in the data folder) binds the local
    /// installation to this machine. It holds the machine fingerprint (E1), an installation id
    /// made once for the installation (ID) and a checksum of both (CHK). The two values are sent
    /// to the online server with the activation and in every request's authentication hash
    /// (Session.InstallationE1, Session.InstallationId).
    ///
    /// Only a file that was made on this machine, and is intact, is "Valid". When the file is
    /// missing, damaged or was made on another machine, a new one is written for this machine and
    /// the check answers with an error text, so the installation must be activated again with the
    /// online server. Nothing here changes the POSActive preference.
    /// </summary>
    public static class Activation
    {
        public const string ValidResult = "Valid";
        private const string SysIdFileName = "POSSPRO.sysid";

        public static string GetSysIdFilePath()
        {
            return Path.Combine(FilesAndFolders.GetRootFolderPath(), SysIdFileName);
        }

        public static string GenerateOrValidateSysIdFile()
        {
            try
            {
                string path = GetSysIdFilePath();
                string fingerprint = GetMachineFingerprint();

                if (!File.Exists(path))
                {
                    WriteSysIdFile(path, fingerprint);
                    return "System Identification File Generated for this Machine. The Installation Needs to be Activated.";
                }

                Dictionary<string, string> values = ReadSysIdFile(path);
                string e1 = values.ContainsKey("E1") ? values["E1"] : "";
                string id = values.ContainsKey("ID") ? values["ID"] : "";
                string chk = values.ContainsKey("CHK") ? values["CHK"] : "";

                if (e1.Length == 0 || id.Length == 0 || chk != Checksum(e1, id))
                {
                    WriteSysIdFile(path, fingerprint);
                    return "System Identification File is Damaged. A New File was Generated; the Installation Needs to be Activated Again.";
                }

                if (!string.Equals(e1, fingerprint, StringComparison.OrdinalIgnoreCase))
                {
                    WriteSysIdFile(path, fingerprint);
                    return "System Identification File Does Not Belong to this Machine. A New File was Generated; the Installation Needs to be Activated Again.";
                }

                Session.InstallationE1 = e1;
                Session.InstallationId = id;
                return ValidResult;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return "System Identification File Could Not be Checked: " + ex.Message;
            }
        }

        /// <summary>
        /// Puts the values of an existing file into the session without checking or writing it
        /// (used when the session is filled at start-up, before the check).
        /// </summary>
        public static void LoadSysIdValuesIntoSession()
        {
            try
            {
                string path = GetSysIdFilePath();
                if (!File.Exists(path))
                {
                    return;
                }
                Dictionary<string, string> values = ReadSysIdFile(path);
                if (values.ContainsKey("E1") && values.ContainsKey("ID"))
                {
                    Session.InstallationE1 = values["E1"];
                    Session.InstallationId = values["ID"];
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
            }
        }

        private static void WriteSysIdFile(string path, string fingerprint)
        {
            // A new installation id every time the file is made, so a copied installation never
            // shares its id with the original.
            string id = Guid.NewGuid().ToString("N").ToUpperInvariant();
            string content = "E1=" + fingerprint + Environment.NewLine
                + "ID=" + id + Environment.NewLine
                + "CHK=" + Checksum(fingerprint, id) + Environment.NewLine;
            File.WriteAllText(path, content, new UTF8Encoding(false));
            Session.InstallationE1 = fingerprint;
            Session.InstallationId = id;
            Log.LogInfo("System identification file written for this machine.");
        }

        private static Dictionary<string, string> ReadSysIdFile(string path)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(path))
            {
                int separator = line.IndexOf('=');
                if (separator > 0)
                {
                    values[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                }
            }
            return values;
        }

        private static string Checksum(string e1, string id)
        {
            return Md5Hex("POSSPRO-SYSID|" + e1 + "|" + id);
        }

        /// <summary>
        /// MD5 of what identifies this Windows machine: its MachineGuid, name, domain, operating
        /// system platform and major version, 64-bit flag, processor count and system folder.
        /// </summary>
        public static string GetMachineFingerprint()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(ReadMachineGuid()).Append('|');
            sb.Append(Environment.MachineName).Append('|');
            sb.Append(Environment.UserDomainName).Append('|');
            sb.Append(Environment.OSVersion.Platform).Append('|');
            sb.Append(Environment.OSVersion.Version.Major).Append('|');
            sb.Append(Environment.Is64BitOperatingSystem).Append('|');
            sb.Append(Environment.ProcessorCount).Append('|');
            sb.Append(Environment.SystemDirectory);
            return Md5Hex(sb.ToString().ToUpperInvariant()).ToUpperInvariant();
        }

        // EncodeMD5 reports its failures in a message box; this check must also run before any
        // window can show.
        private static string Md5Hex(string text)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLowerInvariant();
            }
        }

        private static string ReadMachineGuid()
        {
            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (RegistryKey key = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
                {
                    return key?.GetValue("MachineGuid") as string ?? string.Empty;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return string.Empty;
            }
        }
    }
}
