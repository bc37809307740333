namespace SmartCampusModel
{
    /// <summary>
    /// 聊天文字的字体设置
    /// </summary>
    public class FontClass
    {
        public double FontSize { get; set; }
        public string FamilyName { get; set; }
        /// <summary>
        /// "Bold" 为粗体
        /// </summary>
        public string Bold { get; set; }
        /// <summary>
        /// "Italic" 为斜体
        /// </summary>
        public string Italic { get; set; }
        public bool IsUnderline { get; set; }
        /// <summary>
        /// ABGR 颜色文本
        /// </summary>
        public string FontColor { get; set; }
    }
}
