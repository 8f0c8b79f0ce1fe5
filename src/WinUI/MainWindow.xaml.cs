/*
 * Main installer window: after loading its XAML, it passes itself to WindowHelper, whose first
 * call sizes, centres and styles this window and hooks its closing.
 */
using CWAInstaller.Utility;
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using PInvoke;
using Windows.Graphics;
using WinRT.Interop;

namespace CWAInstaller.WinUI
{
    public sealed partial class MainWindow : Microsoft.UI.Xaml.Window
    {
        public MainWindow()
        {
            this.InitializeComponent();
            WindowHelper.GetInstance(this);
        }
    }
}
