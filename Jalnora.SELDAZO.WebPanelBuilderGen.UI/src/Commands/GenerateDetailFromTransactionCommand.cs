using System;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common.Descriptors;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands
{
	/// <summary>
	/// Command causes a new detail WebPanel to be generated from this transaction.
	/// </summary>
	class GenerateDetailFromTransactionCommand : AbstractGenerateDetailFromObjectCommand
	{
		public override string Name
		{
			get { return "Create Detail WebPanel"; }
		}

		public override string Image
		{
			get { return "WebPanel"; }
		}

		/// <summary>
		/// ObjectFromType is the descriptor id of the object kind this command is offered on; it
		/// must agree with SelectedDatasource so that the base class builds the detail from the
		/// same kind of source.
		/// </summary>
		public override Guid ObjectFromType => ObjClass.Transaction;

        protected override Datasource_Enum SelectedDatasource => Datasource_Enum.Transaction;
    }

	/// <summary>
	/// Command causes a new detail WebPanel to be generated from this DataProvider.
	/// </summary>
	class GenerateDetailFromDataProviderCommand : AbstractGenerateDetailFromObjectCommand
	{
		public override string Name
		{
			get { return "Create Detail WebPanel"; }
		}

		public override string Image
		{
			get { return "WebPanel"; }
		}

		/// <summary>
		/// DataProvider pairs with Datasource_Enum.DataProvider, just as Transaction does above;
		/// changing one without the other makes the source kind and the datasource disagree.
		/// </summary>
		public override Guid ObjectFromType => ObjClass.DataProvider;

        protected override Datasource_Enum SelectedDatasource => Datasource_Enum.DataProvider;
    }

	/// <summary>
	/// Command causes a new detail WebPanel to be generated from this SDT.
	/// </summary>
	class GenerateDetailFromSDTCommand : AbstractGenerateDetailFromObjectCommand
	{
		public override string Name
		{
			get { return "Create Detail WebPanel"; }
		}

		public override string Image
		{
			get { return "WebPanel"; }
		}

		/// <summary>
		/// SDT pairs with Datasource_Enum.SDT; the three detail commands differ only in this pair
		/// of values.
		/// </summary>
		public override Guid ObjectFromType => ObjClass.SDT;

        protected override Datasource_Enum SelectedDatasource => Datasource_Enum.SDT;
    }
}
