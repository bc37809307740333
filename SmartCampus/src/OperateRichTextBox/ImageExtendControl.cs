/*
 * Helpers for images and text in the chat box. ImageExtendControl keeps a System.Drawing bitmap
 * alongside the WPF Source built from it. ProtocolFactory holds the markers that stand for
 * pictures and emoticons in message text. The image helpers convert and load bitmaps,
 * HyperLinkText splits text into styled runs and clickable links, and ColorConvert turns an ABGR
 * number into a WPF colour.
 */
using System.IO;
using System.Windows.Media.Imaging;

namespace SmartCampus.OperateRichTextBox
{
    /// <summary>
    /// 聊天框里的图片（表情或用户图片），显示它所持有的 Bitmap
    /// </summary>
    public class ImageExtendControl : System.Windows.Controls.Image
    {
        private System.Drawing.Bitmap _image;

        public System.Drawing.Bitmap Image
        {
            get { return _image; }
            set
            {
                _image = value;
                // Setting the bitmap also rebuilds Source through Login.ToBitmapSource, so the
                // stored bitmap and the displayed picture stay in step; null clears both.
                Source = value == null ? null : Login.ToBitmapSource(value);
            }
        }
    }

    /// <summary>
    /// 聊天文字协议中的标记
    /// </summary>
    public static class ProtocolFactory
    {
        public enum PictrueType
        {
            System,
            User,
        }

        public static string EnterCode = "\r\n";
        /// <summary>
        /// 用户图片：bmpLeft + 图片键 + bmpRight
        /// </summary>
        public static string bmpLeft = "[bmp:";
        public static string bmpRight = ":bmp]";
        /// <summary>
        /// 表情：EmoticonLeft + 表情编号 + EmoticonRight（单个字符）
        /// </summary>
        public static string EmoticonLeft = "/{";
        public static string EmoticonRight = "}";

        public static string GetPictureProtocol(ImageExtendControl img)
        {
            // The control's Tag holds the picture key, so an image tagged k1 becomes
            // "[bmp:k1:bmp]".
            return bmpLeft + img.Tag + bmpRight;
        }
    }

    /// <summary>
    /// 图片转换
    /// </summary>
    public static class ImageCovertHelper
    {
        public static System.Drawing.Bitmap ToBitmap(System.Windows.Media.Imaging.BitmapSource source)
        {
            // Encodes to PNG in memory so the WPF BitmapSource can be read back as a
            // System.Drawing bitmap.
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(source));
            var stream = new MemoryStream();
            encoder.Save(stream);
            return new System.Drawing.Bitmap(stream);
        }

        public static System.Drawing.Bitmap OpenFileToBitmap(string path)
        {
            return OperateImage.OpenFileToBitmap(path);
        }
    }

    /// <summary>
    /// 图片读写
    /// </summary>
    public static class OperateImage
    {
        public static void WriteToFile(byte[] bytes, string fileName)
        {
            File.WriteAllBytes(fileName, bytes);
        }

        public static System.Drawing.Bitmap MSBytesToBmp(byte[] bytes)
        {
            return new System.Drawing.Bitmap(new MemoryStream(bytes));
        }

        /// <summary>
        /// 读入内存，不锁定文件
        /// </summary>
        public static System.Drawing.Bitmap OpenFileToBitmap(string path)
        {
            return MSBytesToBmp(File.ReadAllBytes(path));
        }
    }

    /// <summary>
    /// 文字中的网址显示为超链接
    /// </summary>
    public static class HyperLinkText
    {
        private static readonly System.Text.RegularExpressions.Regex Url = new System.Text.RegularExpressions.Regex(@"(https?://|www\.)[^\s]+");

        public static void SetHyperText(string text, System.Windows.Documents.Paragraph para, SmartCampusModel.FontClass font)
        {
            int last = 0;
            foreach (System.Text.RegularExpressions.Match m in Url.Matches(text))
            {
                if (m.Index > last)
                    para.Inlines.Add(SetFont.SetRunFontEx(new System.Windows.Documents.Run(text.Substring(last, m.Index - last)), font));
                string address = m.Value.StartsWith("www.") ? "http://" + m.Value : m.Value;
                var link = new System.Windows.Documents.Hyperlink(new System.Windows.Documents.Run(m.Value)) { NavigateUri = new System.Uri(address) };
                link.RequestNavigate += (s, e) => System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
                para.Inlines.Add(link);
                last = m.Index + m.Length;
            }
            if (last < text.Length)
                para.Inlines.Add(SetFont.SetRunFontEx(new System.Windows.Documents.Run(text.Substring(last)), font));
        }
    }

    public static class ColorConvert
    {
        /// <summary>
        /// ABGR 整数文本（十进制，或 # / 0x 开头的十六进制）转为颜色；透明度为 0 时按不透明处理
        /// </summary>
        public static System.Windows.Media.Color ParseAbgrColorEx(string abgr)
        {
            // Null is read as "0". Hex needs a # or 0x prefix; anything else is parsed as a signed
            // 64-bit decimal and cut to 32 bits.
            string s = (abgr ?? "0").Trim();
            uint v = s.StartsWith("#") || s.StartsWith("0x") ? System.Convert.ToUInt32(s.TrimStart('#').Replace("0x", ""), 16) : (uint)System.Convert.ToInt64(s);
            // The top byte is alpha, and the lower bytes are red, green and blue, starting from
            // the lowest. For example, 0xFF0000 has alpha 0, which is read as 255, so it gives
            // opaque blue, and 255 gives opaque red.
            byte a = (byte)(v >> 24);
            return System.Windows.Media.Color.FromArgb(a == 0 ? (byte)255 : a, (byte)v, (byte)(v >> 8), (byte)(v >> 16));
        }
    }
}
