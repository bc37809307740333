/*
 * Loads the emoticon list from Elfinface\Elfinface.xml under the application base folder into
 * ImageClass entries, each with its picture, path, tip and text. It then pads the list and flags
 * entries for a grid twelve wide. GetImageByPath turns each file into a BitmapImage read fully
 * into memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using SmartCampusModel;


namespace SmartCampus
{
    /// <summary>
    /// 将表情文件信息加载到加入列表中
    /// </summary>
    public class LoadFace
    {
        private static string XmlPath = Path.Combine(System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase, @"Elfinface\Elfinface.xml");
        private static string RootPath = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase;

        /// <summary>
        /// 读取图片并添加到资源中去
        /// </summary>
        public static List<ImageClass> LoadFaceImage()
        {
            const int maxWidthCount = 12;
            List<ImageClass> list = new List<ImageClass>();

            try
            {
                // Each Emoticon element under Emoticons must carry tip, frame and text attributes;
                // the frame value is both the file name under Elfinface and the entry's Id.
                XDocument xm = XDocument.Load(XmlPath);
                var emoticons = from cm_FRIEND_TREEVIEW in xm.Descendants("Emoticons").Elements("Emoticon")
                                select cm_FRIEND_TREEVIEW;
                foreach (XElement ele in emoticons)
                {
                    ImageClass imageemt = new ImageClass();
                    imageemt.tip = ele.Attribute("tip").Value;

                    string str = System.IO.Path.Combine(RootPath, "Elfinface\\" + ele.Attribute("frame").Value);
                    imageemt.FaceSouce = GetImageByPath(str);
                    imageemt.FacePath = str;
                    imageemt.text = ele.Attribute("text").Value;
                    imageemt.Id = ele.Attribute("frame").Value;
                    imageemt.Bitmap = OperateRichTextBox.ImageCovertHelper.OpenFileToBitmap(str);
                    list.Add(imageemt);
                }

                // Three hidden placeholders are appended after the real emoticons.
                for (int i = 0; i < 3; i++)
                {
                    ImageClass image = new ImageClass();
                    image.Visibility = false;
                    list.Add(image);
                }
                list[0].First = true;
                // The first 12 entries get Top. This needs at least 12 entries, nine emoticons
                // plus the placeholders; otherwise the indexing throws and the catch returns null.
                for (int Width = 0; Width < maxWidthCount; Width++)
                {
                    list[Width].Top = true;
                }



                int count = list.Count;
                // Left is set on every 12th index. With 25 emoticons plus 3 placeholders, count is
                // 28 and i runs 0, 12, 24.
                for (int i = 0, k = 0; count > i; i = ++k * maxWidthCount)
                {
                    list[i].Left = true;
                }

            }
            catch
            {
                // Any failure, such as a missing XML file or attribute, returns null instead of a
                // partial list.
                return null;
            }


            return list;
        }

        /// <summary>
        /// 提供的接口来加载图片
        /// </summary>
        public static BitmapImage GetImageByPath(String path)
        {
            // A missing path returns null, so callers get no image for it.
            if (File.Exists(path))
            {

                // The whole file is read into a byte array and the reader is closed before
                // decoding, so the BitmapImage decodes from a MemoryStream and does not hold the
                // file open.
                BinaryReader reader = new BinaryReader(File.Open(path, FileMode.Open, FileAccess.Read));
                FileInfo fileinf = new FileInfo(path);
                byte[] buffer = reader.ReadBytes((int)fileinf.Length);
                reader.Close();


                BitmapImage im = new BitmapImage();
                im.BeginInit();
                im.StreamSource = new MemoryStream(buffer);
                im.EndInit();
                return im;
            }
            else
                return null;
        }
    }
}
