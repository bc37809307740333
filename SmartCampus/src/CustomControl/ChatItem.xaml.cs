/*
 * Renders one entry of a recent-chat list, binding to its own dependency properties: avatar, close
 * icon, name, info text, time, user ID and session type. Hovering tints the row and shows the
 * close icon unless the name is one of the fixed notification names or the time text is "yc";
 * leaving hides it again. Clicking the close icon deletes the session through
 * SmartCampusCommon.SQLiteConnect. Only if that succeeds does it remove the row from the main
 * window's recent list, the entry from UserDefinition.chatcontact and the row from
 * UserDefinition.ressioner. Either way, it then closes the chat tab whose header equals the ID
 * text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System;
using System.Data;

namespace SmartCampus.CustomControl
{
    /// <summary>
    /// 聊天列表
    /// </summary>
    public partial class ChatItem : UserControl
    {
        public static readonly DependencyProperty ImaShowProperty = DependencyProperty.Register("ImaShow", typeof(Visibility),
        typeof(ChatItem), new PropertyMetadata());
        public ChatItem()
        {
            this.InitializeComponent();
            this.DataContext = this;

        }

        /// <summary>
        /// 聊天头像
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.RegisterAttached("UserIco", typeof(ImageSource),
       typeof(ChatItem), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Avatar image, registered with RegisterAttached under the name UserIco; null until set.
        /// </summary>
        public ImageSource UserIco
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
        /// 关闭聊天
        /// </summary>
        public static readonly DependencyProperty UserCloseProperty = DependencyProperty.RegisterAttached("UserClose", typeof(ImageSource),
       typeof(ChatItem), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Close-button image, registered with RegisterAttached under the name UserClose; null
        /// until set.
        /// </summary>
        public ImageSource UserClose
        {
            get
            {
                return (ImageSource)GetValue(UserCloseProperty);
            }
            set
            {
                SetValue(UserCloseProperty, value);
            }
        }

        /// <summary>
        /// 聊天名称属性
        /// </summary>
        public static readonly DependencyProperty UserNameProperty = DependencyProperty.Register("UserName", typeof(string),
            typeof(ChatItem), new PropertyMetadata());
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

        public static readonly DependencyProperty UserInfoProperty = DependencyProperty.Register("UserInfo", typeof(string),
          typeof(ChatItem), new PropertyMetadata());
        /// <summary>
        /// Free-form info string; default metadata leaves it null until set.
        /// </summary>
        public string UserInfo
        {
            get
            {
                return (string)GetValue(UserInfoProperty);
            }
            set
            {
                SetValue(UserInfoProperty, value);
            }
        }

        /// <summary>
        /// 聊天时间
        /// </summary>
        public static readonly DependencyProperty UserTimeProperty = DependencyProperty.Register("UserTime", typeof(string),
  typeof(ChatItem), new PropertyMetadata());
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

        //时间布局设计
        public bool UserTimelocation
        {
            set
            {
                // The property is setter-only. True moves txttime to margin (-3,8,21,5), while
                // false leaves the current margin alone, so the shift cannot be undone through
                // this property.
                if (value==true)
                {
                    txttime.Margin = new Thickness(-3,8,21, 5);
                }

            }
        }

        public static readonly DependencyProperty UserIDProperty = DependencyProperty.Register("UserID", typeof(string),
          typeof(ChatItem), new PropertyMetadata());
        /// <summary>
        /// The close handler reads txtuseid.Text and the grid's seventh child rather than this
        /// property.
        /// </summary>
        public string UserID
        {
            get
            {
                return (string)GetValue(UserIDProperty);
            }
            set
            {
                SetValue(UserIDProperty, value);
            }
        }

        public static readonly DependencyProperty UserSessionTypeProperty = DependencyProperty.Register("UserSessionType", typeof(string),
          typeof(ChatItem), new PropertyMetadata());
        public string UserSessionType
        {
            get
            {
                return (string)GetValue(UserSessionTypeProperty);
            }
            set
            {
                SetValue(UserSessionTypeProperty, value);
            }
        }


        /// <summary>
        /// Walks up the visual tree assuming a Grid inside this ChatItem inside a TreeViewItem; if
        /// the layout differs, the explicit casts throw InvalidCastException.
        /// </summary>
        private void imgshow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            Grid g= (Grid)imgshow.Parent;
            TreeViewItem tri = (TreeViewItem)((ChatItem)g.Parent).Parent;
            // Children[6] is taken as the contact's user ID text, so reordering the grid's
            // children in the XAML changes which TextBlock is read.
            TextBlock userid = (TextBlock)g.Children[6];
            // In-memory cleanup runs only when the database delete reports success; on failure the
            // list row, contact entry and table row all stay.
            if (SmartCampusCommon.SQLiteConnect.DeleteSession(txtuseid.Text))
            {
                UserDefinition.MainWindow.recentSessionList.Items.Remove(tri); //点击列表删除
                //删除联系人会话
                foreach(SmartCampusModel.Chat c in UserDefinition.chatcontact)
                {
                    if (c.send_userid == userid.Text)
                    {
                        UserDefinition.chatcontact.Remove(c);
                        // Only the first match is removed, and stopping here also keeps the
                        // foreach from advancing over a collection it has just modified, which a
                        // standard .NET collection rejects.
                        break;
                    }
                }
                // Single quotes are doubled so the DataTable filter stays valid, and a null ID
                // becomes an empty string; for example, a'b yields ContactsUserid='a''b'.
                DataRow[] dataRows = UserDefinition.ressioner.Select("ContactsUserid='" + (userid.Text ?? "").Replace("'", "''") + "'");
                if (dataRows.Length > 0)
                {
                    //删除列表会话数据
                    int index = UserDefinition.ressioner.Rows.IndexOf(dataRows[0]);
                    // DataRow.Delete marks an unchanged row as Deleted, keeping it in Rows until
                    // AcceptChanges; a row added since the last AcceptChanges is removed at once.
                    UserDefinition.ressioner.Rows[index].Delete();
                }
                
            }

           // Runs whether or not the database delete succeeded, closing the tab whose header text
           // equals txtuseid.Text.
           foreach(TabItem nim in UserDefinition.MainWindow.chat1.Items)
            {
                if (nim.Header.ToString()== txtuseid.Text)
                {
                    // The break right after this removal keeps the foreach from continuing over
                    // the modified Items collection.
                    UserDefinition.MainWindow.chat1.Items.Remove(nim);
                    if (UserDefinition.MainWindow.chat1.Items.Count != 1 || UserDefinition.MainWindow.chat1.Items.Count != 0)
                    {
                        // Selects the last remaining tab; with no tabs left, Count-1 is -1, which
                        // means no selection.
                        UserDefinition.MainWindow.chat1.SelectedIndex = UserDefinition.MainWindow.chat1.Items.Count-1;
                    }
                    break;
                }
            }

        }
        
    

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // Only the plain 通知 entry skips the hover tint; the other notification names below are
            // still tinted.
            if (txtname.Text!="通知")
            {
                this.Background = new SolidColorBrush(Color.FromRgb(244, 248, 255));
            }

          
            if (txtname.Text != "通知" 
                && txtname.Text != "考勤通知" 
                && txtname.Text != "作业通知"
                && txtname.Text != "表单通知"
                && txtname.Text != "审批通知"
                && txtname.Text != "系统通知"
                && txtname.Text != "群发通知"
                && txtname.Text != "公文通知")
            {
                // Besides the notification names, a time text equal to "yc" also keeps the close
                // icon hidden.
                if (txttime.Text != "yc")
                {
                    this.imgshow.Visibility = Visibility.Visible;
                }
                
            }
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Background = new SolidColorBrush(Colors.Transparent);
            // Hidden rather than Collapsed keeps the icon's layout space, so the row does not
            // reflow on each hover.
            this.imgshow.Visibility = Visibility.Hidden;
        }

        private void imgshow_MouseEnter(object sender, MouseEventArgs e)
        {
            // Each enter and leave builds a new BitmapImage from the application's pack resources,
            // swapping between the two close images.
            this.imgshow.Source = new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/closeSession.png"));
        }

        private void imgshow_MouseLeave(object sender, MouseEventArgs e)
        {
            this.imgshow.Source = new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/closeSession1.png"));
        }
    }
}
