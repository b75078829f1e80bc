/*
 * An extension method that turns a System.Drawing.Icon into a WPF ImageSource through its native
 * handle, so system icons can be shown in WPF Image controls.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace SLMConfiguration
{
    /// <summary>Small internal utilities.</summary>
    internal static class Util
    {
        internal static ImageSource ToImageSource(this System.Drawing.Icon icon)
        {
            // Int32Rect.Empty takes the whole icon, and the empty options keep its own size.
            ImageSource imageSource = Imaging.CreateBitmapSourceFromHIcon(
                icon.Handle,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());

            return imageSource;
        }
    }
}
