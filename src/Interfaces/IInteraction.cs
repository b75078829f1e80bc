using System.Collections.Generic;

namespace SLMConfiguration.Interfaces
{
    /// <summary>
    /// What adding a server asks of the user.
    /// </summary>
    public interface IInteraction
    {
        /// <summary>
        /// Asks which redundant servers to show as aliases and what name to show for the leader;
        /// false when the user cancels or gives no name.
        /// </summary>
        bool GetRedundantServerAliases(List<string> redundServers, ref List<string> lstFollowerAliases, string leaderServer, ref string leadServerAlias);
    }
}
