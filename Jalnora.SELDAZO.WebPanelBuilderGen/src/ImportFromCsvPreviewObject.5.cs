/*
 * Generates the preview procedure for a grid's CSV import. It shares the base's column selection,
 * layout procedure and enable switch with the import procedure object, and differs from it only in
 * the name it reports.
 */
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.Genexus.Common.Objects.Transactions;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.PatternParts;
using Jalnora.Common.Framework.Procedure;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.ObjectDesigner;
using Jalnora.Common.Framework.Procedure.LinkedTypes;
using Jalnora.Genexus.Common.TypeConvertors;
using Jalnora.Genexus.Common.CodeGenerationDocuments;
using Jalnora.Genexus.Common.CodeGenerationDocuments.Programs;
using Jalnora.Genexus.Common.CodeGenerationDocuments.URL;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Parts.Help;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Parts.UserControls;
using Jalnora.Genexus.Common.Parts.WebForm;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public class ImportFromCsvPreviewObject : ImportFromCsvAbstractObject
    {
        /// <summary>
        /// Uses the preview procedure name rather than the preview web panel name that the base
        /// also exposes.
        /// </summary>
        public override string GeneratedObjectName
        {
            get
            {
                return ImportPreviewProcedureName;
            }
        }

        /// <summary>
        /// The grid node is passed unchanged to the base, which reads every name and setting from
        /// it.
        /// </summary>
        public ImportFromCsvPreviewObject(GridNode gridNode) : base(gridNode) { }
    }
}
