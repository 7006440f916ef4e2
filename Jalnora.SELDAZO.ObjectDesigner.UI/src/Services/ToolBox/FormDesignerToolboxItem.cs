/*
 * A standard toolbox item for a tool type, showing a bitmap copied from the given image and a
 * display name.
 */
using System;
using System.Drawing;
using System.Drawing.Design;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.Services.ToolBox
{
    public class FormDesignerToolboxItem : ToolboxItem
    {
        public FormDesignerToolboxItem(Type toolType, Image imageIcon, String name)
            : base(toolType)
        {
			Bitmap = new Bitmap(imageIcon);
            DisplayName = name;
        }
    }
}
