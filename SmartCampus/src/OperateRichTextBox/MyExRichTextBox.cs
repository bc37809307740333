/*
 * Extends RichTextBox with its own paste handling and a bool property that switches the control's
 * style. Once the control has loaded, and only if it is editable, a Paste command binding is
 * added. For a clipboard image, that binding wraps the bitmap in an ImageExtendControl tagged with
 * a fresh id and inserts it at the caret through RichTextBoxRealization.ControlCaretPosition.
 * Clipboard text is pasted as plain text by the base Paste. Changing TextDecoration looks up a
 * style resource by key and assigns it to the control.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Input;

namespace SmartCampus.OperateRichTextBox
{
    /// <summary>
    /// 继承rich
    /// </summary>
    public class MyExRichTextBox : RichTextBox
    {
        /// <summary>
        /// The default is false. The callback runs only when the value changes, so the style is not
        /// touched until TextDecoration is first set to a different value.
        /// </summary>
        public static readonly DependencyProperty TextDecorationProperty =
            DependencyProperty.Register("TextDecoration", typeof(bool), typeof(MyExRichTextBox),
             new UIPropertyMetadata(false, new PropertyChangedCallback(UnderlinePropertyChangedCallback)));

        public MyExRichTextBox()
            : base()
        {
            this.Loaded += new RoutedEventHandler(MyExRichTextBox_Loaded);
        }

        void MyExRichTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            // IsReadOnly is checked only when the control loads. Changing it later neither adds
            // nor removes the paste binding.
            bool isRead = IsReadOnly;
            if (!isRead)
            {
                CommandBinding paste = new CommandBinding();
                paste.Command = ApplicationCommands.Paste;
                paste.CanExecute += new CanExecuteRoutedEventHandler(cmd_CanExecute);
                paste.Executed += new ExecutedRoutedEventHandler(cmd_Executed);
                CommandBindings.Add(paste);

            }
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }


        private void cmd_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            bool isContainsImage = Clipboard.ContainsImage();
            if (isContainsImage)
            {
                BitmapSource bitMapSource = Clipboard.GetImage();
                System.Drawing.Bitmap bitMap = ImageCovertHelper.ToBitmap(bitMapSource);
                // The id is a GUID in upper case with its dashes removed (32 hex characters) and
                // is kept in Tag. RichTextBoxRealization.AddToMySelf copies an image only when
                // both its Tag and its ToolTip are set, and this code sets both.
                string guid = Guid.NewGuid().ToString().ToUpper().Replace("-", "");
                ImageExtendControl imgControl = new ImageExtendControl();
                imgControl.Stretch = System.Windows.Media.Stretch.None;
                imgControl.Tag = guid;
                imgControl.Image = bitMap;
                imgControl.ToolTip = ProtocolFactory.PictrueType.User;
                RichTextBoxRealization.ControlCaretPosition(this, imgControl);
                Clipboard.SetImage(bitMapSource);
            }
            else
            {
                bool isText = Clipboard.ContainsText();
                if (isText)
                {
                    string msg = Clipboard.GetText();
                    if (!string.IsNullOrEmpty(msg))
                    {
                        // Clipboard.SetText replaces the clipboard's contents with the text format
                        // alone, so the base Paste inserts plain text without any rich formatting
                        // that was copied. When the clipboard holds neither an image nor non-empty
                        // text, nothing is inserted.
                        Clipboard.SetText(msg);
                        Paste();
                    }
                }
            }
        }

        private void cmd_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Paste is always reported as available, even when the clipboard is empty;
            // cmd_Executed then inserts nothing.
            e.CanExecute = true;
        }


        public bool TextDecoration
        {
            get { return (bool)GetValue(TextDecorationProperty); }
            set { SetValue(TextDecorationProperty, value); }
        }

        /// <summary>
        /// The style key is chosen from the control's current TextDecoration value. FindResource
        /// searches the control's resource chain and throws if the key is missing. Assigning Style
        /// replaces whatever style the control had before.
        /// </summary>
        public static void UnderlinePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                MyExRichTextBox dtb = (MyExRichTextBox)d;

                if (dtb.TextDecoration)
                {
                    Style style = dtb.FindResource("RichTextBoxRunStyle") as Style;
                    dtb.Style = style;
                }
                else
                {
                    Style style = dtb.FindResource("RichTextBoxStyle") as Style;
                    dtb.Style = style;
                }
            }
        }
    }
}
