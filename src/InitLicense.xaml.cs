using System.Windows;

namespace SLMConfiguration
{
    /// <summary>
    /// Shows the status and the output of the licence initialisation.
    /// </summary>
    public partial class InitLicense : Window
    {
        public InitLicense()
        {
            InitializeComponent();
            this.DataContext = (Application.Current as App).VM;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
