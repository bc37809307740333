/*
 * Displays one file-transfer row with icon, name, size, progress and speed as dependency
 * properties bound through a self DataContext. Code driving the transfer updates the row by
 * setting TranPar and TranSpeed. Clicking the open-folder text starts Windows Explorer with the
 * path held in Tag selected.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Diagnostics;

namespace SmartCampus.CustomControl
{
    /// <summary>
    /// 文件传输控件
    /// </summary>
    public partial class TransferFiles : UserControl
    {


        public TransferFiles()
        {
            this.InitializeComponent();
            // With the control as its own DataContext, XAML bindings resolve against these
            // properties rather than a parent's data.
            this.DataContext = this;
        }

        /// <summary>
        /// 文件图标资源
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.RegisterAttached("FileIco", typeof(ImageSource),
        typeof(TransferFiles), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Registered with RegisterAttached under the name FileIco, so XAML must bind to FileIco;
        /// null until set.
        /// </summary>
        public ImageSource FileIco
        {
            get
            {
                return (ImageSource)GetValue(ImageSourceProperty);
            }
            set
            {
                SetValue(ImageSourceProperty, value);
            }
        }

        /// <summary>
        /// 文件名称
        /// </summary>
        public static readonly DependencyProperty FileNameProperty = DependencyProperty.Register("FileName", typeof(string),
            typeof(TransferFiles), new PropertyMetadata());
        public string FileName
        {
            get
            {
                return (string)GetValue(FileNameProperty);
            }
            set
            {
                SetValue(FileNameProperty, value);
            }
        }

        /// <summary>
        /// 文件大小
        /// </summary>
        public static readonly DependencyProperty FileSizeProperty = DependencyProperty.Register("FileSize", typeof(string),
               typeof(TransferFiles), new PropertyMetadata());
        public string FileSize
        {
            get
            {
                return (string)GetValue(FileSizeProperty);
            }
            set
            {
                SetValue(FileSizeProperty, value);
            }
        }


        /// <summary>
        /// 进度
        /// </summary>
        public static readonly DependencyProperty TranParProperty = DependencyProperty.Register("TranPar", typeof(double),
         typeof(TransferFiles), new PropertyMetadata());
        /// <summary>
        /// Default metadata gives 0.0, the default of double, and no range is enforced here, so the
        /// scale depends on how the XAML uses it.
        /// </summary>
        public double TranPar
        {
            get
            {
                return (double)GetValue(TranParProperty);
            }
            set
            {
                SetValue(TranParProperty, value);
            }
        }

        /// <summary>
        /// 传输速度
        /// </summary>
        public static readonly DependencyProperty TranSpeedProperty = DependencyProperty.Register("TranSpeed", typeof(string),
    typeof(TransferFiles), new PropertyMetadata());
        /// <summary>
        /// Speed arrives as preformatted text; this control does no unit conversion.
        /// </summary>
        public string TranSpeed
        {
            get
            {
                return (string)GetValue(TranSpeedProperty);
            }
            set
            {
                SetValue(TranSpeedProperty, value);
            }
        }

        

        /// <summary>
        /// 打开目录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Tag holds the transferred file's local path; Explorer opens its folder with the file
            // selected.
            Process.Start("Explorer.exe", "/select,\"" + Tag + "\"");//打开资源管理器！
            
        }
    }
}
