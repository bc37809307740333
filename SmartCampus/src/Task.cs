/*
 * Loads two task lists for the main window, the pending tasks (status "2") and the history tasks
 * (status "1"), binds each to its ListView and writes the counts into main-window text blocks. The
 * constructor hooks a resize handler on each list and then runs both loads. Each load first asks
 * for page 1 with 10 records, and if the reply has more than one page it asks again with the page
 * size set to the record count. The two TaskModel fields are shared state: each load reads the
 * other one's model to fill the combined total, so the total is written by whichever load finds
 * the other model already set. The pending load updates controls through the dispatcher, while the
 * history load touches them directly and so must run on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using SmartCampusBLL;
using SmartCampusTool;
using SmartCampusModel;

namespace SmartCampus
{
    /// <summary>
    /// 主界面加载任务类
    /// 负责加载主界面待处理任务，历史任务
    /// </summary>
    public class Task
    {
        /// <summary>
        /// List that shows the pending tasks; passed in as the constructor's first argument.
        /// </summary>
        private readonly ListView _taskAgentToday = null;
        /// <summary>
        /// List that shows the history tasks; passed in as the constructor's second argument.
        /// </summary>
        private readonly ListView _taskHistoryAgency = null;
        /// <summary>
        /// Pending-task model from the last successful load, null before the first one; the history
        /// load reads it to compute the total.
        /// </summary>
        private TaskModel _agentTodayModel = null;
        /// <summary>
        /// History-task model from the last successful load, null before the first one; the pending
        /// load reads it to compute the total.
        /// </summary>
        private TaskModel _historyAgencyModel = null;
        public Task(ListView list, ListView list1)
        {
            _taskAgentToday = list;
            _taskHistoryAgency = list1;
            // The handlers are attached before any data is bound, so the name column is also
            // resized on the first layout pass.
            _taskAgentToday.SizeChanged += lstTodayAgency_SizeChanged;
            _taskHistoryAgency.SizeChanged += lstHistoryAgency_SizeChanged;
            // Both lists start unbound; each load then sets DataContext to its model's dataList.
            _taskAgentToday.DataContext = null;
            _taskHistoryAgency.DataContext = null;
            // Pending runs first, and its UI part is posted to the dispatcher; history runs
            // straight through.
            LoadTaskAgentToday();
            LoadTaskHistoryAgency();
        }

        /// <summary>
        /// 监听List大小变化 调整列宽度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstTodayAgency_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // If the list's view is not a GridView, no column is resized.
            var gridView = _taskAgentToday.View as GridView;
            if (gridView != null)
            {
                foreach (var dColumn in gridView.Columns)
                {
                    // Columns are matched by the text of their header; if none reads "taskName",
                    // the width is left as it is.
                    if (dColumn.Header.ToString().Equals("taskName"))
                    {
                        // The taskName column fills whatever width the other columns leave: 180 is
                        // kept for them. For a list 600 wide, taskName gets 420. Below 180 it gets 0.
                        dColumn.Width = Math.Max(0, _taskAgentToday.ActualWidth - 180);
                        return;
                    }            
                }
            }
        }

        /// <summary>
        /// 监听List大小变化 调整列宽度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstHistoryAgency_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var gridView = _taskHistoryAgency.View as GridView;
            if (gridView != null)
            {
                foreach (var dColumn in gridView.Columns)
                {
                    if (dColumn.Header.ToString().Equals("Name"))
                    {
                        // The Name column gets whatever is left after 140 is kept for the other
                        // columns: a list 500 wide gives Name 360, and anything under 140 gives 0.
                        dColumn.Width = Math.Max(0, _taskHistoryAgency.ActualWidth - 140);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 加载待办任务
        /// </summary>
        public void LoadTaskAgentToday()
        {
            // Any failure in the requests or in building the update is only logged; the lists and
            // counts keep their last values.
            try
            {
                //第一次请求是为了获取记录数
                var dictionary = new Dictionary<string, string>
                {
                    {"pageIndex", "1"},
                    {"pageSize", "10"},
                    {"status", "2"},
                    {"today", DateTime.Now.ToString("s")},
                    {"schoolId",UserLogin.schoolid}
                };
                var json = PackReflectionEntity.DictionaryJson(dictionary);
                _agentTodayModel = AccountManage.GetListPageTask(json);
                // More than one page means the first reply did not hold every record, so the
                // request is sent again with page 1 and a page size equal to the record count. If
                // the server reports 23 records over 3 pages, the second request asks for a page
                // size of "23".
                if (_agentTodayModel.data.pageCount > 1)
                {
                    dictionary = new Dictionary<string, string>
                    {
                        {"pageIndex", "1"},
                        {"pageSize", _agentTodayModel.data.recordCount.ToString()},
                        {"status", "2"},
                        {"today", DateTime.Now.ToString("s")},
                        {"schoolId",UserLogin.schoolid}

                    };
                    json = PackReflectionEntity.DictionaryJson(dictionary);
                    _agentTodayModel = AccountManage.GetListPageTask(json);
                }                 
                // The model is also published on UserDefinition, where other code can read it.
                UserDefinition.AgentToday = _agentTodayModel;
                // The UI update goes to the dispatcher, so this method can be called from a thread
                // other than the UI thread. _agentTodayModel is read again when the delegate runs, not
                // when it is posted.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart((() =>
                {

                    // The "no task" marker is hidden first and shown again only when there are no
                    // records.
                    UserDefinition.MainWindow.NoTodaytask.Visibility = Visibility.Hidden;
                    if (_agentTodayModel.data.recordCount == 0)
                    {
                        UserDefinition.MainWindow.NoTodaytask.Visibility = Visibility.Visible;
                    }
                    _taskAgentToday.DataContext = _agentTodayModel.data.dataList;
                    //界面更新
                    UserDefinition.MainWindow.txtAgentToday.Text = _agentTodayModel.data.recordCount.ToString();
                    // TodayAgency is -1 before the first load, so the tasks image is not swapped then.
                    // After that, it changes only when the new count is higher than the last one
                    // seen. With a last count of 3 and a new one of 5, the image changes.
                    if (UserDefinition.TodayAgency != -1)
                    {
                        if (_agentTodayModel.data.recordCount > UserDefinition.TodayAgency)
                        {
                            UserDefinition.MainWindow.Tasks.ImageSource = new BitmapImage(new Uri("pack://application:,,,/uiresources/SysImage/tasks.png"));
                        }
                    }
                    UserDefinition.TodayAgency = _agentTodayModel.data.recordCount;
                    // The combined total is written only once the history model exists; with 600
                    // pending and 500 history tasks it shows "999".
                    if (_historyAgencyModel != null)
                    {
                        if (_agentTodayModel.data.recordCount + _historyAgencyModel.data.recordCount > 999)
                        {
                            UserDefinition.MainWindow.txtTotalTask.Text = "999";
                        }
                        else
                        {
                            UserDefinition.MainWindow.txtTotalTask.Text = (_agentTodayModel.data.recordCount + _historyAgencyModel.data.recordCount).ToString();
                        }
                    }

                })));
            }
            catch (Exception ex)
            {
                WriteLog.WriteError(ex.ToString());
            }
        }

        /// <summary>
        /// 加载历史任务
        /// </summary>
        public void LoadTaskHistoryAgency()
        {
            try
            {
                // The records from the previous load are cleared before the new model is
                // requested.
                if (_historyAgencyModel != null)
                {
                    if (_historyAgencyModel.data.dataList != null) _historyAgencyModel.data.dataList.Clear();
                }
                var dictionary = new Dictionary<string, string>
                {
                    {"pageIndex", "1"},
                    {"pageSize", "10"},
                    {"status", "1"},
                    {"today", DateTime.Now.ToString("s")},
                    {"schoolId",UserLogin.schoolid}
                };
                var json = PackReflectionEntity.DictionaryJson(dictionary);
                _historyAgencyModel = AccountManage.GetListPageTask(json);
                // Same two-step request as the pending load: a second call fetches every record in
                // one page when the first reply has more than one page.
                if (_historyAgencyModel.data.pageCount > 1)
                {
                    dictionary = new Dictionary<string, string>
                    {
                        {"pageIndex", "1"},
                        {"pageSize", _historyAgencyModel.data.recordCount.ToString()},
                        {"status", "1"},
                        {"today", DateTime.Now.ToString("s")},
                        {"schoolId",UserLogin.schoolid}
                    };
                    json = PackReflectionEntity.DictionaryJson(dictionary);
                    _historyAgencyModel = AccountManage.GetListPageTask(json);
                }      
                // The model is also published on UserDefinition, where other code can read it.
                UserDefinition.HistoryAgency = _historyAgencyModel;
                // These control updates run on the calling thread, with no dispatcher.
                UserDefinition.MainWindow.NoHistask.Visibility = Visibility.Hidden;
                if (_historyAgencyModel.data.recordCount == 0)
                {
                    UserDefinition.MainWindow.NoHistask.Visibility = Visibility.Visible;
                }
                _taskHistoryAgency.DataContext = _historyAgencyModel.data.dataList;
                UserDefinition.MainWindow.txtHistoryAgency.Text = _historyAgencyModel.data.recordCount.ToString();
                // The total can only be written once the pending model exists.
                if (_agentTodayModel != null)
                {
                    // The total is capped at 999, as in the pending-task load.
                    UserDefinition.MainWindow.txtTotalTask.Text = Math.Min(999, _agentTodayModel.data.recordCount + _historyAgencyModel.data.recordCount).ToString();
                }        
            }
            catch (Exception ex)
            {
                WriteLog.WriteError(ex.ToString());
            }
        }
    }
}
