/*
 * A WPF dialog: its OK button sets DialogResult to true, and each column header, once loaded,
 * gives three named parts of its template a local value equal to their current value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace SLMConfiguration
{
    /// <summary>
    /// Interaction logic for AliasSelectWindow.xaml
    /// </summary>
    public partial class AliasSelectWindow : Window
    {
        public AliasSelectWindow()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // When the window was opened with ShowDialog, setting DialogResult closes it and makes
            // ShowDialog return true.
            DialogResult = true;
        }

        // Hack to force the sort up/down arrow to always display on the column header
        private void GridViewColumnHeader_Loaded(object sender, RoutedEventArgs e)
        {
            var header = sender as GridViewColumnHeader;

            // If sender is not a GridViewColumnHeader, or the template has no part with this name,
            // the result is null and that step is skipped.
            var border = header?.Template.FindName("HeaderBorder", header) as Border;
            if (border != null)
            {
                // A local value outranks template triggers in WPF, so the current brush stays in
                // place when those triggers fire.
                border.Background = border.Background;
            }

            var hoverBorder = header?.Template.FindName("HeaderHoverBorder", header) as Border;
            if (hoverBorder != null)
            {
                hoverBorder.BorderBrush = hoverBorder.BorderBrush;
            }

            var r = header?.Template.FindName("UpperHighlight", header) as Rectangle;
            if (r != null)
            {
                r.Visibility = r.Visibility;
            }

        }
    }
} 
