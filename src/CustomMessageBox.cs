/*
 * Static helpers that build a CustomMessageBoxWindow with only an OK button, relabel that button,
 * and show it modally. The two methods differ only in the icon: a caller-supplied ImageSource or a
 * standard MessageBoxImage.
 */
using System.Windows.Media;
using System.Windows;
using System.Windows.Interop;

namespace SLMConfiguration
{
    public static class CustomMessageBox
    {
        public static void ShowOKCustomImage(string messageBoxText, string caption, string okButtonText, ImageSource icon)
        {
            var customMessage = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.OK, icon);

            //Handle specific text for the button
            customMessage.OkButtonText = okButtonText;

            // ShowDialog blocks until the window closes. The button's result is not passed back to
            // the caller.
            customMessage.ShowDialog();
        }

        public static void ShowOK(string messageBoxText, string caption, string okButtonText, MessageBoxImage icon)
        {
            var customMessage = new CustomMessageBoxWindow(messageBoxText, caption, MessageBoxButton.OK, icon);

            //Handle specific text for the button
            customMessage.OkButtonText = okButtonText;

            customMessage.ShowDialog();
        }

    }

}
