/*
 * Defines a designer node that orders results by a single attribute, ascending, descending or
 * both, and offers those orders as selectable options. Each property is stored in the base
 * property bag under its own name. The two caption properties get default text from the designer
 * settings, picked by the attribute's data type. Their visibility depends on Direction. The option
 * provider turns the current captions and attribute into one or two OrderOption values, with the
 * default direction first when both are offered.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.ComponentModel;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using Exception = Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException;
	using DesignerSettings = Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings.SDPanelDesignerSettings;
	using System.Runtime.CompilerServices;

	[NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(Icons), InternalNameVisible = false,
			CaptionProperties = "Attribute:Direction")]
	public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
	{
		/// <summary>
		/// Without an attribute the caption is plain "Simple Order". With one it includes the
		/// attribute name and direction, e.g. "Simple Order (Att:Price, Direction:Both)".
		/// </summary>
		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)] get
			{
				if (Attribute != null)
					return string.Format("Simple Order (Att:{0}, Direction:{1})",
						Attribute.GetName(FormDesignerPart.Model), Direction
					);
				else
					return "Simple Order";
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			[MethodImpl(MethodImplOptions.NoInlining)] get { return base.GetPropertyValue<KBObjectReference>("Attribute"); }
			[MethodImpl(MethodImplOptions.NoInlining)] set { SetPropertyValue("Attribute", value); }
		}

		/// <summary>
		/// With no stored value the node offers both directions, so both captions and
		/// DefaultDirection are shown.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[DefaultValue(OrderDirection_Enum.Both)]
		public OrderDirection_Enum Direction
		{
			[MethodImpl(MethodImplOptions.NoInlining)] get { return base.GetPropertyValue<OrderDirection_Enum>("Direction"); }
			[MethodImpl(MethodImplOptions.NoInlining)] set { SetPropertyValue("Direction", value); }
		}

		/// <summary>
		/// Default text comes from GetDefaultValue and visibility from IsVisibleProperty. Both
		/// match on this property's name as a string, so renaming the property means updating those
		/// case labels too.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		public string AscendingCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)] get { return base.GetPropertyValue<string>("AscendingCaption"); }
			[MethodImpl(MethodImplOptions.NoInlining)] set { SetPropertyValue("AscendingCaption", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		public string DescendingCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)] get { return base.GetPropertyValue<string>("DescendingCaption"); }
			[MethodImpl(MethodImplOptions.NoInlining)] set { SetPropertyValue("DescendingCaption", value); }
		}

		/// <summary>
		/// This only matters when Direction is Both, where it decides which option is yielded
		/// first.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[DefaultValue(OrderDefaultDirection_Enum.Ascending)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		public OrderDefaultDirection_Enum DefaultDirection
		{
			[MethodImpl(MethodImplOptions.NoInlining)] get { return base.GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection"); }
			[MethodImpl(MethodImplOptions.NoInlining)] set { SetPropertyValue("DefaultDirection", value); }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			// The settings are read before the switch, so they are loaded even for a name that
			// ends up throwing.
			DesignerSettings settings = FormDesignerPart.GetSettingsProperties<DesignerSettings>();

			switch (propertyName)
			{
				case "AscendingCaption": return GetDefaultValueForAscendingCaption(out value, settings);
				case "DescendingCaption": return GetDefaultValueForDescendingCaption(out value, settings);

				// Only the two caption properties have default resolvers. Any other name,
				// including a new property given the resolver attribute, throws until a case is
				// added here.
				default: throw new Exception(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool GetDefaultValueForDescendingCaption(out object value, DesignerSettings settings)
		{
			// Requires Attribute to be set, since its object is looked up both to choose the
			// setting and to supply the description.
			string labelToAddTo = "";

			//::> Get from settings (according to options settings)
			switch ((Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type)
			{
				case Jalnora.Genexus.Common.eDBType.NUMERIC: labelToAddTo = settings.NumericDescendingOrderCaption; break;
				case Jalnora.Genexus.Common.eDBType.CHARACTER:
				case Jalnora.Genexus.Common.eDBType.VARCHAR:
				case Jalnora.Genexus.Common.eDBType.LONGVARCHAR: labelToAddTo = settings.CharacterDescendingOrderCaption; break;
				case Jalnora.Genexus.Common.eDBType.DATE:
				case Jalnora.Genexus.Common.eDBType.DATETIME: labelToAddTo = settings.DateDescendingOrderCaption; break;
				case Jalnora.Genexus.Common.eDBType.DATETIME_NULLABLE:
				case Jalnora.Genexus.Common.eDBType.BOOLEAN:
				case Jalnora.Genexus.Common.eDBType.BASE64:
				case Jalnora.Genexus.Common.eDBType.UNCLASSIFIED:
				default: labelToAddTo = settings.OtherTypeDescendingOrderCaption; break;
			}

			// Every "<AttDescription>" in the chosen setting is replaced by the attribute's
			// description. For example, "Highest <AttDescription>" with description "Price" gives
			// "Highest Price". A setting without the placeholder is used unchanged.
			value = labelToAddTo.Replace("<AttDescription>", this.Attribute.GetKBObject(this.FormDesignerPart.Model).Description);

			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool GetDefaultValueForAscendingCaption(out object value, DesignerSettings settings)
		{
			// Mirrors the descending resolver case for case, but reads the ascending settings.
			// Keep the two type mappings in step when changing either.
			string labelToAddTo = "";

			//::> Get from settings (according to options settings)
			switch ((Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type)
			{
				case Jalnora.Genexus.Common.eDBType.NUMERIC: labelToAddTo = settings.NumericAscendingOrderCaption; break;
				case Jalnora.Genexus.Common.eDBType.CHARACTER:
				case Jalnora.Genexus.Common.eDBType.LONGVARCHAR:
				case Jalnora.Genexus.Common.eDBType.VARCHAR: labelToAddTo = settings.CharacterAscendingOrderCaption; break;
				case Jalnora.Genexus.Common.eDBType.DATE:
				case Jalnora.Genexus.Common.eDBType.DATETIME: labelToAddTo = settings.DateAscendingOrderCaption; break;
				case Jalnora.Genexus.Common.eDBType.DATETIME_NULLABLE:
				case Jalnora.Genexus.Common.eDBType.BOOLEAN:
				case Jalnora.Genexus.Common.eDBType.BASE64:
				case Jalnora.Genexus.Common.eDBType.UNCLASSIFIED:
				default: labelToAddTo = settings.OtherTypeAscendingOrderCaption; break;
			}

			value = labelToAddTo.Replace("<AttDescription>", this.Attribute.GetKBObject(this.FormDesignerPart.Model).Description);

			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				// The descending caption is hidden only for a purely ascending order, so it stays
				// visible for Both.
				case "DescendingCaption":
					{
						if (Direction == OrderDirection_Enum.Ascending)
							return false;
						else
							return true;
					}
				case "AscendingCaption":
					{
						// The ascending caption is hidden only for a purely descending order.
						if (Direction == OrderDirection_Enum.Descending)
							return false;
						else
							return true;
					}
				case "DefaultDirection":
					// A default direction is meaningful only when both directions are offered.
					return Direction == OrderDirection_Enum.Both;

				// Unknown property names throw rather than defaulting to visible.
				default: throw new Exception(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		#region Methods: Collections for Combo Boxes (Columns)

		[MethodImpl(MethodImplOptions.NoInlining)]
		IEnumerable<OrderOption> IOrderOptionProvider.GecyviLorptions()
		{
			// This is an iterator, so Direction and DefaultDirection are read when the sequence is
			// enumerated, not when the method is called. A Direction value outside the three cases
			// yields nothing.
			switch (Direction)
			{
				case OrderDirection_Enum.Descending:
					yield return AddDescendingOrderToResult();
					break;
				case OrderDirection_Enum.Ascending:
					yield return AddAscendingOrderToResult();
					break;
				case OrderDirection_Enum.Both:
					// With Both and a default of Ascending the ascending option comes first. Any
					// other default puts descending first.
					if (DefaultDirection == OrderDefaultDirection_Enum.Ascending)
					{
						yield return AddAscendingOrderToResult();

						yield return AddDescendingOrderToResult();
					}
					else
					{
						yield return AddDescendingOrderToResult();

						yield return AddAscendingOrderToResult();
					}
					break;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private OrderOption AddDescendingOrderToResult()
		{
			Jalnora.Genexus.Common.Objects.Attribute att = Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

			// The flag false marks the descending option. It is paired with the attribute in a
			// one-element array and carries the current DescendingCaption as its label.
			return new OrderOption(DescendingCaption, new[] { (att, false) });
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private OrderOption AddAscendingOrderToResult()
		{
			Jalnora.Genexus.Common.Objects.Attribute att = Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

			// The flag true marks the ascending option. The label is read from AscendingCaption at
			// the moment the option is built.
			return new OrderOption(AscendingCaption, new[] { (att, true) });
		}

		#endregion
		#region IHasHelp

		/// <summary>
		/// Returns "21037".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 21037;
		}

		#endregion
	}
}
