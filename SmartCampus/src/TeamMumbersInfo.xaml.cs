/*
 * Code-behind for a window that only loads its XAML-defined layout when constructed.
 */
using System.Windows;
using System.Windows.Controls;
namespace SmartCampus
{
    /// <summary>
    /// TeamMumbersInfo.xaml 的交互逻辑
    /// </summary>
    public partial class TeamMumbersInfo : Window
    {
      

        public TeamMumbersInfo()
        {
            InitializeComponent();
        }

    }
}
