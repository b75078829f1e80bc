using System.Windows;
using SLMConfiguration.ViewModel;

namespace SLMConfiguration
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            ConfigurationViewModel vm = (Application.Current as App).VM;
            this.DataContext = vm;
            vm.CloseRequest += (sender, e) => this.Close();
            // Preloads the saved servers with their buckets once the window shows.
            this.Loaded += (sender, e) => vm.WindowLoaded.Execute(null);
        }
    }
}
