/*
 * Describes one sort option on a single attribute for a panel designer, keeping the attribute,
 * direction, captions and default direction in the node's property bag. Default captions come from
 * the designer settings: a template is chosen by the attribute's database type, and
 * "<AttDescription>" in it is replaced by the attribute's description. The Direction value decides
 * which captions and whether DefaultDirection are visible. It also decides which order options the
 * node yields and in what sequence. Property names that the default or visible resolvers do not
 * handle raise SDPanelDesignerException, naming the property and the node's Path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.UI.Framework.DebugInfo;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Exceptions;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Packages.Patterns.Helpers;
using Artech.Packages.Patterns.UI;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using GarmeLin.WorkWithDevices;
using GarmeLin.WorkWithDevices.Properties;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
	public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
	{
		#region Properties

		public override string InternalCaption
		{
			get
			{
				// With no attribute set the caption is plain text; otherwise it resolves the
				// attribute's name through the model, e.g. "Simple Order (Att:CustomerName,
				// Direction:Both)".
				if (Attribute != null)
				{
					return string.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(FormDesignerPart.Model), Direction);
				}
				else
				{
					return "Simple Order";
				}
			}
		}

		/// <summary>
		/// The caption, default-value and order-option code reads the resolved object's Type and
		/// Description directly, so it depends on NotNull and AllowNone = false keeping a reference
		/// present.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		/// <summary>
		/// Defaults to Both, which shows both captions and DefaultDirection and makes the node
		/// yield two order options.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[DefaultValue(OrderDirection_Enum.Both)]
		public OrderDirection_Enum Direction
		{
			get { return GetPropertyValue<OrderDirection_Enum>("Direction"); }
			set { SetPropertyValue("Direction", value); }
		}

		/// <summary>
		/// The visible resolver on Direction routes to IsVisibleProperty, and the default resolver
		/// on Attribute routes to GetDefaultValue, so the default caption depends on the chosen
		/// attribute.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public string AscendingCaption
		{
			get { return GetPropertyValue<string>("AscendingCaption"); }
			set { SetPropertyValue("AscendingCaption", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public string DescendingCaption
		{
			get { return GetPropertyValue<string>("DescendingCaption"); }
			set { SetPropertyValue("DescendingCaption", value); }
		}

		/// <summary>
		/// Visible and used only when Direction is Both, where it decides which of the two options
		/// is yielded first.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[DefaultValue(OrderDefaultDirection_Enum.Ascending)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		public OrderDefaultDirection_Enum DefaultDirection
		{
			get { return GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection"); }
			set { SetPropertyValue("DefaultDirection", value); }
		}

		#endregion

		#region Node Methods

		/// <summary>
		/// The settings are fetched once and handed to the matching helper; only the two caption
		/// names have a default here.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			switch(propertyName)
			{
				case "DescendingCaption":
						return GetDefaultValueForDescendingCaption(out value, settings);
				case "AscendingCaption":
						return GetDefaultValueForAscendingCaption(out value, settings);
			}

			throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Character types (CHARACTER, VARCHAR, LONGVARCHAR) share one template, DATE and DATETIME
		/// share another, NUMERIC has its own, and every other type uses the fallback. For example,
		/// a VARCHAR attribute described as "Customer Name" with a template such as
		/// "&lt;AttDescription&gt; (Z-A)" yields "Customer Name (Z-A)".
		/// </summary>
		bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings) 
		{
			string lDefaultCaption;
			eDBType lAttType = (Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type;

			switch (lAttType)
			{
				case eDBType.CHARACTER:
				case eDBType.VARCHAR:
				case eDBType.LONGVARCHAR:
					{
						lDefaultCaption = settings.CharacterDescendingOrderCaption;
						break;
					}
				case eDBType.DATE:
				case eDBType.DATETIME:
					{
						lDefaultCaption = settings.DateDescendingOrderCaption;
						break;
					}
				case eDBType.NUMERIC:
					{
						lDefaultCaption = settings.NumericDescendingOrderCaption;
						break;
					}
				default:
					{
						lDefaultCaption = settings.OtherTypeDescendingOrderCaption;
						break;
					}
			}

			// Replace substitutes every occurrence of the exact token, so a template without
			// "<AttDescription>" is returned as is.
			value = lDefaultCaption.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);
			return true;
		}

		/// <summary>
		/// Uses the same type grouping as the descending helper, so a change to the grouping must
		/// be made in both.
		/// </summary>
		bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
		{
			string lDefaultCaption;

			switch ((Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type)
			{
				case eDBType.CHARACTER:
				case eDBType.VARCHAR:
				case eDBType.LONGVARCHAR:
					{
						lDefaultCaption = settings.CharacterAscendingOrderCaption;
						break;
					}
				case eDBType.DATE:
				case eDBType.DATETIME:
					{
						lDefaultCaption = settings.DateAscendingOrderCaption;
						break;
					}
				case eDBType.NUMERIC:
					{
						lDefaultCaption = settings.NumericAscendingOrderCaption;
						break;
					}
				default:
					{
						lDefaultCaption = settings.OtherTypeAscendingOrderCaption;
						break;
					}
			}
			value = lDefaultCaption.Replace("<AttDescription>", Attribute.GetKBObject(FormDesignerPart.Model).Description);
			return true;
		}

		/// <summary>
		/// For example, Direction = Descending shows DescendingCaption but hides AscendingCaption
		/// and DefaultDirection.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch(propertyName)
			{
				case "AscendingCaption":
					if (Direction == OrderDirection_Enum.Both)
					{							
						return true;
					}						
					return Direction == OrderDirection_Enum.Ascending;	
				case "DescendingCaption":
					if (Direction == OrderDirection_Enum.Both)
					{							
						return true;
					}
					return Direction == OrderDirection_Enum.Descending;
				case "DefaultDirection":
					return Direction == OrderDirection_Enum.Both;
			}

			throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// This is an iterator, so the attribute and captions are read only when the result is
		/// enumerated, not when the method is called. Ascending or Descending yields one option.
		/// Both yields two, with the DefaultDirection one first. A Direction value outside these
		/// three cases yields nothing.
		/// </summary>
		IEnumerable<OrderOption> IOrderOptionProvider.GecyviLorptions()
		{
			switch (Direction)
			{
				case OrderDirection_Enum.Ascending:
					yield return AddAscendingOrderToResult();
					break;
				case OrderDirection_Enum.Descending:
					yield return AddDescendingOrderToResult();
					break;
				case OrderDirection_Enum.Both:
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

		/// <summary>
		/// Each option pairs the current caption with a single (attribute, flag) entry; the flag is
		/// false here and true in the ascending builder.
		/// </summary>
		private OrderOption AddDescendingOrderToResult()
		{
			Attribute lAtt = (Attribute.GetKBObject(FormDesignerPart.Model) as Attribute);
			return new OrderOption(DescendingCaption, new[] { (lAtt, false) });
		}

		private OrderOption AddAscendingOrderToResult()
		{
			Attribute lAtt = (Attribute.GetKBObject(FormDesignerPart.Model) as Attribute);
			return new OrderOption(AscendingCaption, new[] { (lAtt, true) });
		}

		#endregion
		#region Help Page

		public override int GetHelpPageId()
		{
			return 21037;
		}

		#endregion
	}
}
