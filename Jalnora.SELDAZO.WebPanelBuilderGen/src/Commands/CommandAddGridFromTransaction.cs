/*
 * Menu command that adds a grid fed by a Transaction, the only source for which the base class
 * also asks whether to use attributes. It supplies its label, icon and source kind.
 */
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Resources;
using System.Drawing;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
    class CommandAddGridFromTransaction : AbstractCommandAddGrid
    {

        public override string Text { get { return "Add Grid From Transaction"; } }
        public override Image Image { get { return LanviRa.Resources.UI.Icons.Transaction.ToBitmap(); } }
        protected override Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum SelectedDatasource { get { return Jalnora.SELDAZO.ObjectDesigner.Datasource_Enum.Transaction; } }

    
    }
}
