// The data provider and SDT variants of GenerateDetailFromTransactionCommand; their caller is SDPanelDesignerEntryPoint.GetGenerateFromKBObjectImplementation.
using System;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.UI.Commands
{
    /// <summary>
    /// Data provider source: no field choice step, attributes are always generated.
    /// </summary>
    class GenerateDetailFromDataProviderCommand : AbstractGenerateDetailFromObjectCommand
    {
        public override string Name
        {
            get { return "Create Detail SD Panel"; }
        }

        public override string Image
        {
            get { return "SDPanel"; }
        }

        public override Guid ObjectFromType
        {
            get { return ObjClass.DataProvider; }
        }

        protected override Datasource_Enum SelectedDatasource
        {
            get { return Datasource_Enum.DataProvider; }
        }
    }

    /// <summary>
    /// SDT source: no field choice step, attributes are always generated.
    /// </summary>
    class GenerateDetailFromSDTCommand : AbstractGenerateDetailFromObjectCommand
    {
        public override string Name
        {
            get { return "Create Detail SD Panel"; }
        }

        public override string Image
        {
            get { return "SDPanel"; }
        }

        public override Guid ObjectFromType
        {
            get { return ObjClass.SDT; }
        }

        protected override Datasource_Enum SelectedDatasource
        {
            get { return Datasource_Enum.SDT; }
        }
    }
}
