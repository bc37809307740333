namespace SmartCampus.Properties
{
    /// <summary>
    /// Resources.resx 中的资源
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("SmartCampus.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        /// <summary>
        /// 消息提示音
        /// </summary>
        internal static global::System.IO.UnmanagedMemoryStream msg
        {
            get { return ResourceManager.GetStream("msg"); }
        }
    }
}
