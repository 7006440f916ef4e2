/*
 * Menu command that adds a grid fed by a Data Provider. It supplies only its label, the Data
 * Provider icon and the source kind, and the base class runs the dialogs.
 */
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Resources;
using System.Drawing;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
    class CommandAddGridFromDataProvider : AbstractCommandAddGrid
    {
        public override string Text { get { return "Add Grid From Data Provider"; } }

        public override Image Image { get { return LanviRa.Resources.UI.Icons.DataProvider.ToBitmap(); } }
        protected override Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum SelectedDatasource { get { return Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.DataProvider; } }

    }
}
