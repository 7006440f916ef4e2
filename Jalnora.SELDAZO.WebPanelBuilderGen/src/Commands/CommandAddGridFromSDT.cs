/*
 * Menu command that adds a grid fed by an SDT. It supplies only its label, the SDT icon and the
 * source kind, and the base class runs the dialogs.
 */
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Resources;
using System.Drawing;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
    class CommandAddGridFromSDT : AbstractCommandAddGrid
    {
        public override string Text { get { return "Add Grid From SDT"; } }

        public override Image Image { get { return LanviRa.Resources.UI.Icons.SDT.ToBitmap(); } }
        protected override Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum SelectedDatasource { get { return Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.SDT; } }

    }
}
