/*
 * Ties detail-panel generation to SDT objects through the SDT datasource, so the user sees only
 * the attribute rendering dialog before the structure is generated.
 */
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using System;
using System.Drawing;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Commands
{
    internal class GenerateDetailFromSDTCommand : AbstractGenerateDetailFromObjectCommand
    {
        public override string Name { get { return "Create Detail SD Panel"; } }
        public override Image Image { get { return LanviRa.Resources.UI.Icons.SDPanel.ToBitmap(); } }
        public override Guid ObjectFromType { get { return ObjClass.SDT; } }
        protected override Datasource_Enum SelectedDatasource { get { return Datasource_Enum.SDT; } }
    }
}
