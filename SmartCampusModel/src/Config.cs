namespace SmartCampusModel
{
    /// <summary>
    /// B端配置
    /// </summary>
    public  class Config
    {
        /// <summary>
        /// 文件上传接口是否公用接口  0：公用 1：校园私有
        /// </summary>
        public int SchoolPrivate { get; set; }
        /// <summary>
        /// 账号排序
        /// </summary>
        public int index { get; set; }
        /// <summary>
        /// 账号名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 登录密码
        /// </summary>
        public string Password { get; set; }
    }
}
