using System;

namespace SmartCampus
{
    /// <summary>
    /// Event data holding one settable search string.
    /// </summary>
    public class SearchEventArgs : EventArgs
    {
        /// <summary>
        /// Stays null until a value is assigned.
        /// </summary>
        public string SearchText { get; set; }
    }
}
