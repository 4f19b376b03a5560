/*
 * Compares the database version with the build's version and, on request, runs the migration. It
 * then writes the outcome and re-reads both versions, so the labels reflect the database as the
 * migration left it.
 */
using System;
using System.Reflection;
using System.Windows;
using LorroNia;
using POSSPRO_Notifications;

namespace DrameTra.Forms.Core.UpdateDB
{
    /// <summary>
    /// Database maintenance: shows the database and build versions and runs the migration to the
    /// build's version on request.
    /// </summary>
    public partial class UpdateDB : Window
    {
        public UpdateDB()
        {
            try
            {
                InitializeComponent();
                ShowVersions();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void ShowVersions()
        {
            // The versions are read again on every call, which is why the update handler calls
            // this after migrating.
            db_version_lbl.Content = "Current Database Version: " + LorroNia.Version.GetDBVersion().ToString();
            build_version_lbl.Content = "Current Software Build: " + LorroNia.Version.GetVersionNumber();
        }

        private void update_db_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                update_db_btn.IsEnabled = false;
                // A true result means the migration reported errors. An exception thrown instead
                // goes to the catch, and the result text is then left unchanged.
                bool hasErrors = LorroNia.Migration.Migration.RunDBMigrationHasErrors();
                // The versions in the result come from Migration's static members, read right
                // after the run.
                result_txtblck.Text = (hasErrors ? "Database Update Resulted in an Error. See the log for details." : "Database Updated.")
                    + Environment.NewLine + "Database Version: " + LorroNia.Migration.Migration.dbVersion.ToString()
                    + Environment.NewLine + "Database Version of this Build: " + LorroNia.Migration.Migration.buildVersion.ToString();
                // Refreshes the labels so they show the version after the migration.
                ShowVersions();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
            finally
            {
                // The button is enabled again on every outcome, errors included, so the migration
                // can be retried.
                update_db_btn.IsEnabled = true;
            }
        }

        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
