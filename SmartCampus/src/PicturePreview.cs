/*
 * Shows one image in an owned preview window, shrinks it to fit the primary screen and lets the
 * user zoom, pan and rotate it. Each constructor sets the image source and starting size, then
 * calls ImageShow to size the image and the window. Zoom, pan and rotate act on transforms from
 * the markup: sfr for scale, tlt for translation, and the rotation at index 2 of the image's
 * TransformGroup. Panning needs the mouse-down handler to record centerPoint and set the flag
 * before the move handler reads them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Drawing;
using SmartCampusModel;


namespace SmartCampus
{
    public partial class PicturePreview : System.Windows.Window
    {
        /// <summary>
        /// Only strings starting with "file" load an image; any other string leaves the image empty
        /// but still runs ImageShow.
        /// </summary>
        public PicturePreview(string imagef)
        {
            InitializeComponent();
            Owner = UserDefinition.MainWindow; //确保子窗体始终显示在父窗体前端，即同时操作窗体时保证子窗体一直到父窗体前端  
            if (imagef.Substring(0, 4) == "file")
            { 
            String savefilepath = imagef.Substring(8);//去掉前边多余的字符串就是真正的地址了

            // System.Drawing opens the file only to read its pixel width and height, which become
            // the starting size that ImageShow scales.
            System.Drawing.Image img = System.Drawing.Image.FromFile(savefilepath);
            imagepreview.Height = img.Height;
            imagepreview.Width = img.Width;
            imagepreview.Source = new BitmapImage(new Uri(savefilepath));
            }
            ImageShow();
        }

        /// <summary>
        /// info holds a local file path; if the path is empty or the file is gone, the window stays
        /// blank and ImageShow is skipped, and a message with only info_url shows nothing either.
        /// </summary>
        public PicturePreview(Chat imagef)
        {
            InitializeComponent();
            Owner = UserDefinition.MainWindow; //确保子窗体始终显示在父窗体前端，即同时操作窗体时保证子窗体一直到父窗体前端  
            if (!string.IsNullOrEmpty(imagef.info))
            {
                if (!System.IO.File.Exists(imagef.info))
                    return;
                System.Drawing.Image img = System.Drawing.Image.FromFile(imagef.info);
                imagepreview.Height = img.Height;
                imagepreview.Width = img.Width;
                imagepreview.Source = new BitmapImage(new Uri(imagef.info));
            }
            else if (!string.IsNullOrEmpty(imagef.info_url))
            {
                return;
            }
            else
                return;
            ImageShow();
        }
        /// <summary>
        /// An empty string, or any failure while building the Uri or BitmapImage, returns quietly
        /// and leaves the window unsized.
        /// </summary>
        public PicturePreview(string imagef,double w,double h)
        {
            InitializeComponent();
            Owner = UserDefinition.MainWindow; //确保子窗体始终显示在父窗体前端，即同时操作窗体时保证子窗体一直到父窗体前端  
            try
            {
            if (!string.IsNullOrEmpty(imagef))
            {
                imagepreview.Height = h;
                imagepreview.Width = w;
                imagepreview.Source = new BitmapImage(new Uri(imagef));
            }
            else 
                return;
            }
            catch
            { return; }
            ImageShow();
        }
        /// <summary>
        /// Picks one of three cases: both sides exceed the screen, one side does, or either side is
        /// at least 300. Images under 300 on both sides keep the window size from the markup. Each
        /// rescale divides both sides by one factor, which keeps the aspect ratio.
        /// </summary>
        private void ImageShow()
        {
            if (imagepreview.Height > SystemParameters.PrimaryScreenHeight && imagepreview.Width > SystemParameters.PrimaryScreenWidth)
            {
                if ( imagepreview.Height > imagepreview.Width)
                {
                    // On a 1080-high screen, a 2400x3000 image gives h = 3000/900 ≈ 3.33 and a
                    // size of 720x900. The window is 100 taller, 1000 in all.
                    double h = imagepreview.Height / (SystemParameters.PrimaryScreenHeight - 180);
                    double m = imagepreview.Height / h;
                    double n = imagepreview.Width / h;
                    imagepreview.Height  = m;
                    imagepreview.Width = n;
                    this.Height = m + 100;// 主窗体高度
                    this.Width = n;
                }
                else
                {
                    double h = imagepreview.Width / (SystemParameters.PrimaryScreenWidth - 180);
                    double m = imagepreview.Height  / h;
                    double n = imagepreview.Width / h;
                    imagepreview.Height = m;
                    imagepreview.Width = n;
                    this.Height = m;// 主窗体高度
                    this.Width = n;
                }
            }
            else if (imagepreview.Height > SystemParameters.PrimaryScreenHeight || imagepreview.Width > SystemParameters.PrimaryScreenWidth)
            {
                // The height is fitted first, so the width check below sees the scaled size and
                // rescales only if the width still exceeds the screen.
                if (imagepreview.Height > SystemParameters.PrimaryScreenHeight)
                {
                    double h = imagepreview.Height / (SystemParameters.PrimaryScreenHeight - 180);
                    double m = imagepreview.Height / h;
                    double n = imagepreview.Width / h;
                    imagepreview.Height = m;
                    imagepreview.Width = n;
                    this.Height = m + 100;// 主窗体高度
                    this.Width = n;
                }
                if (imagepreview.Width > SystemParameters.PrimaryScreenWidth) 
                {
                    double h = imagepreview.Width / (SystemParameters.PrimaryScreenWidth - 180);
                    double m = imagepreview.Height / h;
                    double n = imagepreview.Width / h;
                    imagepreview.Height = m;
                    imagepreview.Width = n;
                    this.Height = m;// 主窗体高度
                    this.Width = n;
                }
            }
            else if (imagepreview.Height >= 300 || imagepreview.Width >= 300)
            {
                // Images that fit but are taller than the screen height minus 160 are fitted to
                // the screen height minus 170. Shorter ones keep their size in a window 160
                // taller.
                if (imagepreview.Height > SystemParameters.PrimaryScreenHeight - 160)
                { 
                    double h = imagepreview.Height / (SystemParameters.PrimaryScreenHeight-170);
                    double m = imagepreview.Height / h;
                    double n = imagepreview.Width / h;
                    imagepreview.Height = m;
                    imagepreview.Width = n;
                    this.Height = m;// 主窗体高度
                    this.Width = n;
                }
                else
                {
                    this.Height = imagepreview.Height + 160;// 主窗体高度
                    this.Width = imagepreview.Width;
                }   
            }
            
        }

        private void MainClose_MouseLeftBuutonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// base is needed because this handler's own name hides Window.DragMove.
        /// </summary>
        private void DragMove(object sender, MouseButtonEventArgs e)
        {
            base.DragMove();
        }
        #region  图片放大缩小

        /// <summary>
        /// One standard wheel notch (Delta 120) changes both scales by 120/3500 ≈ 0.034 around the
        /// window centre. Shrinking stops once both scales are below 0.3. Below natural size the
        /// pan offset resets, which keeps the image centred.
        /// </summary>
        private void imagepreview_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            sfr.CenterX = this.ActualWidth / 2;
            sfr.CenterY = this.ActualHeight / 2;
            if (sfr.ScaleX < 0.3 && sfr.ScaleY < 0.3 && e.Delta < 0)
                return;
            sfr.ScaleX += e.Delta / 3500.0;
            sfr.ScaleY += e.Delta / 3500.0;
            if (sfr.ScaleX < 1 && sfr.ScaleY < 1)
            {
                tlt.X = 0;
                tlt.Y = 0;
            }
        }

        //定义一个点，这个点什么都不干，就是来记录状态 
        System.Windows.Point centerPoint = new System.Windows.Point(0, 0);
        //定义一个bool值，是否按下状态，这里做一个鼠标按下判断 
        bool isMouseLeftButtonDown = false;
        /// <summary>
        /// Panning happens only while the left button is held on the image and both scales are
        /// above 1.
        /// </summary>
        private void imagepreview_MouseMove(object sender, MouseEventArgs e)
        {
            if (isMouseLeftButtonDown && sfr.ScaleX > 1 && sfr.ScaleY > 1)
                Domousemove(imagepreview, e);
        }

        private void imagepreview_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //捕获鼠标，这样当鼠标移出图片时，鼠标也不会脱离图片的范围
            imagepreview.CaptureMouse();
            isMouseLeftButtonDown = true;
            centerPoint = e.GetPosition(imagepreview);
        }

        private void imagepreview_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clearing the flag stops MouseMove from panning after release.
            imagepreview.ReleaseMouseCapture();
            isMouseLeftButtonDown = false;
        }
        #endregion

        #region 图片拖动
        /// <summary>
        /// Shifts the translation by the mouse delta since the last event, then makes the current
        /// point the new origin. Moving from (100,100) to (110,95) adds 10 to tlt.X and takes 5
        /// from tlt.Y.
        /// </summary>
        private void Domousemove(System.Windows.Controls.Image img, MouseEventArgs e)
        {//鼠标左键按下 
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            //获取到当前点 
            System.Windows.Point nowPoint = e.GetPosition(img);
            //将原始点 减去 现在的点 来获取移动的位置 
            tlt.X -= centerPoint.X - nowPoint.X;
            tlt.Y -= centerPoint.Y - nowPoint.Y;
            //记录当前的点为原点 
            centerPoint = nowPoint;
        }
        private void Txtblowup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _imgzoom += 0.1;
            Imgzoom(_imgzoom);
        }
        private void Txtshrink_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _imgzoom -= 0.1;
            Imgzoom(_imgzoom);
        }
        /// <summary>
        /// Button zoom level. The wheel changes sfr without updating this value, so a button click
        /// after wheel zooming sets the scale to this value plus or minus 0.1.
        /// </summary>
        double _imgzoom = 1.0;
        /// <summary>
        /// Reads the _imgzoom field rather than its argument, writes it to both scales, and resets
        /// the pan offset below natural size, as the wheel does.
        /// </summary>
        private void Imgzoom(double size)
        {
            sfr.ScaleX = sfr.ScaleY = _imgzoom;
            sfr.ScaleX += 0.0 / 3500.0;
            sfr.ScaleY += 0.0 / 3500.0;
            if (sfr.ScaleX < 1 && sfr.ScaleY < 1)
            {
                tlt.X = 0;
                tlt.Y = 0;
            }
        }

        #endregion

    #region 矩阵旋转
        /// <summary>
        /// Expects a TransformGroup whose third child is a RotateTransform. Each call adds 90
        /// degrees, so four clicks look like the start while Angle keeps growing.
        /// </summary>
        public void RotateRight(System.Windows.Controls.Image img)
        {
            TransformGroup gr = img.RenderTransform as TransformGroup;
            TransformGroup cloneTransform = gr;

            if (cloneTransform != null)
            {
                //获取旋转对象 
                RotateTransform rtSave = cloneTransform.Children[2] as RotateTransform;
                //获取当前旋转的度数并增加90度 
                rtSave.Angle += 90;
            }
        }

        private void Txtrotate_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            RotateRight(imagepreview);
        }

        #endregion
    }
}
