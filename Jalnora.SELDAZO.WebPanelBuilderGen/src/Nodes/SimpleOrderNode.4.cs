/*
 * Defines a designer node for sorting a grid on one attribute. It holds the attribute, the allowed
 * direction, a caption for each direction and a default direction. Missing captions are taken from
 * the web panel designer settings, chosen by the attribute's database type. The designer asks
 * IsVisibleProperty which caption and default-direction properties to show, and the answer depends
 * on Direction. When order options are requested, the node builds one or two OrderOption entries.
 * Each entry pairs a format expression, made from the caption and the attribute's title text, with
 * the attribute and an ascending flag; the title text is resolved against the base transaction of
 * the nearest parent GridNode.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Properties;
using Artech.Common.Collections;
using System.ComponentModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;
using KBObjectReference = Artech.Architecture.Common.Objects.KBObjectReference;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SimpleOrder", false, @"LanviRa.Resources.Icons, Order", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
	public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
	{
		/// <summary>
		/// With an attribute set, the caption shows the attribute's name as resolved through the
		/// form model, plus the direction, e.g. "Simple Order (Att:X, Direction:Both)". Otherwise
		/// it is the bare text.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (Attribute != null)
					return String.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(FormDesignerPart.Model), Direction);
				else
					return "Simple Order";
			}
		}

		/// <summary>
		/// Required, and it must point to an existing attribute. It drives the caption defaults and
		/// the attribute carried by every order option.
		/// </summary>
		[NodePropertyDefinition(NotNull=true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone=false, AllowMissingObject=false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			bool retVal = false;
			WebPanelDesignerSettings settings = null;
			// Settings are read once per call and handed to whichever caption helper runs.
			settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			// Only the two caption properties have default resolvers here. Any other name throws,
			// and the message includes the property name and this node's path.
			switch (propertyName)
			{
				case "AscendingCaption": retVal = GetDefaultValueForAscendingCaption(out value, settings); break;
				case "DescendingCaption": retVal = GetDefaultValueForDescendingCaption(out value, settings); break;
				default: throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
			return retVal;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool GetDefaultValueForDescendingCaption(out object value, WebPanelDesignerSettings settings)
		{
			string retVal=null ;
			
			// With no attribute, or a reference without an entity key, the other-type caption is
			// used.
			if(Attribute != null && Attribute.EntityKey != null)
			{
				eDBType type = (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
				{
					// The three character types share one caption and date and datetime share
					// another. Numeric has its own, and any other database type gets the
					// other-type caption.
					switch(type)
					{
						case eDBType.CHARACTER:
						case eDBType.VARCHAR:
						case eDBType.LONGVARCHAR:
						{
							retVal = settings.CharacterDescendingOrderCaption;
							break;
						}
						case eDBType.DATE:
						case eDBType.DATETIME:
						{
							retVal = settings.DateDescendingOrderCaption;
							break;
						}
						case eDBType.NUMERIC:
						{
							retVal = settings.NumericDescendingOrderCaption;
							break;
						}
						default:
						{
							retVal = settings.OtherTypeDescendingOrderCaption;
							break;
						}
					}
				}
			}
			else
			{
				retVal = settings.OtherTypeDescendingOrderCaption;
			}
			value = retVal;
			// True only when the chosen setting is non-null, so a null setting gives no default.
			return (value != null);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool GetDefaultValueForAscendingCaption(out object value, WebPanelDesignerSettings settings)
		{
			string retVal=null ;
			// Same type-to-caption mapping as the descending helper, but it checks only that an
			// attribute is set.
			if(Attribute != null)
			{
				eDBType type = (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
				switch(type)
				{
					case eDBType.CHARACTER:
					case eDBType.VARCHAR:
					case eDBType.LONGVARCHAR:
					{
						retVal = settings.CharacterAscendingOrderCaption;
						break;
					}
					case eDBType.DATE: 
					case eDBType.DATETIME:
					{
						retVal = settings.DateAscendingOrderCaption;
						break;
					}
					case eDBType.NUMERIC:
					{
						retVal = settings.NumericAscendingOrderCaption;
						break;
					}
					default:
					{
						retVal = settings.OtherTypeAscendingOrderCaption;
						break;
					}
				}
			}
			else
			{
				retVal = settings.OtherTypeAscendingOrderCaption;
			}
			value = retVal;
			return (value != null);
		}

		/// <summary>
		/// Defaults to Both. It controls which caption properties are visible, whether
		/// DefaultDirection is shown, and how many order options are produced.
		/// </summary>
		[NodePropertyDefinition(NotNull=true)]
		[DefaultValue(OrderDirection_Enum.Both)]
		public OrderDirection_Enum Direction
		{
			get { return GetPropertyValue<OrderDirection_Enum>("Direction"); }
			set { SetPropertyValue("Direction", value); }
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// For example, Direction Ascending shows AscendingCaption but hides DescendingCaption
			// and DefaultDirection, while Both shows all three.
			switch (propertyName)
			{
				case "AscendingCaption":
					{
						return this.Direction == OrderDirection_Enum.Both || this.Direction == OrderDirection_Enum.Ascending;
					}
				case "DescendingCaption":
					{
						return this.Direction == OrderDirection_Enum.Both || this.Direction == OrderDirection_Enum.Descending;
					}
				case "DefaultDirection":
					{
						return this.Direction == OrderDirection_Enum.Both;
					}
				default:
					// Only the three names above have visibility rules; any other name throws with
					// the name and node path.
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}

		/// <summary>
		/// Its default comes from GetDefaultValue, which picks a caption by the attribute's type.
		/// Its visibility comes from IsVisibleProperty, keyed on Direction.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[BaseDesignerNodeVisibleResolver("Direction")]
		public String AscendingCaption
		{
			get { return GetPropertyValue<string>("AscendingCaption"); }
			set { SetPropertyValue("AscendingCaption", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[BaseDesignerNodeVisibleResolver("Direction")]
		public String DescendingCaption
		{
			get { return GetPropertyValue<string>("DescendingCaption"); }
			set { SetPropertyValue("DescendingCaption", value); }
		}

		/// <summary>
		/// Read only when Direction is Both, where it decides which of the two options comes first.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[DefaultValue(OrderDefaultDirection_Enum.Ascending)]
		[BaseDesignerNodeVisibleResolver("Direction")]
		public OrderDefaultDirection_Enum DefaultDirection
		{	
			get { return GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection"); }
			set { SetPropertyValue("DefaultDirection", value); }
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		List<OrderOption> IOrderOptionProvider.GecyviLorptions()
		{
			// Both yields two entries with the default direction at index 0, while Ascending or
			// Descending yields one. Any other Direction value returns an empty list.
			List<OrderOption> result = new List<OrderOption>();
			switch (this.Direction)
			{
				case OrderDirection_Enum.Both:
				{
					//defaultDirection indicates the oderOption that should be the result[0]. After that, the oposite direction order is set to result.
					if (this.DefaultDirection == OrderDefaultDirection_Enum.Ascending)
					{
						AddAscendingOrderToResult(result);
						AddDescendingOrderToResult(result);
					}
					else
					{
						AddDescendingOrderToResult(result);
						AddAscendingOrderToResult(result);
					}
					break;
				}
				case OrderDirection_Enum.Ascending:
				{
					AddAscendingOrderToResult(result);
					break;
				}
				case OrderDirection_Enum.Descending:
				{
					AddDescendingOrderToResult(result);
					break;
				}
			}
			return result;
		}

		private Jalnora.Genexus.Common.Objects.Attribute AttributeObject
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get 
			{
				// Null when no attribute is set or the reference does not resolve to an Attribute.
				return this.Attribute?.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute; 
			}
		}

		private KBObjectReference BaseTrn
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get 
			{ 
				// Taken from the nearest GridNode ancestor; null when this node has no grid
				// parent.
				return GetParent<GridNode>()?.BaseTrn; 
			}
		}

		private Transaction BaseTrnObject
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get 
			{ 
				// Null when there is no base transaction or it does not resolve to a Transaction;
				// that null is passed on to the title-text lookup.
				return BaseTrn?.GetKBObject(this.FormDesignerPart.Model) as Transaction; 
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddDescendingOrderToResult(List<OrderOption> result)
		{
			// The expression is format("caption", "title") with both values inserted between
			// quotes as they are, e.g. caption Desc and title Name give format("Desc", "Name").
			// The false flag marks the descending option.
			result.Add(new OrderOption("format(\"" + this.DescendingCaption + "\", \"" + DynamicDescriptionResolver.GetAttributeTitleText(this.BaseTrnObject, this.AttributeObject, false) + "\")", this.AttributeObject, false));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddAscendingOrderToResult(List<OrderOption> result)
		{
			// Same expression shape as the descending option, built from AscendingCaption, with
			// true marking ascending.
			result.Add(new OrderOption("format(\"" + this.AscendingCaption + "\", \"" + DynamicDescriptionResolver.GetAttributeTitleText(this.BaseTrnObject, this.AttributeObject, false) + "\")", this.AttributeObject, true));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			// Fixed help page id returned for every node of this type.
			return 21037;
		}
	}
}
