/*
 * Concrete import object whose generated name is the import procedure name, not the preview
 * procedure or preview web panel name. It takes its enabling flag, layout procedure and column
 * choice unchanged from the abstract base.
 */
using Jalnora.Common.Framework.Command;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.DefaultProperties.Visible;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Structure;
using Jalnora.SELDAZO.WPBuilder;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Platform.Strategies;
using Jalnora.SELDAZO.Common.Target.Platforms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public class ImportFromCsvObject : ImportFromCsvAbstractObject
    {
        public ImportFromCsvObject(GridNode gridNode) : base(gridNode) { }

        public override string GeneratedObjectName
        {
            get { return ImportProcedureName; }
        }
    }
}
