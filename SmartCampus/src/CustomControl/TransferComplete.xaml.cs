/*
 * A user control that shows one finished file transfer: file icon, name, size, transfer time and
 * type. Each value is a dependency property, read by the XAML through a DataContext that points at
 * the control itself. The TranTime setter parses the incoming text as a date and stores a
 * reformatted string, so the getter returns the formatted text rather than what was assigned.
 * Clicking the text block opens Explorer with the file selected, built from the folder in
 * UserDefinition.FilePath plus FileName.
 */
using System.Windows.Controls;
using System.Windows;
using System;

namespace SmartCampus.CustomControl
{
    /// <summary>
    /// TransferComplete.xaml 的交互逻辑
    /// </summary>
    public partial class TransferComplete : UserControl
    {
       
        public TransferComplete()
        {
            InitializeComponent();
            this.DataContext = this;
            
        }
        public static readonly DependencyProperty ImageSourceProperty =
        DependencyProperty.RegisterAttached("FileIco", typeof(System.Windows.Media.ImageSource), typeof(TransferComplete),
        new FrameworkPropertyMetadata(null));



        public static readonly DependencyProperty FileNameProperty = 
         DependencyProperty.Register("FileName", typeof(string), typeof(TransferComplete), new PropertyMetadata());
        public static readonly DependencyProperty FileSizeProperty = DependencyProperty.Register(
             "FileSize", typeof(string), typeof(TransferComplete), new PropertyMetadata());

        public static readonly DependencyProperty TranTimeProperty =
      DependencyProperty.Register("TranTime", typeof(string), typeof(TransferComplete), new PropertyMetadata());

        public static readonly DependencyProperty TranTypeProperty =
       DependencyProperty.Register("TranType", typeof(string), typeof(TransferComplete), new PropertyMetadata());
  
        public System.Windows.Media.ImageSource FileIco
        {
            get { return (System.Windows.Media.ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public string FileName
        {
            get { return (string)GetValue(FileNameProperty); }
            set { SetValue(FileNameProperty, value); }
        }
        public string FileSize
        {
            get { return (string)GetValue(FileSizeProperty); }
            set { SetValue(FileSizeProperty, value); }
        }

        public string TranTime
        {
            get { return (string)GetValue(TranTimeProperty); }
            set {
                // Only assignments made through this wrapper are reformatted. XAML and bindings
                // call SetValue on TranTimeProperty directly and store the text unchanged.
                // Convert.ToDateTime parses with the current culture: an unparseable string throws
                // FormatException before anything is stored, and null becomes DateTime.MinValue.
                DateTime ntfTranTime = Convert.ToDateTime(value);
                // HH is the 24-hour clock. "/" is the culture's date separator.
                SetValue(TranTimeProperty, ntfTranTime.ToString("yyyy/MM/dd HH:mm")); }
        }

        public string TranType
        {
            get { return (string)GetValue(TranTypeProperty); }
            set { SetValue(TranTypeProperty, value); }
        }

        private void TextBlock_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Diagnostics.ProcessStartInfo Info=new System.Diagnostics.ProcessStartInfo("Explorer.exe");
            // /e opens an Explorer window and /select highlights the named item. The quotes keep a
            // path that contains spaces together as one argument.
            Info.Arguments = "/e,/select,\"" + UserDefinition.FilePath + "\\" + FileName + "\"";
         System.Diagnostics.Process.Start(Info);            
        }

        private void TxtClear_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
           
        }




        
    }
}
