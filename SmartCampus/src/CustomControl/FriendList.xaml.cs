/*
 * A user control that displays one friend entry: a head image plus four text values (friend name,
 * user id, class name, student number). Each value is held in a dependency property and exposed
 * through a plain CLR wrapper. The constructor loads the XAML and makes the control its own
 * DataContext, so the markup's bindings read these properties and refresh when they change.
 */
using System.Windows;
using SmartCampus.OperateRichTextBox;
using System.Windows.Controls;

namespace SmartCampus.CustomControl
{
    /// <summary>
    /// FriendList.xaml 的交互逻辑
    /// </summary>
    public partial class FriendList : UserControl
    {
        public FriendList()
        {
            InitializeComponent();
            // Bindings in the XAML that have no explicit source resolve against this instance. A
            // DataContext assigned to the control afterwards replaces this one, and those bindings
            // then read from the new object.
            this.DataContext = this;
        }
        /// <summary>
        /// Registered under the same name as its wrapper, UserHead, with a null default image.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
       DependencyProperty.RegisterAttached("UserHead", typeof(System.Windows.Media.ImageSource), typeof(FriendList),
       new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Each string property is registered under its wrapper's name (FriendName, UserId,
        /// ClassName, StudentNo), even where the field name differs. An empty PropertyMetadata
        /// gives each of them a null default.
        /// </summary>
        public static readonly DependencyProperty UserNameProperty = DependencyProperty.Register(
             "FriendName", typeof(string), typeof(FriendList), new PropertyMetadata());

        public static readonly DependencyProperty UserIDProperty =
       DependencyProperty.Register("UserId", typeof(string), typeof(FriendList), new PropertyMetadata());

        public static readonly DependencyProperty UserInfoProperty =
       DependencyProperty.Register("ClassName", typeof(string), typeof(FriendList), new PropertyMetadata());

        public static readonly DependencyProperty UserTimeProperty =
       DependencyProperty.Register("StudentNo", typeof(string), typeof(FriendList), new PropertyMetadata());
        public System.Windows.Media.ImageSource UserHead
        {
            get { return (System.Windows.Media.ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public string FriendName
        {
            get { return (string)GetValue(UserNameProperty); }
            set { SetValue(UserNameProperty, value); }
        }

        public string UserId
        {
            get { return (string)GetValue(UserIDProperty); }
            set { SetValue(UserIDProperty, value); }
        }

        public string ClassName
        {
            get { return (string)GetValue(UserInfoProperty); }
            set { SetValue(UserInfoProperty, value); }
        }

        public string StudentNo
        {
            get { return (string)GetValue(UserTimeProperty); }
            set { SetValue(UserTimeProperty, value); }
        }
    }
}
