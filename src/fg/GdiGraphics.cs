/*
 * Keeps one shared background image, either copied from an image file or a blank bitmap of the
 * screen size filled with ColorManager.BackColor. InitializeEnv should run before the blank
 * default is built, because the size is read only there and otherwise stays 240×320. Every change
 * goes through Replace, which disposes the previous image, so an Image taken from BackGroundImage
 * becomes unusable after the next change.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace fg
{
    /// <summary>
    /// 窗体的背景图。用户自定义的背景（Fetion 文档目录下的 CustomBg.png）从文件读取，
    /// 默认背景是一张空白占位图。
    /// </summary>
    public static class GdiGraphics
    {
        private static Image _backGroundImage;
        private static Size _screenSize = new Size(240, 320);

        /// <summary>
        /// 读取屏幕尺寸，作为背景图的大小
        /// </summary>
        public static void InitializeEnv()
        {
            try
            {
                Rectangle screen = Screen.PrimaryScreen.Bounds;
                // A zero screen size, or a failed read, leaves the earlier size in place.
                if (screen.Width > 0 && screen.Height > 0)
                {
                    _screenSize = screen.Size;
                }
            }
            catch (Exception)
            {
                // 没有显示设备时按设计尺寸
            }
        }

        /// <summary>
        /// 用图片文件作背景；文件读不出来时用默认背景
        /// </summary>
        public static void SetBackGroundImage(string path)
        {
            Image image = null;
            try
            {
                // 读入内存，不占用文件
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    using (Image fromFile = Image.FromStream(fs))
                    {
                        // Copying into a new Bitmap lets the stream and the file close at once,
                        // since an image decoded from a stream needs that stream kept open.
                        image = new Bitmap(fromFile);
                    }
                }
            }
            catch (Exception)
            {
                image = null;
            }
            // Any failure to open or decode, including a missing file or a null path, falls back
            // to the blank default.
            if (image == null)
            {
                SetDefaultBackGroundImage();
                return;
            }
            Replace(image);
        }

        /// <summary>
        /// 使用默认背景（空白占位图）
        /// </summary>
        public static void SetDefaultBackGroundImage()
        {
            Bitmap bmp = new Bitmap(_screenSize.Width, _screenSize.Height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(ColorManager.BackColor);
            }
            Replace(bmp);
        }

        /// <summary>
        /// 当前背景图
        /// </summary>
        public static Image BackGroundImage
        {
            get
            {
                if (_backGroundImage == null)
                {
                    SetDefaultBackGroundImage();
                }
                return _backGroundImage;
            }
        }

        private static void Replace(Image image)
        {
            // The new image is stored before the old one is disposed, so the field never points at
            // a disposed image.
            Image old = _backGroundImage;
            _backGroundImage = image;
            if (old != null)
            {
                old.Dispose();
            }
        }
    }
}
