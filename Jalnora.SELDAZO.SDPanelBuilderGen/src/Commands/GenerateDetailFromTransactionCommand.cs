/*
 * Ties detail-panel generation to transactions. This is the only source kind whose datasource also
 * triggers the grid-field dialog that decides whether attributes are generated.
 */
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using System;
using System.Drawing;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Commands
{
    internal class GenerateDetailFromTransactionCommand : AbstractGenerateDetailFromObjectCommand
    {
        public override string Name { get { return "Create Detail SD Panel"; } }
        public override Image Image { get { return LanviRa.Resources.UI.Icons.SDPanel.ToBitmap(); } }
        public override Guid ObjectFromType { get { return ObjClass.Transaction; } }
        protected override Datasource_Enum SelectedDatasource { get { return Datasource_Enum.Transaction; } }
    }
}
