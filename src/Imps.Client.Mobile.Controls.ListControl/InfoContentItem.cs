/*
 * Data for one InfoContent row. A null Text together with an image, an ImageUrl or a non-empty
 * ImageSize makes it an image row; anything else is drawn as text.
 */
using System;
using System.Drawing;

namespace Imps.Client.Mobile.Controls.ListControl
{
    /// <summary>
    /// 资讯正文的一段：文字段落或图片
    /// </summary>
    public class InfoContentItem
    {
        #region Fields
        private string _text;
        private Image _image;
        private string _imageUrl;
        /// <summary>
        /// Size.Empty means no declared size; InfoContent then falls back to the image's own size
        /// or to a default box.
        /// </summary>
        private Size _imageSize = Size.Empty;
        #endregion

        public InfoContentItem()
        {
        }

        #region Properties
        /// <summary>段落文字（图片段为 null）</summary>
        public string Text
        {
            get { return this._text; }
            set { this._text = value; }
        }

        /// <summary>图片，未下载时为 null（画一个同样大小的框）</summary>
        public Image Image
        {
            get { return this._image; }
            set { this._image = value; }
        }

        public string ImageUrl
        {
            get { return this._imageUrl; }
            set { this._imageUrl = value; }
        }

        public Size ImageSize
        {
            get { return this._imageSize; }
            set { this._imageSize = value; }
        }

        /// <summary>是否为图片段</summary>
        internal bool IsImage
        {
            // Text takes priority: any non-null Text, even an empty one, makes a text row. An item
            // with nothing set at all is a text row with null text.
            get { return this._text == null && (this._image != null || this._imageUrl != null || !this._imageSize.IsEmpty); }
        }
        #endregion
    }
}
