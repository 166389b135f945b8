using System;
using System.Drawing;

namespace Imps.Client.Mobile.Sp.ChatManage
{
    /// <summary>
    /// 头像选择中的一个头像
    /// </summary>
    public class ImageItem
    {
        #region Fields
        private string _imagePath = string.Empty;
        private Image _image;
        private bool _type = true;
        private string _text = string.Empty;
        #endregion

        public ImageItem()
        {
        }

        #region Properties
        /// <summary>头像文件</summary>
        public string ImagePath
        {
            get { return this._imagePath; }
            set { this._imagePath = value; }
        }

        public Image Image
        {
            get { return this._image; }
            set { this._image = value; }
        }

        /// <summary>true 为系统头像，false 为自定义头像</summary>
        public bool Type
        {
            get { return this._type; }
            set { this._type = value; }
        }

        /// <summary>文件名</summary>
        public string Text
        {
            get { return this._text; }
            set { this._text = value; }
        }
        #endregion
    }
}
