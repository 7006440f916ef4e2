/*
 * Adds attributes from a business component: the object dialog browses transactions, the filter
 * keeps only those flagged as business components, and fields default to StructItem.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using System;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.Commands
{
	internal class CommandAddAttributesFromBC : AbstractCommandAddAttributes
	{
		public override string Text
		{
			get
			{
				return "Add Attributes From Business Component";
			}
		}

		public override string Image
		{
			get
			{
				return "Transaction";
			}
		}

		protected override Datasource_Enum SelectedDatasource
		{
			get
			{
				return Datasource_Enum.BusinessComponent;
			}
		}

		/// <summary>
		/// Both the business-component flag and the base filter, which accepts every object, must
		/// pass.
		/// </summary>
		protected override bool ObjectFilter(IKBObject kbObject)
		{
			return TRN.GetBusinessComponent(kbObject.Object) && base.ObjectFilter(kbObject);
		}

		protected override GridFieldsType GridFieldsType
		{
			get
			{
				return GridFieldsType.StructItem;
			}
		}
	}
}
