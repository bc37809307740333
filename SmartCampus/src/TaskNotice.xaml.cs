/*
 * Shows a window with the details of either an official document or an approval record. Each
 * constructor makes one of two grids visible (grid1 for documents, grid2 for approvals), sets the
 * title and the two buttons from the type code and the record's state, and then fills the text
 * fields. The refuse button's click handler picks its action from the button's current label, so
 * the label set in a constructor decides what a click does. Only the document constructor stores
 * the model that the handler later reads for the document id.
 */
using System.Windows.Controls;
using System.Windows.Input;
using SmartCampusBLL;
using SmartCampusModel;
using SmartCampusTool;
using System.Windows;

namespace SmartCampus
{
    /// <summary>
    /// TaskNotice.xaml 的交互逻辑
    /// </summary>
    public partial class TaskNotice
    {
        /// <summary>
        /// Set only by the document constructor; the refuse handler reads its id to mark the
        /// document as read.
        /// </summary>
        private GetModel getModel = null;
        /// <summary>
        /// Ttype "1" is a read, "2" a review and "4" a publish; any other value leaves the title
        /// and buttons as the XAML sets them. The record's state is checked afterwards and can
        /// override the button settings.
        /// </summary>
        public TaskNotice(GetModel getmodel, string Ttype)
        {
            InitializeComponent();
            grid1.Visibility = Visibility.Visible;
            grid2.Visibility = Visibility.Hidden;
            this.getModel = getmodel;
            // For a read, only the refuse button is shown, relabelled "查阅" so that a click marks
            // the document as read.
            if (Ttype == "1")
            {
                TaskTitle.Text = "公文查阅";
                btnOk.Visibility = Visibility.Hidden;
                btnRefuse.Visibility = Visibility.Visible;
               
                btnRefuse.Content = "查阅";
               
            }
            // For a review, both buttons are shown and keep their XAML labels.
            if (Ttype == "2")
            {
                TaskTitle.Text = "公文审查";
                btnOk.Visibility = Visibility.Visible;
                btnRefuse.Visibility = Visibility.Visible;            
            }
            if (Ttype == "4")
            {
                TaskTitle.Text = "公文发布";
                btnOk.Visibility = Visibility.Hidden;
                btnRefuse.Visibility = Visibility.Visible;
                btnRefuse.Content = "发布";
                
            }
            // State 2 hides both buttons except for a publish, so a type "4" document in state 2
            // still shows its "发布" button.
            if (getmodel.data.state == 2)
            {
                if(TaskTitle.Text != "公文发布")
                {  
                    btnOk.Visibility = Visibility.Hidden;
                    btnRefuse.Visibility = Visibility.Hidden;  
                }      
            }
            else if(getmodel.data.state == 4)
            {
                btnOk.Visibility = Visibility.Hidden;
                btnRefuse.Visibility = Visibility.Visible;
                btnRefuse.Content = "删除";
            }
            // Filled after the buttons are set; this fills only the document fields in grid1.
            Init(getmodel);
        }

        /// <summary>
        /// Approval form, shown in grid2; it does not set getModel.
        /// </summary>
        public TaskNotice(ExamineModel getmodel, string Ttype)
        {
            InitializeComponent();
            grid1.Visibility = Visibility.Hidden;
            grid2.Visibility = Visibility.Visible;
            // Type "3" hides both buttons; other types keep the XAML defaults until the state
            // check below.
            if (Ttype == "3")
            {
                TaskTitle.Text = "审批详情";
                btnOk.Visibility = Visibility.Hidden;
                btnRefuse.Visibility = Visibility.Hidden;
            }
            // Same state rules as for documents, but with no exception for publishing.
            if (getmodel.data.state == 2)
            {
                btnOk.Visibility = Visibility.Hidden;
                btnRefuse.Visibility = Visibility.Hidden;     
      
            }
            else if(getmodel.data.state == 4)
            {
                btnOk.Visibility = Visibility.Hidden;
                btnRefuse.Visibility = Visibility.Visible;
                btnRefuse.Content = "删除";
            }
            ExamineInit(getmodel);
        }

        /// <summary>
        /// 初始化公文信息
        /// </summary>
        /// <param name="getmodel"></param>
        private void Init(GetModel getmodel)
        {
            txtStartDateS.Text = getmodel.data.inTime.ToString();
            txtIDS.Text = getmodel.data.officialNo.ToString();
            txtTitleS.Text = getmodel.data.title.ToString();
            txtSendS.Text = getmodel.data.fromUserName.ToString();
            // Each step adds one line, "name:state;备注:notes", ending in CRLF.
            for (var i = 0;i < getmodel.data.stepList.Count;i++)
            {
                txtExamineS.Text += getmodel.data.stepList[i].userName + ":" + getmodel.data.stepList[i].stateStr + ";备注:"+getmodel.data.stepList[i].notes+"\r\n";
            }
            // The last two characters, the trailing CRLF, are cut off; an empty text is left as it
            // is.
            txtExamineS.Text = txtExamineS.Text.Length > 0 ? txtExamineS.Text.Substring(0, txtExamineS.Text.Length - 2) : txtExamineS.Text;
            for (var i = 0; i < getmodel.data.chaoSongList.Count; i++)
            {
                // Notes are added only when the state is not "1": state "1" gives "(未阅);备注:" with
                // nothing after it, and any other state gives "(已阅);备注:" plus the notes.
                string val = getmodel.data.chaoSongList[i].state.ToString() == "1" ? "(未阅);备注:" : "(已阅);备注:"+ getmodel.data.chaoSongList[i].notes;
                txtchaoSongList.Text += getmodel.data.chaoSongList[i].userName.ToString() + val + "\r\n";
            }
            txtchaoSongList.Text = txtchaoSongList.Text.Length > 0 ? txtchaoSongList.Text.Substring(0, txtchaoSongList.Text.Length - 2) : txtchaoSongList.Text;
            txtContenS.Text = getmodel.data.content.ToString();
            // Attachment file names are listed one per line, and the trailing CRLF is trimmed
            // after the loop.
            for (int i = 0; i < getmodel.data.yunPanFileList.Count; i++)
            {
                txtEnclosureS.Text += getmodel.data.yunPanFileList[i].fileName.ToString() + "\r\n";
            }
            txtEnclosureS.Text = txtEnclosureS.Text.Length > 0 ? txtEnclosureS.Text.Substring(0, txtEnclosureS.Text.Length - 2) : txtEnclosureS.Text;
        }

        /// <summary>
        /// 初始化审批信息
        /// </summary>
        /// <param name="getmodel"></param>
        private void ExamineInit(ExamineModel getmodel)
        {        
            // School name and request time share one line, split by four spaces.
            txtSchooln.Text = "学校："+getmodel.data.schoolName + "    申请时间："+ getmodel.data.inTime;
            txtApprovalNum.Text = getmodel.data.examNo;
            txtApplicant.Text = getmodel.data.fromUserName;
            for (int i1 = 0; i1 < getmodel.data.stepList.Count; i1++)
            {
                string res = null;
                // States 0, 1 and 2 map to labels; any other state leaves res null, and the label
                // part of the line is then empty.
                switch (getmodel.data.stepList[i1].state)
                {
                    case 0:
                        res = "未开始";
                        break;
                    case 1:
                        res = "抄送中";
                        break;
                    case 2:
                        res = "抄送同意";
                        break;
                    default: break;
                }
                txtApprover.Text += getmodel.data.stepList[i1].inTime + " " + getmodel.data.stepList[i1].userName + " " + res + " 备注："+ getmodel.data.stepList[i1].notes + "\r\n";
            }
            // The trailing CRLF is trimmed, as for the document fields.
            txtApprover.Text = txtApprover.Text.Length > 0 ? txtApprover.Text.Substring(0, txtApprover.Text.Length - 2) : txtApprover.Text;

            for (int i = 0; i < getmodel.data.chaoSongList.Count; i++)
            {
                string de = null;
                // The CC list uses the same state labels as the approval steps.
                switch (getmodel.data.chaoSongList[i].state)
                {
                    case 0:
                        de = "未开始";
                        break;
                    case 1:
                        de = "抄送中";
                        break;
                    case 2:
                        de = "抄送同意";
                        break;
                    default: break;
                }
                txtC.Text += getmodel.data.chaoSongList[i].inTime + " " + getmodel.data.chaoSongList[i].userName + " " + de + " 备注："+ getmodel.data.chaoSongList[i].notes + "\r\n"; 
            }
            txtC.Text = txtC.Text.Length > 0 ? txtC.Text.Substring(0, txtC.Text.Length - 2) : txtC.Text;
          
            // Form fields are matched by their exact title; photos and unknown titles are skipped.
            for (var i = 0; i < getmodel.data.controls.items.Count; i++)
            {       
                switch (getmodel.data.controls.items[i].title)
                {
                    case "请假类型":
                        txtLeaveType.Text = getmodel.data.controls.items[i].value;
                        break;
                    case "日期区间":
                        // The date range expects at least two sub-items, taken as start and end
                        // and joined by a dash.
                        txtDateInterval.Text = getmodel.data.controls.items[i].items[0].value + "—" + getmodel.data.controls.items[i].items[1].value;
                        break;
                    case "请假天数":
                        txtDaysleave.Text = getmodel.data.controls.items[i].value;
                        break;
                    case "请假事由":
                        txtReasonleave.Text = getmodel.data.controls.items[i].value;
                        break;
                    case "照片":                     
                        break;
                    default:break;
                }          
            }
        }

        /// <summary>
        /// Closes the window without any further action.
        /// </summary>
        private void TaskClose_MouseLeftBuutonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 拖动窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void spltask_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the window be dragged while the left button is held on this element.
            DragMove();
        }
        /// <summary>
        ///  同意按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_MouseLeftButtonUp(object sender, RoutedEventArgs e)
        {       
        }

        /// <summary>
        /// 拒绝按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRefuse_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // The action depends on the label that the constructor gave the button.
            if (btnRefuse.Content.ToString() == "拒绝")
            {
            }
            else if (btnRefuse.Content.ToString() == "查阅")
            {           
                // The server's reply "1" means the document was marked as read, and the window
                // then closes; any other reply shows a failure message and keeps the window open.
                string getarmandd = AccountManage.ReadOfficial(getModel.data.id.ToString());
                if (getarmandd == "1")
                {
                    this.Close();
                }
                else
                {
                    MessageBox.Show("操作失败");
                }
            }
            else if (btnRefuse.Content.ToString() == "删除")
            {
                return;
            }
        }
    }
}
