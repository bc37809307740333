/*
 * Initializes a XAML-defined user control; the constructor takes a URL and calls
 * InitializeComponent to build the markup.
 */
using Microsoft.Win32;
using SmartCampusModel;
using SmartCampusTool;
using System.Windows;
using System.Windows.Controls;

namespace SmartCampus
{
    /// <summary>
    /// WebPageViewer.xaml 的交互逻辑
    /// </summary>
    public partial class WebPageViewer : UserControl
    {
        public WebPageViewer(string url)
        {
            InitializeComponent();
        }
    }
}
