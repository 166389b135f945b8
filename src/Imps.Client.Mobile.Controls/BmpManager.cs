/*
 * Holds shared blank bitmaps in three nested groups, which Initialize creates together and which
 * are then reused. Initialize runs each group's Create and sets _initialized only after all three
 * have finished; later calls return at once, so the same Bitmap objects keep being handed out.
 * Every public getter calls EnsureInitialized first. Reading a bitmap before Initialize therefore
 * builds all groups on the spot instead of returning null.
 */
using System;
using System.Drawing;

namespace Imps.Client.Mobile.Controls
{
    /// <summary>
    /// GDI 界面共用的位图，Initialize() 时一次建好（空白占位图，尺寸同界面要求）。
    /// </summary>
    public static class BmpManager
    {
        /// <summary>
        /// While false, every getter triggers Initialize.
        /// </summary>
        private static bool _initialized;

        /// <summary>
        /// 建立所有共用位图
        /// </summary>
        public static void Initialize()
        {
            if (_initialized)
                return;
            // The Create methods do not check the flag themselves; calling one directly would
            // replace that group's cached bitmaps.
            Tab.Create();
            Chat.Create();
            Other.Create();
            _initialized = true;
        }

        private static void EnsureInitialized()
        {
            if (!_initialized)
                Initialize();
        }

        /// <summary>页签用的位图</summary>
        public static class Tab
        {
            private static Bitmap _contactsBmp;
            private static Bitmap _bgBmp;

            internal static void Create()
            {
                _contactsBmp = new Bitmap(16, 16);
                // 240 by 26 pixels for the tab background, against 16 by 16 for the contacts icon.
                _bgBmp = new Bitmap(240, 26);
            }

            public static Bitmap ContactsBmp
            {
                get
                {
                    // A first read before Initialize builds every group, not only Tab.
                    EnsureInitialized();
                    return _contactsBmp;
                }
            }

            public static Bitmap BgBmp
            {
                get
                {
                    EnsureInitialized();
                    return _bgBmp;
                }
            }
        }

        /// <summary>聊天用的图标</summary>
        public static class Chat
        {
            private static Bitmap _smsBmp;
            private static Bitmap _singleBmp;
            private static Bitmap _addressBmp;

            internal static void Create()
            {
                _smsBmp = new Bitmap(16, 16);
                _singleBmp = new Bitmap(16, 16);
                _addressBmp = new Bitmap(16, 16);
            }

            public static Bitmap SmsBmp
            {
                get
                {
                    EnsureInitialized();
                    return _smsBmp;
                }
            }

            public static Bitmap SingleBmp
            {
                get
                {
                    EnsureInitialized();
                    return _singleBmp;
                }
            }

            public static Bitmap AddressBmp
            {
                get
                {
                    EnsureInitialized();
                    return _addressBmp;
                }
            }
        }

        /// <summary>其他位图</summary>
        public static class Other
        {
            private static Bitmap _groupDefaultPortraitBmp;

            internal static void Create()
            {
                // 48 by 48 pixels, larger than the 16-pixel tab and chat icons.
                _groupDefaultPortraitBmp = new Bitmap(48, 48);
            }

            public static Bitmap GroupDefaultPortraitBmp
            {
                get
                {
                    EnsureInitialized();
                    return _groupDefaultPortraitBmp;
                }
            }
        }
    }
}
