/*
 * Describes a generated export procedure to the object-generation framework: the procedure's name
 * comes from the export object, its class is always Procedure, and it has no web form. Variables,
 * rules, source and properties all come from one ExportSpreadSheet. That spreadsheet is built on
 * first use from the grid node, the export object and the grid's form designer model. Whether the
 * procedure is generated at all is left to the grid node.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public partial class ExportGenerator : IObjectGenerator
    {
        private ExportSpreadSheet _exportSpreadSheet;
        
        /// <summary>
        /// Every use of the spreadsheet goes through this getter, so the backing field is filled
        /// before any delegated call reads it.
        /// </summary>
        public ExportSpreadSheet ExportSpreadSheet
        {
            get
            {
                InitializeExportSpreadSheet();
                return _exportSpreadSheet;
            }
        }

        private readonly GridNode _gridNode;
        private readonly ExportObject _exportObject;
        public ExportGenerator(GridNode gridNode, ExportObject exportObject)
        {
            _gridNode = gridNode;
            _exportObject = exportObject;
        }

        public string Id
        {
            get
            {
                return "Export";
            }
        }

        public bool ShouldGenerateObject()
        {
            return _gridNode.ShouldGenerateExport();
        }

        public string GetObjectName()
        {
            return _exportObject.GeneratedObjectName;
        }

        /// <summary>
        /// Procedure is the class passed back for the generated object, which is why GetWebForm has
        /// no form to return.
        /// </summary>
        public Guid GetObjectClass()
        {
            return ObjClass.Procedure;
        }

        public IEnumerable<VariableDefinition> GetVariables()
        {
            return ExportSpreadSheet.GetVariablesDefinition();
        }

        public string GetRules()
        {
            return ExportSpreadSheet.GetRules();
        }

        public string GetSource()
        {
            // The procedure source is the event code built by the spreadsheet.
            return ExportSpreadSheet.GetEvents();
        }

        public string GetWebForm()
        {
            return null;
        }

        public void SetProperties(KBObject generatedObject)
        {
            ExportSpreadSheet.SetProperties(generatedObject);
        }

        private void InitializeExportSpreadSheet()
        {
            // Building only while the field is null keeps one spreadsheet instance, shared by
            // GetVariables, GetRules, GetSource and SetProperties.
            if (_exportSpreadSheet == null)
            {
                _exportSpreadSheet = new ExportSpreadSheet(_gridNode, this._exportObject, _gridNode.FormDesignerPart.Model);
            }
        }
    }
}
