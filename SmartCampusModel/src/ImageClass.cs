/*
 * Bundles one image for display, held as a WPF ImageSource, a path string and an optional
 * System.Drawing Bitmap, together with an id, tip and text strings and four boolean flags.
 */
using System.Windows.Media;

namespace SmartCampusModel
{
    public class ImageClass
    {
        /// <summary>
        /// The explicit backing fields exist to set defaults: Visibility starts true, while Left,
        /// Top and First start false.
        /// </summary>
        private bool _Visibility = true;
        private bool _Left = false;
        private bool _Top = false;
        private bool _First = false;
        public ImageSource FaceSouce { get; set; }
        public string FacePath { get; set; }
        public string tip { get; set; }
        public string Id { get; set; }

        public bool Visibility
        {
            get { return _Visibility; }
            set { _Visibility = value; }
        }
        public bool Left
        {
            get { return _Left; }
            set { _Left = value; }
        }
        public bool Top
        {
            get { return _Top; }
            set { _Top = value; }
        }
        public bool First
        {
            get { return _First; }
            set { _First = value; }
        }
        public string text { get; set; }
        /// <summary>
        /// Bitmap and FaceSouce are independent, so setting one leaves the other unchanged.
        /// </summary>
        public System.Drawing.Bitmap Bitmap { get; set; }
    }
}
