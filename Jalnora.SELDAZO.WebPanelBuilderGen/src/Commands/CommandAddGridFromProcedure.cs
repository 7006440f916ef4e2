/*
 * Menu command that adds a grid fed by a Procedure. It supplies only its label, the Procedure icon
 * and the source kind, and the base class runs the dialogs.
 */
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Resources;
using System.Drawing;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
    class CommandAddGridFromProcedure : AbstractCommandAddGrid
    {
        public override string Text { get { return "Add Grid From Procedure"; } }

        public override Image Image { get { return LanviRa.Resources.UI.Icons.Procedure.ToBitmap(); } }
        protected override Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum SelectedDatasource { get { return Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.Procedure; } }

    }
}
