/*
 * Converts design sizes to screen pixels through helper and builds the path of a fixed folder
 * under the user's documents folder.
 */
using System;
using System.IO;

namespace fg
{
    /// <summary>
    /// 绘图界面用到的辅助方法：尺寸换算、飞信文档目录。
    /// </summary>
    public static class GdiHelper
    {
        /// <summary>
        /// 把 96 dpi 下的纵向像素数换算成当前屏幕的像素数
        /// </summary>
        public static int ScaleY(int px)
        {
            return helper.ScaleY(px);
        }

        /// <summary>
        /// 飞信的文档目录：用户文档目录下的 Fetion 文件夹，以目录分隔符结尾（调用方直接在后面接文件名）。
        /// </summary>
        public static string GetMyDocumentFetionPath()
        {
            string documents = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (documents == null || documents.Length == 0)
            {
                // When no documents folder is reported, the application's base directory is used
                // instead.
                documents = AppDomain.CurrentDomain.BaseDirectory;
            }
            string path = Path.Combine(documents, "Fetion");
            return path + Path.DirectorySeparatorChar;
        }
    }
}
