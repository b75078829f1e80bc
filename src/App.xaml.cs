using System.Windows;
using SLMConfiguration.ViewModel;

namespace SLMConfiguration
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The program's one view model, which the windows and the registry workers share.
        /// </summary>
        public ConfigurationViewModel VM { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            VM = new ConfigurationViewModel();
            base.OnStartup(e);
        }
    }
}
