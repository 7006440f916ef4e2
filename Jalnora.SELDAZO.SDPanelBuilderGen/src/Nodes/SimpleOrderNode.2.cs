/*
 * Describes one sort order on a single attribute for a designer panel. Direction picks ascending,
 * descending or both, and DefaultDirection decides which option comes first when both are offered.
 * The designer asks GetDefaultValue for caption defaults and IsVisibleProperty for which
 * properties to show, as directed by the resolver attributes on each property. Default captions
 * come from designer settings, chosen by the attribute's data type. Each property is stored by its
 * string name through GetPropertyValue and SetPropertyValue, so the names in the accessors, the
 * resolver switches and the attributes must stay identical.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using System.ComponentModel;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SimpleOrder", false, "Order", InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
	public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
	{
		#region Properties

		#region Designer Properties

		/// <summary>
		/// With an attribute set, the caption names the attribute and direction, e.g. "Simple Order
		/// (Att:X, Direction:Both)". Without one it falls back to the plain label.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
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
		/// Only Attribute objects can be referenced, and an empty reference or a reference to a
		/// missing object is not allowed.
		/// </summary>
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference Attribute
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("Attribute");
			}
			set
			{
				SetPropertyValue("Attribute", value);
			}
		}

		/// <summary>
		/// Both is the default, so both captions and DefaultDirection start out visible.
		/// </summary>
		[DefaultValue(OrderDirection_Enum.Both)]
		[NodePropertyDefinition(NotNull = true)]
		public OrderDirection_Enum Direction
		{
			get
			{
				return GetPropertyValue<OrderDirection_Enum>("Direction");
			}
			set
			{
				SetPropertyValue("Direction", value);
			}
		}

		/// <summary>
		/// Its default value depends on Attribute and its visibility depends on Direction. This
		/// property's name must appear in both GetDefaultValue and IsVisibleProperty, or those
		/// methods throw.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[BaseDesignerNodeVisibleResolver("Direction")]
		public string AscendingCaption
		{
			get
			{
				return GetPropertyValue<string>("AscendingCaption");
			}
			set
			{
				SetPropertyValue("AscendingCaption", value);
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[BaseDesignerNodeVisibleResolver("Direction")]
		public string DescendingCaption
		{
			get
			{
				return GetPropertyValue<string>("DescendingCaption");
			}
			set
			{
				SetPropertyValue("DescendingCaption", value);
			}
		}

		/// <summary>
		/// This is shown only when Direction is Both, because it only orders the two options
		/// yielded in that case.
		/// </summary>
		[DefaultValue(OrderDefaultDirection_Enum.Ascending)]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		public OrderDefaultDirection_Enum DefaultDirection
		{
			get
			{
				return GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection");
			}
            set
            {
                SetPropertyValue("DefaultDirection", value);
            }
		}

		#endregion

		#endregion

		#region INodeGetDefaultValue

		/// <summary>
		/// The settings are read on each call. Any property name other than the two caption names
		/// throws an SDPanelDesignerException that carries the name and this node's path.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "AscendingCaption":
					return GetDefaultValueForAscendingCaption(out value, FormDesignerPart.GetSettingsProperties<Nodes.Settings.SDPanelDesignerSettings>());
				case "DescendingCaption":
					return GetDefaultValueForDescendingCaption(out value, FormDesignerPart.GetSettingsProperties<Nodes.Settings.SDPanelDesignerSettings>());
				default:
					throw new Exception.SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

        bool GetDefaultValueForDescendingCaption(out object value, Settings.SDPanelDesignerSettings settings)
        {
            string caption = null; ;
            // The referenced attribute is resolved from the current model, and its data type
            // selects which configured caption is used.
            Jalnora.Genexus.Common.Objects.Attribute att = Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            switch (att.Type)
            {
                case eDBType.NUMERIC:
                    caption = settings.NumericDescendingOrderCaption;
                    break;
                case eDBType.CHARACTER:
                case eDBType.VARCHAR:
                case eDBType.LONGVARCHAR:
                    caption = settings.CharacterDescendingOrderCaption;
                    break;
                case eDBType.DATE:
                case eDBType.DATETIME:
                    caption = settings.DateDescendingOrderCaption;
                    break;
                case eDBType.BIT:
                case eDBType.BOOLEAN:
                case eDBType.BLOB:
                case eDBType.BINARY:
                    caption = settings.OtherTypeDescendingOrderCaption;
                    break;
                default:
                    caption = settings.OtherTypeDescendingOrderCaption;
                    break;
            }
            // Every "<AttDescription>" placeholder is replaced with the attribute's description.
            // For example, a setting of "<AttDescription> (Z-A)" with the description "Price"
            // gives "Price (Z-A)". The method returns true to report that a value was supplied.
            value = caption.Replace("<AttDescription>", Attribute.GetKBObject(this.FormDesignerPart.Model).Description);
            return true;
        }

        bool GetDefaultValueForAscendingCaption(out object value, Settings.SDPanelDesignerSettings settings)
        {
            string caption = null;
            Jalnora.Genexus.Common.Objects.Attribute att = Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

            // Types not listed in the switch get the same other-type caption as BIT, BOOLEAN, BLOB
            // and BINARY.
            switch (att.Type)
            {
                case eDBType.DATE:
                case eDBType.DATETIME:
                    caption = settings.DateAscendingOrderCaption;
                    break;
                case eDBType.NUMERIC:
                    caption = settings.NumericAscendingOrderCaption;
                    break;
                case eDBType.CHARACTER:
                case eDBType.VARCHAR:
                case eDBType.LONGVARCHAR:
                    caption = settings.CharacterAscendingOrderCaption;
                    break;
                case eDBType.BIT:
                case eDBType.BOOLEAN:
                case eDBType.BLOB:
                case eDBType.BINARY:
                    caption = settings.OtherTypeAscendingOrderCaption;
                    break;
                default:
                    caption = settings.OtherTypeAscendingOrderCaption;
                    break;
            }
            value = caption.Replace("<AttDescription>", Attribute.GetKBObject(this.FormDesignerPart.Model).Description);
            return true;
        }

		#endregion

		#region INodeIsVisibleProperty
		/// <summary>
		/// For example, with Direction set to Ascending, only AscendingCaption is visible, and both
		/// DescendingCaption and DefaultDirection are hidden. Unknown names throw, as in
		/// GetDefaultValue.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "DefaultDirection":
					return Direction == OrderDirection_Enum.Both;
				case "AscendingCaption":
					return (Direction == OrderDirection_Enum.Ascending || Direction == OrderDirection_Enum.Both);
				case "DescendingCaption":
					return (Direction == OrderDirection_Enum.Descending || Direction == OrderDirection_Enum.Both);
				default:
					throw new Exception.SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));

			}
		}
		#endregion

		#region IOrderOptionProvider
		/// <summary>
		/// This is an iterator, so nothing runs until enumeration starts. An out-of-range Direction
		/// or DefaultDirection only throws ArgumentOutOfRangeException on the first MoveNext. The
		/// default direction is yielded first: with Both and Descending, the descending option
		/// comes before the ascending one.
		/// </summary>
		IEnumerable<OrderOption> IOrderOptionProvider.GecyviLorptions()
		{
			switch (Direction)
			{
				case OrderDirection_Enum.Both:
					{
						// The inner break only leaves this switch, so the outer break is still
						// needed to end the Both case.
						switch (DefaultDirection)
						{
							case OrderDefaultDirection_Enum.Ascending:
								{
									yield return AddAscendingOrderToResult();
									yield return AddDescendingOrderToResult();
									break;
								}
							case OrderDefaultDirection_Enum.Descending:
								{
									yield return AddDescendingOrderToResult();
									yield return AddAscendingOrderToResult();
									break;
								}
							default:
								{
									throw new ArgumentOutOfRangeException("DefaultDirection");
								}
						}
						break;
					}
				case OrderDirection_Enum.Ascending:
					{
						yield return AddAscendingOrderToResult();
						break;
					}
				case OrderDirection_Enum.Descending:
					{
						yield return AddDescendingOrderToResult();
						break;
					}
				default:
					{
						throw new ArgumentOutOfRangeException("Direction");
					}
			}
		}

		/// <summary>
		/// The option uses DescendingCaption with a single (attribute, false) pair, so it sorts on
		/// this one attribute in descending order. The attribute is looked up again on every call.
		/// </summary>
		OrderOption AddDescendingOrderToResult()
		{
			Jalnora.Genexus.Common.Objects.Attribute att = Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			OrderOption item = new OrderOption(DescendingCaption,
				new (Jalnora.Genexus.Common.Objects.Attribute attribute, bool isAscending)[]
				{
					(att, false)
				});
			return item;
		}

		/// <summary>
		/// This mirrors the descending builder, using AscendingCaption and the pair (attribute,
		/// true).
		/// </summary>
		OrderOption AddAscendingOrderToResult()
		{
			Jalnora.Genexus.Common.Objects.Attribute att = Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			OrderOption item = new OrderOption(AscendingCaption,
				new (Jalnora.Genexus.Common.Objects.Attribute attribute, bool isAscending)[]
				{
					(att, true)
				});
			return item;
		}
		#endregion

		#region Help

		/// <summary>
		/// A fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 0x000000000000522D;
		}

		#endregion

	}
}
