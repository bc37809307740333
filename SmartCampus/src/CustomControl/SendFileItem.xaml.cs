/*
 * Builds a file-sending list item: it loads its XAML, then forces black text.
 */
using System.Windows.Controls;


namespace SmartCampus.CustomControl
{
    /// <summary>
    /// SendFileItem.xaml 的交互逻辑
    /// </summary>
    public partial class SendFileItem
    {        
        public SendFileItem(int yunpantype)
        {
            InitializeComponent();
            // Runs after InitializeComponent, so this value overwrites any Foreground set in the
            // markup.
            this.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);            
        }
    }
}
