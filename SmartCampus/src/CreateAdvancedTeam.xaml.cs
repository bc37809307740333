/*
 * A contact-picker window with two modes: the parameterless constructor prepares a new group, and
 * the teamId constructor chains to it and hides the name panel so the window only gathers people
 * to invite. On OK, the checked ids go into Invite and isCancel becomes false. Only create mode
 * calls TeamAPI.CreateTeam itself. In invite mode the caller reads Invite and isCancel after the
 * window closes.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NIM.Team;
using SmartCampusModel;

namespace SmartCampus
{
    /// <summary>
    /// 勾选联系人：创建群，或为已有的群选择要邀请的人
    /// </summary>
    public partial class CreateAdvancedTeam : Window
    {
        private readonly string teamId;

        /// <summary>
        /// 未点确定就关闭
        /// </summary>
        public bool isCancel = true;

        /// <summary>
        /// 勾选的联系人 id
        /// </summary>
        public string[] Invite = new string[0];

        /// <summary>
        /// 创建群
        /// </summary>
        public CreateAdvancedTeam()
        {
            InitializeComponent();
            LoadContacts();
        }

        /// <summary>
        /// 为群 teamId 选择邀请的人（由调用方邀请）
        /// </summary>
        public CreateAdvancedTeam(string teamId) : this()
        {
            this.teamId = teamId;
            title.Content = "邀请成员";
            namePanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 程序保存的教师、学生和家长，每人一个勾选框；还没读过时像 CommonInfo.lookUserInfo 一样从本地库读
        /// </summary>
        private void LoadContacts()
        {
            // The signed-in user's id is added first, so that user never gets a check box. The set
            // is shared across all three tables, so an id that appears in several tables is shown
            // once, under the first table that lists it.
            var added = new HashSet<string> { UserLogin.nameid };
            // Each table is read from the local database only while it is still null, so later
            // openings reuse the cached table in UserDefinition.
            UserDefinition.Allteacher = UserDefinition.Allteacher ?? SmartCampusCommon.SQLiteConnect.GetAlldata(1);
            UserDefinition.Alldtstudent = UserDefinition.Alldtstudent ?? SmartCampusCommon.SQLiteConnect.GetAlldata(0);
            UserDefinition.Alldtparent = UserDefinition.Alldtparent ?? SmartCampusCommon.SQLiteConnect.GetAlldata(2);
            AddContacts(UserDefinition.Allteacher, "user_id", "[教师]", added);
            AddContacts(UserDefinition.Alldtstudent, "id", "[学生]", added);
            AddContacts(UserDefinition.Alldtparent, "user_id", "[家长]", added);
        }

        private void AddContacts(DataTable table, string idColumn, string prefix, HashSet<string> added)
        {
            if (table == null)
                return;
            foreach (DataRow row in table.Rows)
            {
                string id = row[idColumn].ToString();
                // Rows with an empty id are skipped. HashSet.Add returns false for an id that is
                // already present, which drops duplicates.
                if (id == "" || !added.Add(id))
                    continue;
                contactList.Children.Add(new CheckBox { Content = prefix + row["name"], Tag = id, Margin = new Thickness(0, 4, 0, 4) });
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Collects the Tag of every ticked box, in panel order. IsChecked is a nullable bool,
            // which is why it is compared with == true.
            Invite = contactList.Children.OfType<CheckBox>().Where(c => c.IsChecked == true).Select(c => c.Tag.ToString()).ToArray();
            if (Invite.Length == 0)
            {
                MessageBox.Show("请选择群成员");
                return;
            }
            if (teamId == null)
            {
                string name = txtTeamName.Text.Trim() == "" ? "群聊" : txtTeamName.Text.Trim();
                TeamAPI.CreateTeam(new NIMTeamInfo { Name = name }, Invite, "", data =>
                {
                    // Dispatcher.BeginInvoke moves the result handling onto this window's thread,
                    // where the team list is reloaded or the failure code is shown.
                    Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        if (data.TeamEvent.ResponseCode == NIM.ResponseCode.kNIMResSuccess)
                            UserDefinition.MainWindow._teamList.LoadTeams();
                        else
                            MessageBox.Show("创建失败:" + data.TeamEvent.ResponseCode);
                    }));
                });
            }
            // This runs in both modes without waiting for the create callback, so the window can
            // close before the group exists.
            isCancel = false;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
