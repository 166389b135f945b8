/*
 * Tree node for a group, drawn on one line with a portrait square, the display name and the count
 * text. The PGGroup given to the constructor is kept in Tag. The name is grey only when the
 * group's relation is not Approved and the tree shows online contacts only.
 */
using System;
using System.Drawing;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.Controls.TreeViewEx
{
    /// <summary>
    /// 飞信群节点：群头像、群名、"(在线/总数)"；未加入的群画成灰色
    /// </summary>
    public class FetionGroupTreeNodeEx : TreeNodeEx
    {
        public FetionGroupTreeNodeEx(PGGroup pgGroup)
        {
            this.Tag = pgGroup;
        }

        protected internal override int GetLineCount(TreeNodeShowMode mode)
        {
            // Always one line, even in double-line mode.
            return 1;
        }

        protected internal override bool Matches(string key)
        {
            if (key == null || key.Length == 0)
                return false;
            // The name is matched case-insensitively and Sid case-sensitively; an empty key never
            // matches.
            return this.GetDisplayName().ToLower().IndexOf(key.ToLower()) >= 0
                || (this.Sid != null && this.Sid.IndexOf(key) >= 0);
        }

        protected internal override void Draw(Graphics g, Rectangle row, bool selected, TreeViewEx tree)
        {
            Font font = tree.Font;
            int side = Math.Max(4, row.Height - 4);
            Rectangle portrait = new Rectangle(row.X + 2, row.Y + 2, side, side);
            // Without a face image, a light grey outline marks the portrait square.
            Image face = this.Contact == null ? null : this.Contact._userFace;
            if (face != null)
                g.DrawImage(face, portrait);
            else
                g.DrawRectangle(Pens.LightGray, portrait.X, portrait.Y, portrait.Width - 1, portrait.Height - 1);

            bool joined = this.Contact != null && this.Contact._relation_status == RelationStatus.Approved;
            // Selected rows are white; otherwise grey is used only for a group that is not
            // Approved while the mode is OnlineOnly.
            Color color = selected ? Color.White : (joined || tree.TreeNodeShowMode != TreeNodeShowMode.OnlineOnly ? tree.ForeColor : Color.Gray);
            int x = portrait.Right + 4;
            // The count text is appended as it stands, with no fallback to counting children.
            string text = this.GetDisplayName() + this.GroupFriendCountText;
            using (Brush brush = new SolidBrush(color))
            {
                g.DrawString(text, font, brush, new RectangleF(x, row.Y + (row.Height - font.Height) / 2, Math.Max(1, row.Right - x - 2), font.Height));
            }
        }
    }
}
