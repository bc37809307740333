/*
 * Applies a FontClass's settings to a WPF Run. SetRunFont copies the size and family, and turns on
 * bold, italic or underline only when the matching field asks for it; otherwise the Run keeps
 * those values as they were. A null FontClass leaves the Run unchanged. SetRunFontEx does the same
 * and also sets the foreground from FontColor, parsed by ColorConvert.ParseAbgrColorEx. Both
 * methods change the Run in place and return the same Run.
 */
using SmartCampusModel;
using System.Windows.Media;
using System.Windows;
using System.Windows.Documents;

namespace SmartCampus.OperateRichTextBox
{
    /// <summary>
    /// 设置字体
    /// </summary>
    class SetFont
    {
        /// <summary>
        /// 设置消息添加字体
        /// </summary>
        /// <param name="r">消息段</param>
        /// <param name="_FontClass">字体设置</param>
        /// <returns>消息段</returns>
        public static Run SetRunFont(Run r, FontClass _FontClass)
        {
            if (_FontClass != null)
            {
                r.FontSize = _FontClass.FontSize;
                r.FontFamily = new FontFamily(_FontClass.FamilyName);
                // Bold and Italic are compared as exact, case-sensitive strings, so any other
                // value, including "bold", leaves the weight or style as it was.
                if (_FontClass.Bold == "Bold")
                {
                    r.FontWeight = FontWeights.Bold;
                }
                if (_FontClass.Italic == "Italic")
                {
                    r.FontStyle = FontStyles.Italic;
                }
                if (_FontClass.IsUnderline)
                {
                    r.TextDecorations = TextDecorations.Underline;
                }
            }
            return r;
        }

        /// <summary>
        /// 设置消息添加字体
        /// </summary>
        /// <param name="r">消息段</param>
        /// <param name="_FontClass">字体设置</param>
        /// <returns>消息段</returns>
        public static Run SetRunFontEx(Run r, FontClass _FontClass)
        {
            Run retVal = SetRunFont(r, _FontClass);
            if (_FontClass != null)
            {
                // Runs after SetRunFont, only when a FontClass was given, and replaces any
                // foreground the Run already had.
                retVal.Foreground = new SolidColorBrush(ColorConvert.ParseAbgrColorEx(_FontClass.FontColor));
            }
            return retVal;
        }
    }
}
