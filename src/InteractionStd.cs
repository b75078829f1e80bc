/*
 * Implements IInteraction with AliasSelectWindow, shown modally over the main window after being
 * filled with the redundant server names and the current leader alias. The user's choices go back
 * through the two ref parameters. A cancelled dialog returns false and leaves both untouched. A
 * blank leader name shows a warning and returns false after both refs have already been replaced.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SLMConfiguration.Interfaces;

namespace SLMConfiguration
{
    /// <summary>
    /// Asks the user through the program's dialogs, over the main window.
    /// </summary>
    public class InteractionStd : IInteraction
    {
        public bool GetRedundantServerAliases(List<string> redundServers, ref List<string> lstFollowerAliases, string leaderServer, ref string leadServerAlias)
        {
            AliasSelectWindow window = new AliasSelectWindow
            {
                Owner = Application.Current.MainWindow,
                Title = "Redundant servers of " + leaderServer
            };
            window.lstAliases.ItemsSource = redundServers;
            window.txtLeaderAlias.Text = leadServerAlias;

            // ShowDialog returns a nullable bool, so comparing with true counts a null result as a
            // cancel.
            if (window.ShowDialog() != true)
            {
                return false;
            }

            lstFollowerAliases = window.lstAliases.SelectedItems.Cast<string>().ToList();
            leadServerAlias = window.txtLeaderAlias.Text.Trim();
            if (string.IsNullOrEmpty(leadServerAlias))
            {
                CustomMessageBox.ShowOK("Please enter the name to show for the leader server.", "SLM Configuration", "OK", MessageBoxImage.Warning);
                return false;
            }
            return true;
        }
    }
}
