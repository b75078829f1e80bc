using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;
using System.Drawing;

namespace SLMConfiguration
{
    /// <summary>
    /// Interaction logic for CustomMessageBox.xaml
    /// </summary>
    public partial class CustomMessageBoxWindow : Window
    {
        /// <summary>
        /// The image is collapsed first and DisplayImage makes it visible, so the image area always
        /// shows, even when image is null.
        /// </summary>
        internal CustomMessageBoxWindow(string message, string caption, MessageBoxButton button, ImageSource image)
        {
            InitializeComponent();

            Message = message;
            Caption = caption;

            //Don't show the default icon
            Image_MessageBox.Visibility = Visibility.Collapsed;

            //Set the buttons and images
            DisplayButtons(button);
            DisplayImage(image);
        }

        /// <summary>
        /// MessageBoxImage.None reaches the default case of DisplayImage, so this box always shows
        /// an icon, Information when none is named.
        /// </summary>
        internal CustomMessageBoxWindow(string message, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            InitializeComponent();

            Message = message;
            Caption = caption;

            //Don't show the default icon
            Image_MessageBox.Visibility = Visibility.Collapsed;

            //Set the buttons and images
            DisplayButtons(button);
            DisplayImage(image);
        }

        /// <summary>
        /// Gets or sets the caption of the message box.
        /// </summary>
        internal string Caption
        {
            // The caption is the window's title bar text.
            get { return Title; }
            set { Title = value; }
        }

        /// <summary>
        /// Gets or sets the text of the message box.
        /// </summary>
        internal string Message
        {
            get { return TextBlock_Message.Text; }
            set { TextBlock_Message.Text = value; }
        }

        /// <summary>
        /// Gets or sets text on the Ok button. 
        /// </summary>
        internal string OkButtonText
        {
            // Setting the text replaces the label content, so the getter returns the string last
            // assigned.
            get { return Label_Ok.Content.ToString(); }
            set { Label_Ok.Content = value; }
        }

        /// <summary>
        /// Gets or sets text on the Cancel button. 
        /// </summary>
        internal string CancelButtonText
        {
            get { return Label_Cancel.Content.ToString(); }
            set { Label_Cancel.Content = value; }
        }

        /// <summary>
        /// Gets or sets text on the Yes button. 
        /// </summary>
        internal string YesButtonText
        {
            get { return Label_Yes.Content.ToString(); }
            set { Label_Yes.Content = value; }
        }

        /// <summary>
        /// Gets or sets text on the No button text. 
        /// </summary>
        internal string NoButtonText
        {
            get { return Label_No.Content.ToString(); }
            set { Label_No.Content = value; }
        }

        /// <summary>
        /// Gets which button was press or how the user dismissed the message box.
        /// </summary>
        public MessageBoxResult Result { get; set; }

        /// <summary>
        /// Display the button the message should have on this custom message box.
        /// </summary>
        /// <param name="button"></param>
        private void DisplayButtons(MessageBoxButton button)
        {
            // The XAML docks the buttons right in the order Cancel, No, Yes, OK, so the shown ones
            // read left to right as OK or Yes, No, Cancel. MessageBoxButton.OK and unknown values
            // reach the default case.
            switch (button)
            {
                case MessageBoxButton.OKCancel:
                    Button_OK.Visibility = Visibility.Visible;
                    Button_OK.Focus();
                    Button_Cancel.Visibility = Visibility.Visible;

                    //Hide the rest
                    Button_Yes.Visibility = Visibility.Collapsed;
                    Button_No.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.YesNo:
                    Button_Yes.Visibility = Visibility.Visible;
                    Button_Yes.Focus();
                    Button_No.Visibility = Visibility.Visible;

                    //Hide the rest
                    Button_OK.Visibility = Visibility.Collapsed;
                    Button_Cancel.Visibility = Visibility.Collapsed;
                    break;
                // Yes, No and Cancel all show here, so only OK is hidden, and Yes takes focus.
                case MessageBoxButton.YesNoCancel:
                    Button_Yes.Visibility = Visibility.Visible;
                    Button_Yes.Focus();
                    Button_No.Visibility = Visibility.Visible;
                    Button_Cancel.Visibility = Visibility.Visible;

                    //Hide the rest
                    Button_OK.Visibility = Visibility.Collapsed;
                    break;
                default:
                    Button_OK.Visibility = Visibility.Visible;
                    Button_OK.Focus();

                    //Hide the rest
                    Button_Yes.Visibility = Visibility.Collapsed;
                    Button_No.Visibility = Visibility.Collapsed;
                    Button_Cancel.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// Displayed a custom image on the message box from a ImageSource (usually Name.png)
        /// </summary>
        /// <param name="image"></param>
        private void DisplayImage(ImageSource image)
        {
            Image_MessageBox.Source = image;
            Image_MessageBox.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Displayed a MessageBoxImage on the message box.
        /// </summary>
        /// <param name="image"></param>
        private void DisplayImage(MessageBoxImage image)
        {
            Icon icon;
            switch (image)
            {
                case MessageBoxImage.Exclamation:
                    icon = System.Drawing.SystemIcons.Exclamation;
                    break;
                // MessageBoxImage names share values: Hand equals Stop and Error, Asterisk equals
                // Information, Exclamation equals Warning, so each case covers all its names.
                case MessageBoxImage.Hand://Also Stop and Error
                    icon = System.Drawing.SystemIcons.Hand;
                    break;
                case MessageBoxImage.Asterisk: //Also MessageBoxImage.Information
                    icon = System.Drawing.SystemIcons.Information;
                    break;
                case MessageBoxImage.Question:
                    icon = System.Drawing.SystemIcons.Question;
                    break;
                // None and any other value show the Information icon rather than no image.
                default:
                    icon = System.Drawing.SystemIcons.Information;
                    break;
            }

            // The Util extension copies the icon's bitmap into a WPF ImageSource.
            Image_MessageBox.Source = icon.ToImageSource();

            Image_MessageBox.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Button_OK click, set result and exit.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            // Result is set before Close so a caller reading it after ShowDialog sees the button
            // pressed, and closing from the title bar leaves it MessageBoxResult.None.
            Result = MessageBoxResult.OK;
            this.Close();
        }

        /// <summary>
        /// Button_Cancel click, set result and exit. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Button_Yes click, set result and exit. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Yes_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.Yes;
            this.Close();
        }

        /// <summary>
        /// Button_No click, set result and exit. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_No_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.No;
            this.Close();
        }
    }
}
