/*
 * Extension methods that arrange the child controls of a Panel by setting each child's Location,
 * Width and Height. PlacedtheForms is the entry point: it first restores every child Form to the
 * normal window state, then calls CascadePlace when the panel holds more than six controls and
 * HorizontalPlace otherwise. HorizontalPlace and VerticalPlace tile one to six children into fixed
 * patterns, addressed by index in panel.Controls and sized from panel.Width and panel.Height, and
 * leave the children untouched for any other count. CascadePlace ignores the panel's size and
 * stacks every child at a fixed 800 by 450, stepping 30 pixels diagonally. No state is kept
 * between calls, so each call recomputes the layout from the current children alone.
 */
using System.Windows.Forms;
using System.Drawing;

namespace SelveTra.Helper
{
    /// <summary>
    /// Holds no fields; the three layout methods position every child control in the panel, not
    /// only Forms, so any non-Form child is counted and moved along with them.
    /// </summary>
    public static class ChildFrmHelper
    {
        /// <summary>
        /// 		- 根据传进来的画布中所有的窗体个数来调用不同的函数来实现窗体的布局。
        /// 		- 当窗体个数大于6个，窗体会根据他的打开顺序来进行层叠操作。
        /// </summary>
        /// <param name="panel"></param>
        public static void PlacedtheForms(this Panel panel)
        {
            // Iterates by index over all children; non-Form controls are skipped here but still
            // count toward the threshold below.
            for (int i = 0; i < panel.Controls.Count; i++)
            {
                Form frm = panel.Controls[i] as Form;
                if (frm != null)
                {
                    // A maximized or minimized window would keep showing those bounds instead of
                    // the Location and size the layout methods assign, so each Form is set back to
                    // Normal first.
                    frm.WindowState = FormWindowState.Normal;
                }
            }
            // The count includes every control, not only Forms: seven or more children cascade and
            // one to six are tiled, while zero children reach the default branch of
            // HorizontalPlace and nothing changes.
            if (panel.Controls.Count > 6)
            {
                panel.CascadePlace();
            }
            else
            {
                panel.HorizontalPlace();
            }
        }

        /// <summary>
        /// 		- 进行窗体的层叠操作，按照顺序。
        /// </summary>
        /// <param name="panel"></param>
        public static void CascadePlace(this Panel panel)
        {
            // Only the rectangle's origin seeds location; its size is replaced by the fixed 800 by
            // 450 below and X and Y are recomputed per child, so the panel's own dimensions never
            // affect the cascade.
            Rectangle r = panel.DisplayRectangle;
            Point location = r.Location;
            Size size = r.Size;

            int i = 0;

            // Every child gets the same fixed size whatever the panel's size, so children can
            // extend beyond a panel smaller than 800 by 450 plus their offset.
            size.Height = 450;
            size.Width = 800;


            // The counter i is the child's position in this iteration and alone decides its
            // offset.
            foreach (Control form in panel.Controls)
            {
                // Visible is forced on so a hidden child still takes part in the cascade.
                form.Visible = true;
                // The offset grows by 30 pixels per child on both axes: the first child sits at
                // (0,0), the second at (30,30), the seventh at (180,180).
                location.X = i * 30;
                location.Y = location.X;
                i++;

                form.Location = location;
                form.Size = size;
                form.BringToFront();
            }
        }

        /// <summary>
        /// 		- 横向的去布局。	20100308	
        /// </summary>
        /// <param name="panel"></param>
        public static void HorizontalPlace(this Panel panel)
        {
            // As in CascadePlace, only the display rectangle's origin seeds location, and each
            // case resets X and Y to 0 before placing anything, so tiles are measured from the
            // panel's top-left corner with panel.Width and panel.Height.
            Rectangle r = panel.DisplayRectangle;
            Point location = r.Location;

            // 假设总共有n个窗体
            int nCount = panel.Controls.Count;

            // Each case writes positions by index into panel.Controls; any count outside 1 to 6,
            // including 0, hits the default branch and leaves the children where they are.
            switch (nCount)
            {

                case 1:
                    // 一个窗体，充满整个窗体
                    location.X = 0;
                    location.Y = 0;
                    panel.Controls[0].Location = location;
                    panel.Controls[0].Width = panel.Width;
                    panel.Controls[0].Height = panel.Height;

                    break;
                case 2:
                    // 两个窗体-- 横向分布 上下排列
                    location.X = 0;
                    location.Y = 0;

                    panel.Controls[0].Location = location;
                    panel.Controls[0].Width = panel.Width;
                    panel.Controls[0].Height = panel.Height / 2;

                    // The second child starts where the first ends: with a height of 600 the first
                    // is 300 high at Y 0 and the second is placed at Y 600 - 300 = 300.
                    location.Y = panel.Height - panel.Controls[0].Height;

                    panel.Controls[1].Location = location;
                    panel.Controls[1].Width = panel.Width;
                    // Height minus Height / 2 gives the lower child the pixel lost to integer
                    // division, e.g. a height of 601 gives heights 300 and 301.
                    panel.Controls[1].Height = panel.Height - panel.Height / 2;

                    break;

                case 3:
                    // 三个窗体-- 横向分布 上下排列
                    location.X = 0;
                    location.Y = 0;

                    panel.Controls[0].Location = location;
                    panel.Controls[0].Width = panel.Width;
                    panel.Controls[0].Height = panel.Height / 3;

                    // Rows are filled out of order: child 1 goes to the bottom at Y = Height - h
                    // and child 2 to the middle at Y = Height - 2h, where h = Height / 3; with a
                    // height of 600, h is 200 and the children sit at Y 0, 400 and 200.
                    location.Y = panel.Height - panel.Controls[0].Height;

                    panel.Controls[1].Location = location;
                    panel.Controls[1].Width = panel.Width;
                    panel.Controls[1].Height = panel.Controls[0].Height;

                    location.Y = panel.Height - panel.Controls[0].Height * 2;

                    panel.Controls[2].Location = location;
                    panel.Controls[2].Width = panel.Width;
                    panel.Controls[2].Height = panel.Controls[0].Height;
                    break;

                // Two columns of two, filled column by column: with an 800 by 600 panel child 0 is
                // at (0,0), child 1 at (0,300), child 2 at (400,0) and child 3 at (400,300), each
                // 400 by 300.
                case 4:
                    // 四个窗体-- 两行两列
                    location.X = 0;
                    location.Y = 0;

                    panel.Controls[0].Location = location;
                    panel.Controls[0].Width = panel.Width / 2;
                    panel.Controls[0].Height = panel.Height / 2;

                    location.X = 0;

                    location.Y = panel.Height - panel.Controls[0].Height;

                    panel.Controls[1].Location = location;
                    panel.Controls[1].Width = panel.Width - panel.Width / 2;
                    panel.Controls[1].Height = panel.Height - panel.Height / 2;

                    // The right column starts at Width minus the left tile's width, which is Width
                    // / 2 rounded up, e.g. 801 - 400 = 401.
                    location.X = panel.Width - panel.Controls[0].Width;
                    location.Y = 0;

                    panel.Controls[2].Location = location;
                    panel.Controls[2].Width = panel.Width - panel.Controls[0].Width;
                    panel.Controls[2].Height = panel.Height / 2;

                    location.X = panel.Width - panel.Controls[0].Width;
                    location.Y = panel.Height / 2;

                    panel.Controls[3].Location = location;
                    panel.Controls[3].Width = panel.Width - panel.Width / 2;
                    panel.Controls[3].Height = panel.Height - panel.Height / 2;

                    break;
                // The left column keeps the two halves of the four-window case, while the right
                // column splits the height into thirds.
                case 5:
                    // 五个窗体-- 左列两个 右列三个
                    location.X = 0;
                    location.Y = 0;

                    panel.Controls[0].Location = location;
                    panel.Controls[0].Width = panel.Width / 2;
                    panel.Controls[0].Height = panel.Height / 2;

                    location.X = 0;

                    location.Y = panel.Height - panel.Controls[0].Height;

                    panel.Controls[1].Location = location;
                    panel.Controls[1].Width = panel.Width - panel.Width / 2;
                    panel.Controls[1].Height = panel.Height - panel.Height / 2;

                    location.X = panel.Width / 2;
                    location.Y = 0;

                    panel.Controls[2].Location = location;
                    panel.Controls[2].Width = panel.Width / 2;
                    panel.Controls[2].Height = panel.Height / 3;

                    location.X = panel.Width / 2;
                    // Right-column children all start at X = Width / 2; with a height of 600 the
                    // thirds are 200 high and, as in the three-window case, child 3 goes to the
                    // bottom at Y 400 and child 4 to the middle at Y 200.
                    location.Y = panel.Height - panel.Controls[2].Height;

                    panel.Controls[3].Location = location;
                    panel.Controls[3].Width = panel.Width / 2;
                    panel.Controls[3].Height = panel.Height / 3;

                    location.X = panel.Width / 2;
                    location.Y = panel.Height - panel.Controls[2].Height * 2;

                    panel.Controls[4].Location = location;
                    panel.Controls[4].Width = panel.Width / 2;
                    panel.Controls[4].Height = panel.Height / 3;

                    break;

                // Each column is filled top, bottom, middle. With an 800 by 600 panel every tile
                // is 400 by 200: children 0 to 2 at X 0 with Y 0, 400 and 200, children 3 to 5 at
                // X 400 with the same Y values.
                case 6:
                    // 六个窗体-- 两列三行
                    location.X = 0;
                    location.Y = 0;

                    panel.Controls[0].Location = location;
                    panel.Controls[0].Width = panel.Width / 2;
                    panel.Controls[0].Height = panel.Height / 3;

                    location.X = 0;

                    location.Y = panel.Height - panel.Controls[0].Height;

                    panel.Controls[1].Location = location;
                    // Children 1, 2, 4 and 5 copy the first child's width and height, so every
                    // tile follows child 0 rather than being recomputed from the panel.
                    panel.Controls[1].Width = panel.Controls[0].Width;
                    panel.Controls[1].Height = panel.Controls[0].Height;

                    location.Y = panel.Height - panel.Controls[0].Height * 2;

                    panel.Controls[2].Location = location;
                    panel.Controls[2].Width = panel.Controls[0].Width;
                    panel.Controls[2].Height = panel.Controls[0].Height;

                    location.X = panel.Width / 2;
                    location.Y = 0;

                    panel.Controls[3].Location = location;
                    panel.Controls[3].Width = panel.Width / 2;
                    panel.Controls[3].Height = panel.Height / 3;

                    location.X = panel.Width / 2;
                    location.Y = panel.Height - panel.Controls[0].Height;

                    panel.Controls[4].Location = location;
                    panel.Controls[4].Width = panel.Controls[0].Width;
                    panel.Controls[4].Height = panel.Controls[0].Height;

                    location.X = panel.Width / 2;
                    location.Y = panel.Height - panel.Controls[0].Height * 2;

                    panel.Controls[5].Location = location;
                    panel.Controls[5].Width = panel.Controls[0].Width;
                    panel.Controls[5].Height = panel.Controls[0].Height;
                    break;
                // More than six children are never tiled here; PlacedtheForms hands that case to
                // CascadePlace instead.
                default:
                    break;
            }
        }

        /// <summary>
        /// 		- 纵向的去布局。	20100308	
        /// </summary>
        /// <param name="panel"></param>
        public static void VerticalPlace(this Panel panel)
        {
            // Seeds location the same way as HorizontalPlace; positions come from panel.Width and
            // panel.Height, and each case resets X and Y before use.
            Rectangle r = panel.DisplayRectangle;
            Point location = r.Location;

            // 假设总共有n个窗体
            int nCount = panel.Controls.Count;

            // Only counts 1 to 6 are laid out, by Controls index; the one, four and five window
            // cases match HorizontalPlace exactly, and only the two, three and six window cases
            // split along the width.
            switch (nCount)
            {

                case 1:
                    // 一个窗体，充满整个窗体
                    location.X = 0;
                    location.Y = 0;
                    panel.Controls[0].Location = location;
                    panel.Controls[0].Width = panel.Width;
                    panel.Controls[0].Height = panel.Height;

                    break;
                case 2:
                    // 两个窗体-- 纵向分布 左右排列
                    location.X = 0;
                    location.Y = 0;

                    panel.Controls[0].Location = location;
                    panel.Controls[0].Width = panel.Width/2;
                    panel.Controls[0].Height = panel.Height;

                    // Columns sit side by side: the second starts at the first child's width, so a
                    // panel 800 wide gives X 0 and 400, each 400 wide at full height.
                    location.X = panel.Controls[0].Width;

                    panel.Controls[1].Location = location;
                    panel.Controls[1].Width = panel.Controls[0].Width;
                    panel.Controls[1].Height = panel.Height;

                    break;

                case 3:
                    // 三个窗体-- 纵向分布 左右排列
                    location.X = 0;
                    location.Y = 0;

                    panel.Controls[0].Location = location;
                    panel.Controls[0].Width = panel.Width/3;
                    panel.Controls[0].Height = panel.Height;

                    location.X = panel.Controls[0].Width;

                    panel.Controls[1].Location = location;
                    panel.Controls[1].Width = panel.Controls[0].Width;
                    panel.Controls[1].Height = panel.Height;

                    // Three equal columns at X 0, w and 2w where w = Width / 3; a width of 900
                    // places them at 0, 300 and 600.
                    location.X = panel.Controls[0].Width*2;

                    panel.Controls[2].Location = location;
                    panel.Controls[2].Width = panel.Controls[0].Width;
                    panel.Controls[2].Height = panel.Height;
                    break;

                case 4:
                    // 四个窗体-- 两行两列
                    location.X = 0;
                    location.Y = 0;

                    panel.Controls[0].Location = location;
                    panel.Controls[0].Width = panel.Width / 2;
                    panel.Controls[0].Height = panel.Height / 2;

                    location.X = 0;

                    location.Y = panel.Height - panel.Controls[0].Height;

                    panel.Controls[1].Location = location;
                    panel.Controls[1].Width = panel.Width - panel.Width / 2;
                    panel.Controls[1].Height = panel.Height - panel.Height / 2;

                    location.X = panel.Width - panel.Controls[0].Width;
                    location.Y = 0;

                    panel.Controls[2].Location = location;
                    panel.Controls[2].Width = panel.Width - panel.Controls[0].Width;
                    panel.Controls[2].Height = panel.Height / 2;

                    location.X = panel.Width - panel.Controls[0].Width;
                    location.Y = panel.Height / 2;

                    panel.Controls[3].Location = location;
                    panel.Controls[3].Width = panel.Width - panel.Width / 2;
                    panel.Controls[3].Height = panel.Height - panel.Height / 2;

                    break;
                case 5:
                    // 五个窗体-- 左列两个 右列三个
                    location.X = 0;
                    location.Y = 0;

                    panel.Controls[0].Location = location;
                    panel.Controls[0].Width = panel.Width / 2;
                    panel.Controls[0].Height = panel.Height / 2;

                    location.X = 0;

                    location.Y = panel.Height - panel.Controls[0].Height;

                    panel.Controls[1].Location = location;
                    panel.Controls[1].Width = panel.Width - panel.Width / 2;
                    panel.Controls[1].Height = panel.Height - panel.Height / 2;

                    location.X = panel.Width / 2;
                    location.Y = 0;

                    panel.Controls[2].Location = location;
                    panel.Controls[2].Width = panel.Width / 2;
                    panel.Controls[2].Height = panel.Height / 3;

                    location.X = panel.Width / 2;
                    location.Y = panel.Height - panel.Controls[2].Height;

                    panel.Controls[3].Location = location;
                    panel.Controls[3].Width = panel.Width / 2;
                    panel.Controls[3].Height = panel.Height / 3;

                    location.X = panel.Width / 2;
                    location.Y = panel.Height - panel.Controls[2].Height * 2;

                    panel.Controls[4].Location = location;
                    panel.Controls[4].Width = panel.Width / 2;
                    panel.Controls[4].Height = panel.Height / 3;

                    break;

                // Filled column by column, top then bottom, each tile Width / 3 by Height / 2;
                // with 900 by 600 the children land at (0,0), (0,300), (300,0), (300,300), (600,0)
                // and (600,300), each 300 by 300.
                case 6:
                    // 六个窗体-- 三列两行
                    location.X = 0;
                    location.Y = 0;

                    panel.Controls[0].Location = location;
                    panel.Controls[0].Width = panel.Width / 3;
                    panel.Controls[0].Height = panel.Height / 2;

                    location.X = 0;

                    // The lower row starts at the first child's height, not at Height minus it as
                    // in the horizontal layouts.
                    location.Y = panel.Controls[0].Height;

                    panel.Controls[1].Location = location;
                    panel.Controls[1].Width = panel.Controls[0].Width;
                    panel.Controls[1].Height = panel.Controls[0].Height;

                    location.X = panel.Controls[0].Width;
                    location.Y = 0;

                    panel.Controls[2].Location = location;
                    panel.Controls[2].Width = panel.Controls[0].Width;
                    panel.Controls[2].Height = panel.Controls[0].Height;

                    location.X = panel.Controls[0].Width;
                    location.Y = panel.Controls[0].Height;

                    panel.Controls[3].Location = location;
                    panel.Controls[3].Width = panel.Controls[0].Width;
                    panel.Controls[3].Height = panel.Controls[0].Height;

                    location.X = panel.Controls[0].Width*2;
                    location.Y = 0;

                    panel.Controls[4].Location = location;
                    panel.Controls[4].Width = panel.Controls[0].Width;
                    panel.Controls[4].Height = panel.Controls[0].Height;

                    location.X = panel.Controls[0].Width * 2;
                    location.Y = panel.Controls[0].Height;

                    panel.Controls[5].Location = location;
                    panel.Controls[5].Width = panel.Controls[0].Width;
                    panel.Controls[5].Height = panel.Controls[0].Height;
                    break;
                // Counts outside 1 to 6 fall through here with no change to any child.
                default:
                    break;
            }
        }
    }
}
