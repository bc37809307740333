/*
 * Shows one file-transfer record as a user control with five dependency properties: icon, name,
 * size, time and receive text. Pointing the DataContext at the control itself lets its XAML bind
 * to those properties directly. The mouse-enter and mouse-leave handlers swap the background
 * between a pale blue tint and white to highlight the row under the pointer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace SmartCampus.CustomControl
{
    /// <summary>
    /// 文件传输记录
    /// </summary>
    public partial class ChatFileItem : UserControl
    {

        public ChatFileItem()
        {
            this.InitializeComponent();
            // Binding to itself makes the XAML bindings resolve against this instance's
            // properties, and it replaces any DataContext a parent element would otherwise pass
            // down.
            this.DataContext = this;

        }


        /// <summary>
        /// 文件图标属性
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.RegisterAttached("UserFile", typeof(ImageSource),
       typeof(ChatFileItem), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Backed by the field named ImageSourceProperty, but registered with RegisterAttached
        /// under the name UserFile, so XAML bindings must use UserFile; the default is null, so no
        /// icon shows until one is set.
        /// </summary>
        public ImageSource UserFile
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
        /// 文件名称属性
        /// </summary>
        public static readonly DependencyProperty UserNameProperty = DependencyProperty.Register("UserName", typeof(string),
            typeof(ChatFileItem), new PropertyMetadata());
        /// <summary>
        /// Like the other string properties here, default metadata leaves it null until set, so a
        /// bound text element shows empty.
        /// </summary>
        public string UserName
        {
            get
            {
                return (string)GetValue(UserNameProperty);
            }
            set
            {
                SetValue(UserNameProperty, value);
            }
        }

        /// <summary>
        /// 文件大小
        /// </summary>
        public static readonly DependencyProperty UserSizeProperty = DependencyProperty.Register("UserSize", typeof(string),
  typeof(ChatFileItem), new PropertyMetadata());
        public string UserSize
        {
            get
            {
                return (string)GetValue(UserSizeProperty);
            }
            set
            {
                SetValue(UserSizeProperty, value);
            }
        }

        /// <summary>
        /// 时间
        /// </summary>
        public static readonly DependencyProperty UserTimeProperty = DependencyProperty.Register("UserTime", typeof(string),
typeof(ChatFileItem), new PropertyMetadata());
        public string UserTime
        {
            get
            {
                return (string)GetValue(UserTimeProperty);
            }
            set
            {
                SetValue(UserTimeProperty, value);
            }
        }



        /// <summary>
        /// 接收
        /// </summary>
        public static readonly DependencyProperty UserReceiveProperty = DependencyProperty.Register("UserReceive", typeof(string),
typeof(ChatFileItem), new PropertyMetadata());
        /// <summary>
        /// Holds the receive text as a plain string; nothing in this control reads or interprets
        /// it.
        /// </summary>
        public string UserReceive
        {
            get
            {
                return (string)GetValue(UserReceiveProperty);
            }
            set
            {
                SetValue(UserReceiveProperty, value);
            }
        }


        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // A new brush is built on each enter; RGB 236,245,255 is a pale blue hover tint.
            this.Background = new SolidColorBrush(Color.FromRgb(236, 245, 255));
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // Restores white rather than clearing the value, so the row ends white even if it
            // started with a different background.
            this.Background = new SolidColorBrush(Colors.White);
        }

    }
}
