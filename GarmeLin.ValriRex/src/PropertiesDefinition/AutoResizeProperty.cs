/*
 * Provides this pattern's singleton property definitions for width, height and auto-resize. All
 * three are tied to one SizeableHelper instance, which gives the element type names and property
 * names used to find the attribute an item stands for: "attribute" on attributes, "basedOn" on
 * variables.
 */
using System;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using GarmeLin.SELDAZO.Common.PropertyDefinitions;

namespace GarmeLin.ValriRex.PropertiesDefinition
{
	public class AutoResizeProperty : GarmeLin.SELDAZO.Common.PropertyDefinitions.AutoResizeProperty
	{
		public static AutoResizeProperty Instance { get; } = new AutoResizeProperty();

		public override int GetFirstColumnAutoresizeValue(IPropertyBag properties)
		{
			// The property bag is ignored, so every item gets the same first-column value.
			return 0;
		}

		public override IAttributeSizePropertyContextProxy GetSizeableHelper()
		{
			return SizeableHelper.Instance;
		}
	}

	public class WidthProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.WidthProperty
	{
		public static WidthProperty Instance { get; } = new WidthProperty();

		/// <summary>
		/// The private constructor leaves Instance as the only way to get this definition.
		/// </summary>
		private WidthProperty() : base(SizeableHelper.Instance)
		{ }
	}

	public class HeightProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.HeightProperty
	{
		public static HeightProperty Instance { get; } = new HeightProperty();

		private HeightProperty() : base(SizeableHelper.Instance)
		{ }
	}

	public class SizeableHelper : GarmeLin.SELDAZO.Common.PropertyDefinitions.SizeableHelper
	{
		/// <summary>
		/// Shared by WidthProperty, HeightProperty and AutoResizeProperty.
		/// </summary>
		public static readonly SizeableHelper Instance = new SizeableHelper();

		private SizeableHelper()
		{

		}

		public override string GetAttributeElementName()
		{
			return "Attribute";
		}

		public override string GetVariableElementName()
		{
			return "Variable";
		}

		public override string GetAttributePropertyName()
		{
			return "attribute";
		}

		public override string GetBasedOnPropertyName()
		{
			return "basedOn";
		}
	}
}
