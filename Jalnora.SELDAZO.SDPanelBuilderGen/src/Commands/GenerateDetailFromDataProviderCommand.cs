/*
 * Ties detail-panel generation to Data Provider objects through the DataProvider datasource, so
 * only the attribute rendering dialog is shown before the panel is built.
 */
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using System;
using System.Drawing;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Commands
{
    internal class GenerateDetailFromDataProviderCommand : AbstractGenerateDetailFromObjectCommand
    {
        public override string Name { get { return "Create Detail SD Panel"; } }
        public override Image Image { get { return LanviRa.Resources.UI.Icons.SDPanel.ToBitmap(); } }
        public override Guid ObjectFromType { get { return ObjClass.DataProvider; } }
        protected override Datasource_Enum SelectedDatasource { get { return Datasource_Enum.DataProvider; } }
    }
}
