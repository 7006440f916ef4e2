using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace LanviRa.Utils.UI.Controls
{
    public abstract partial class ShapeButton : Button
    {
        public abstract GraphicsPath GetPerimeterPath(float borderWidth);

        private Region ButtonRegion
        {
            get
            {
                return new Region(GetPerimeterPath(0f));
            }
        }

        public bool IsLeftToRight
        {
            get
            {
                Control control = this;
                RightToLeft rightToLeft = control.RightToLeft;
                while (rightToLeft == RightToLeft.Inherit && control.Parent != null)
                {
                    control = control.Parent;
                    rightToLeft = control.RightToLeft;
                }
                return rightToLeft == RightToLeft.Yes;
            }
        }

        private new FlatStyle FlatStyle
        {
            get
            {
                return base.FlatStyle;
            }
            set
            {
            }
        }

        public ShapeButton()
        {
            InitializeComponent();
            base.FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
            base.OnPaint(e);
        }

        protected override void OnResize(EventArgs e)
        {
            Region = ButtonRegion;
            base.OnResize(e);
        }

        protected override bool ShowFocusCues
        {
            get
            {
                return false;
            }
        }

        public new event EventHandler Click;

        protected override void OnGotFocus(EventArgs e)
        {
            EventHandler handler = Click;
            if (handler != null)
            {
                handler(this, e);
            }
            base.OnGotFocus(e);
        }
    }
}
