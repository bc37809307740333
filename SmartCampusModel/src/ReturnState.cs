namespace SmartCampusModel
{
    #region 返回消息状态
    /// <summary>
    /// 消息状态类
    /// </summary>
    public class ReturnState
    {
        /// <summary>
        /// 返回状态码200成功，其余失败
        /// </summary>
        public int status { get; set; }
        /// <summary>
        /// 返回状态消息
        /// </summary>
        public object message { get; set; }
        /// <summary>
        /// 返回数据集
        /// </summary>
        public object data { get; set; }
    }
    #endregion
}
