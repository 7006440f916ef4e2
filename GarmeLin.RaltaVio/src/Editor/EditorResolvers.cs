/*
 * Supplies property-editor resolvers and context-menu commands for a pattern instance editor. The
 * resolvers decide whether an attribute, variable or columns property is shown and what default it
 * takes, reading sibling properties from the property bag and walking up the element tree to the
 * pattern root or a transaction. The show-in size defaults form a chain: small follows medium,
 * medium follows large, and large defaults to true. The commands add filter attributes or orders,
 * some under a Prompt node's Filter or Orders child (creating it when missing), and their Query
 * methods disable them when an existence check finds a match.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.RaltaVio.Resources;
using Artech.Packages.Patterns.WorkWithDevices.Objects;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Messages = GarmeLin.RaltaVio.Resources.Messages;

namespace GarmeLin.RaltaVio.Editor
{
	#region PromptAttributeProperties_EditorResolvers
	#region Visible

	/// <summary>
	/// Visible only for an element whose parent is Attributes while ResolversHelper reports
	/// responsive generation; defaults to true only for a description attribute of the owning
	/// transaction.
	/// </summary>
	class AttributeShowInExtraSmallResolver : IVisibleResolver
	{
		public bool IsVisible(IPropertyBag properties)
		{
			// Assumes the property bag is a PropertyManager whose owner is a
			// PatternInstanceElementAttributes; the other resolvers here make the same assumption.
			return (((PropertyManager)properties).Owner as PatternInstanceElementAttributes).Element.Parent.Type == "Attributes" && ResolversHelper.IsGeneratingResponsive(properties);
		}
		public string[] GetDependencies() { return null; }
		/// <summary>
		/// Looks up the selected attribute by name in the transaction structure and returns that
		/// transaction attribute's IsDescriptionAttribute flag as the default.
		/// </summary>
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			PatternInstanceElementAttributes attElementAtts = ((PropertyManager)properties).Owner as PatternInstanceElementAttributes;
			Artech.Packages.Patterns.Objects.PatternInstance patInstance = attElementAtts.Element.Instance as Artech.Packages.Patterns.Objects.PatternInstance;

			Artech.Genexus.Common.Objects.Attribute att = properties.GetPropertyValue<Artech.Genexus.Common.Objects.Attribute>("attribute");
			if (att != null)
			{
				Artech.Genexus.Common.Objects.Transaction tran;
				// Under a SubWorkWith grandparent the transaction comes from that element's
				// relatedTransaction property; otherwise it is taken as the parent of the
				// instance's owner object.
				if (attElementAtts.Element.Parent.Parent.Type == "SubWorkWith")
					tran = attElementAtts.Element.Parent.Parent.Attributes.GetPropertyValue<Artech.Genexus.Common.Objects.Transaction>("relatedTransaction");
				else
					tran = patInstance.OwnerObject.Parent as Artech.Genexus.Common.Objects.Transaction;

				// Matching is by name only, and the first match wins.
				var tranAttributes = tran.Structure.GetAttributes()
									  .Where(tAtt => tAtt.Name == att.Name);
				TransactionAttribute tAtt = (tranAttributes != null && tranAttributes.Any()) ? tranAttributes.First() : null;

				// Example: if the transaction's structure lists the attribute with
				// IsDescriptionAttribute set, the default is true; if no attribute of that name is
				// found, it is false.
				value = tAtt != null && tAtt.IsDescriptionAttribute;

			}
			else { value = false; }

			// Always reports that a default exists, so the property gets false rather than no
			// default when no attribute is set.
			return true;
	
		}
	}

	/// <summary>
	/// Unlike the extra-small resolver, visibility reads the root element's webFormDefaults
	/// directly and needs the exact text "Responsive Web Design"; the default is true.
	/// </summary>
	class AttributeShowInLargeResolver : IVisibleResolver
	{
		public bool IsVisible(IPropertyBag properties)
		{
			PatternInstanceElementAttributes attElementAtts = ((PropertyManager)properties).Owner as PatternInstanceElementAttributes;
			var patElem = (((PropertyManager)properties).Owner as PatternInstanceElementAttributes).Element.Instance.PatternPart.RootElement;
			return attElementAtts.Element.Parent.Type == "Attributes" && patElem.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design";
		}
		public string[] GetDependencies() { return null; }
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = true;
			return true;
		}
	}

	class AttributeShowInMediumResolver : IVisibleResolver
	{
		public bool IsVisible(IPropertyBag properties)
		{
			PatternInstanceElementAttributes attElementAtts = ((PropertyManager)properties).Owner as PatternInstanceElementAttributes;
			var patElem = (((PropertyManager)properties).Owner as PatternInstanceElementAttributes).Element.Instance.PatternPart.RootElement;
			return attElementAtts.Element.Parent.Type == "Attributes" && patElem.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design";
		}
		/// <summary>
		/// Declaring showInLarge as a dependency makes the medium default re-evaluate whenever the
		/// large setting changes.
		/// </summary>
		public string[] GetDependencies() { return new string[] { "showInLarge" }; }
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			// Example: with showInLarge set to false and showInMedium left at its default, medium
			// resolves to false, and small, which copies medium, also resolves to false.
			value = properties.GetPropertyValue("showInLarge");
			return true;
		}
	}

	class AttributeShowInSmallResolver : IVisibleResolver
	{
		public bool IsVisible(IPropertyBag properties)
		{
			PatternInstanceElementAttributes attElementAtts = ((PropertyManager)properties).Owner as PatternInstanceElementAttributes;
			var patElem = (((PropertyManager)properties).Owner as PatternInstanceElementAttributes).Element.Instance.PatternPart.RootElement;
			return attElementAtts.Element.Parent.Type == "Attributes" && patElem.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design";
		}
		/// <summary>
		/// Chains to showInMedium, so a change to large flows through medium down to small.
		/// </summary>
		public string[] GetDependencies() { return new string[] { "showInMedium" }; }
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = properties.GetPropertyValue("showInMedium");
			return true;
		}
	}

	/// <summary>
	/// Visible only when the selected attribute is VARCHAR; its default is the description resolved
	/// through DynamicDescriptionResolver against the instance model.
	/// </summary>
	public class AttributeAlternateTextResolver : IVisibleResolver
	{
		public string[] GetDependencies() { return null; }
		public bool IsVisible(IPropertyBag properties)
		{
			Artech.Genexus.Common.Objects.Attribute att = properties.GetPropertyValue<Artech.Genexus.Common.Objects.Attribute>("attribute");
			return att != null && att.Type == Artech.Genexus.Common.eDBType.VARCHAR;
		}


		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = null;
			if (IsVisible(properties))
			{
				var instanceElementAtts = ((PropertyManager)properties).Owner as PatternInstanceElementAttributes;
				var instance = instanceElementAtts.Element.Instance as Artech.Packages.Patterns.Objects.PatternInstance;

				value = DynamicDescriptionResolver.GetDescriptionValue(properties.GetPropertyValue<string>("description"), instance.Model);
			}

			// A default is reported only when one was produced; a hidden property leaves value
			// null and returns false.
			return value != null;
		}

	}

	/// <summary>
	/// Visible only when basedOn is a VARCHAR domain or a VARCHAR attribute; any other basedOn
	/// object, or none, hides the property.
	/// </summary>
	public class VariableAlternateTextResolver : IVisibleResolver
	{
		public string[] GetDependencies() { return new string[] { "basedOn" }; }
		public bool IsVisible(IPropertyBag properties)
		{
			KBObject basedOnObject = properties.GetPropertyValue<KBObject>("basedOn");
			if (basedOnObject != null)
			{
				if (basedOnObject is Artech.Genexus.Common.Objects.Domain)
					return (basedOnObject as Artech.Genexus.Common.Objects.Domain).Type == Artech.Genexus.Common.eDBType.VARCHAR;
				else if (basedOnObject is Artech.Genexus.Common.Objects.Attribute)
					return (basedOnObject as Artech.Genexus.Common.Objects.Attribute).Type == Artech.Genexus.Common.eDBType.VARCHAR;
			}

			return false;
		}

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = null;
			if (IsVisible(properties))
			{
				var instanceElementAtts = ((PropertyManager)properties).Owner as PatternInstanceElementAttributes;
				var instance = instanceElementAtts.Element.Instance as Artech.Packages.Patterns.Objects.PatternInstance;

				value = DynamicDescriptionResolver.GetDescriptionValue(properties.GetPropertyValue<string>("description"), instance.Model);
			}

			return value != null;
		}
	}
	#endregion

	/// <summary>
	/// Chooses a description expression by element name: an attribute element uses its attribute,
	/// while filterAttribute and variable elements use basedOn, but only when basedOn is an
	/// attribute.
	/// </summary>
	class AttVarDescriptionResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			PropertyManager pm = (PropertyManager)properties;
			var att_var = pm.Owner as PatternInstanceElementAttributes;
			// The instance's parent is cast with as, so tr is null when that parent is not a
			// Transaction, and it is passed to the helper as is.
			Artech.Genexus.Common.Objects.Transaction tr = att_var.Element.Instance.Parent as Artech.Genexus.Common.Objects.Transaction;

			value = null;

			if (att_var.Element.Name == "attribute")
			{
				Artech.Genexus.Common.Objects.Attribute att = pm.GetPropertyValue<Artech.Genexus.Common.Objects.Attribute>("attribute");

				value = Jalnora.SELDAZO.Common.Helpers.Helpers.GetAttributeDescriptionExpression(tr, att, false, true);
			}
			else if (att_var.Element.Name == "filterAttribute" || att_var.Element.Name == "variable")
			{
				// True for filterAttribute and false for variable; it is passed as the third
				// helper argument, while the fourth is true only in the attribute-element branch.
				bool isFilter = att_var.Element.Name != "variable";

				object basedOnObject = pm.GetPropertyValue<object>("basedOn");
				// A basedOn domain or other object leaves value null, so no default is reported.
				if (basedOnObject is Artech.Genexus.Common.Objects.Attribute)
				{
					value = Jalnora.SELDAZO.Common.Helpers.Helpers.GetAttributeDescriptionExpression(tr, basedOnObject as Artech.Genexus.Common.Objects.Attribute, isFilter, false);
				}
			}

			return value != null;
		}

		public string[] GetDependencies() { return null; }
	}

	/// <summary>
	/// Adds to the base responsive check the condition that the columns content distribution is
	/// Not_Fit_Viewport.
	/// </summary>
	public class ColumnsResponsiveSizesVisibleResolver : VisibleIfResponsiveResolver
    {
		public override string[] GetDependencies()
        {
			var baseDependencies = base.GetDependencies();
			// Appends ContentDistribution to the base dependencies, treating a null list as empty,
			// so that changing the distribution re-evaluates visibility.
			return (baseDependencies ?? Enumerable.Empty<string>()).Append("ContentDistribution").ToArray();
		}

		public override bool IsVisible(IPropertyBag properties)
        {
			return base.IsVisible(properties) && 
				GarmeLin.SELDAZO.Common.PropertyDefinitions.ColumnsContentDistributionProperty.Instance.GetValue(properties)
				== Jalnora.SELDAZO.Common.PropertyDefinitions.ColumnsContentDistribution.Not_Fit_Viewport;
		}
    }
	#endregion

	#region Commands

	/// <summary>
	/// A command which creates on the Filter element a filter attribute for the selected attribute
	/// </summary>
	class CommandAddFilterForAttribute : PatternEditorCommand
	{
		public override string Text { get { return Messages.CmdAddFilterForAttribute; } }

		public CommandAddFilterForAttribute(PatternInstanceElement onElement) : base(onElement) { }

		/// <summary>
		/// Looks for a Filter child under the selected element's grandparent and creates a filter
		/// element there only when that grandparent is a Prompt reached through an Attributes
		/// parent.
		/// </summary>
		public override void Exec(Artech.Common.Framework.Commands.CommandData cmdData)
		{
			PatternInstanceElement filterElement = BaseElement.Parent?.Parent?.Children?.FirstOrDefault(c => c.Type == "Filter") ?? null;

			//if Filter element doesn't exists, then Create new pattern element Filter
			if (filterElement == null && (BaseElement.Parent.Type == "Attributes" && BaseElement.Parent.Parent.Type == "Prompt"))
				filterElement = BaseElement.Parent.Parent.Children.AddNewElement("filter");

			//if filter exists, then create element
			if (filterElement != null)
			{
				Artech.Genexus.Common.Objects.Attribute att = BaseElement.Attributes["attribute"] as Artech.Genexus.Common.Objects.Attribute;
				if (att != null)
				{
					var el = filterElement.Children.AddNewElement("filterAttribute");
					// Example: for an attribute named OrderDate the new element is named
					// OrderDate_Filter; the column subclass then renames it
					// OrderDate_Filter_Column.
					el.Attributes["name"] = att.Name + "_Filter";
					el.Attributes["basedOn"] = att;

					// The hook runs after name and basedOn are set, so an override can read the
					// base name, and before the allValue and filterType defaults are applied.
					ConfigureFilter(el);

					// Attributes whose ControlType property reads as 0 get allValue set to true.
					if (att.GetPropertyValue<int>("ControlType") == 0)
					{
						el.Attributes["allValue"] = true;
					}
					// Search from date to date
					if (att.Type == Artech.Genexus.Common.eDBType.DATE || att.Type == Artech.Genexus.Common.eDBType.DATETIME)
					{
						el.Attributes["filterType"] = "DateRange";
					}

				}
			}

		}

		//implemnting this, a inherited class can change the config of filter
		protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
		{
		}

		/// <summary>
		/// The command is shown only on an attribute of a Prompt's Attributes element and is
		/// enabled only while no matching filter exists.
		/// </summary>
		public override void Query(Artech.Common.Framework.Commands.CommandData cmdData, Artech.Common.Framework.Commands.CommandStatus status)
		{
			base.Query(cmdData, status);

			//this command only can be executed on Attriubte element
			if (BaseElement.Parent.Type == "Attributes" && BaseElement.Parent.Parent.Type == "Prompt")
			{
				status.Visible(true);
				status.Enable(!FilterExistsForAttribute());
			}
			else
			{
				status.Visible(false);
				status.Enable(false);
			}
		}

		/// <summary>
		/// Searches the Filter element's filterAttribute descendants with displayIn set to Filters
		/// for one whose basedOnReference has the same entity id and type as the selected
		/// attribute's reference.
		/// </summary>
		protected virtual bool FilterExistsForAttribute()
		{
			PatternInstanceElement filterElement = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter") ?? null;

			if (filterElement != null)
			{
				var attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;
				return filterElement.SelectElements("//filterAttribute")
									.Where(f => f.Attributes.GetPropertyValue<Jalnora.SELDAZO.Common.FilterDisplayIn_Enum>("displayIn")
											 == Jalnora.SELDAZO.Common.FilterDisplayIn_Enum.Filters)
									.Select(f => ((Artech.Common.Properties.PropertiesObject)f.Attributes)["basedOnReference"] as KBObjectReference)
									.Any(k => k != null && k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
			}

			return false;

		}
	}

	/// <summary>
	/// A command which creates on the Filter element a column filter attribute for the selected attribute
	/// </summary>
	class CommandAddColumnFilterForAttribute : CommandAddFilterForAttribute
	{
		public override string Text { get { return LanviRa.Resources.Messages.CmdAddColumnFilterForAttribute; } }

		public CommandAddColumnFilterForAttribute(PatternInstanceElement onElement) : base(onElement) { }

		/// <summary>
		/// Appends _Column to the name given by the base command and sets displayIn to Column.
		/// </summary>
		protected override void ConfigureFilter(PatternInstanceElement filterAttElement)
		{
			base.ConfigureFilter(filterAttElement);
			filterAttElement.Attributes["name"] = $"{filterAttElement.Attributes["name"]?.ToString()}_Column";
			filterAttElement.Attributes.SetPropertyValue("displayIn"
											, Jalnora.SELDAZO.Common.FilterDisplayIn_Enum.Column);
		}

		/// <summary>
		/// Same search as the base, but only column filters count, so an attribute can have one
		/// ordinary filter and one column filter.
		/// </summary>
		protected override bool FilterExistsForAttribute()
		{
			PatternInstanceElement filterElement = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter") ?? null;

			if (filterElement != null)
			{
				var attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;
				return filterElement.SelectElements("//filterAttribute")
									.Where(f => f.Attributes.GetPropertyValue<Jalnora.SELDAZO.Common.FilterDisplayIn_Enum>("displayIn")
											 == Jalnora.SELDAZO.Common.FilterDisplayIn_Enum.Column)
									.Select(f => ((Artech.Common.Properties.PropertiesObject)f.Attributes)["basedOnReference"] as KBObjectReference)
									.Any(k => k != null && k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
			}

			return false;

		}
	}


	/// <summary>
	/// Opens the attribute selection dialog with multiple selection and adds a filterAttribute
	/// under the selected element for each chosen attribute, named after it, with the same allValue
	/// and DateRange defaults as the per-attribute command.
	/// </summary>
	class CommandAddFilterVariable : PatternEditorCommand
	{
		public override string Text { get { return Messages.CmdAddFilterVariable; } }

		public CommandAddFilterVariable(PatternInstanceElement onElement) : base(onElement) { }

		public override void Exec(Artech.Common.Framework.Commands.CommandData cmdData)
		{
			Artech.Genexus.Common.Services.AttributeVariableDialogInfo selInfo = new Artech.Genexus.Common.Services.AttributeVariableDialogInfo();
			selInfo.Filter = Artech.Genexus.Common.TypedObjectKind.Attribute;
			selInfo.MultiSelection = true;

			// A null result adds nothing.
			System.Collections.Generic.IList<object> chlist = Artech.Genexus.Common.Services.GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(selInfo);
			if (chlist != null)
			{
				// Each selected item is cast to Attribute, which the dialog's Attribute filter is
				// set up to return.
				foreach (Artech.Genexus.Common.Objects.Attribute att in chlist)
				{
					var el = BaseElement.Children.AddNewElement("filterAttribute");
					el.Attributes["name"] = att.Name;
					el.Attributes["basedOn"] = att;

					if (att.GetPropertyValue<int>("ControlType") == 0)
					{
						el.Attributes["allValue"] = true;
					}
					// Search from date to date
					if (att.Type == Artech.Genexus.Common.eDBType.DATE || att.Type == Artech.Genexus.Common.eDBType.DATETIME)
					{
						el.Attributes["filterType"] = "DateRange";
					}
				}
			}
		}

	}

	/// <summary>
	/// Adds one simpleOrder child under the selected element for each attribute chosen in the
	/// multi-select dialog.
	/// </summary>
	class CommandAddOrder : PatternEditorCommand
	{
		public override string Text { get { return Messages.CmdAddOrder; } }

		public CommandAddOrder(PatternInstanceElement onElement) : base(onElement) { }

		public override void Exec(Artech.Common.Framework.Commands.CommandData cmdData)
		{
			Artech.Genexus.Common.Services.AttributeVariableDialogInfo selInfo = new Artech.Genexus.Common.Services.AttributeVariableDialogInfo();
			selInfo.Filter = Artech.Genexus.Common.TypedObjectKind.Attribute;
			selInfo.MultiSelection = true;

			IList<object> chlist = Artech.Genexus.Common.Services.GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(selInfo);
			if (chlist != null)
			{
				foreach (Artech.Genexus.Common.Objects.Attribute att in chlist)
				{
					var order = BaseElement.Children.AddNewElement("simpleOrder");
					order.Attributes["attribute"] = att;
				}
			}

		}
	}

	/// <summary>
	/// Works like the per-attribute filter command but targets the grandparent's Orders child,
	/// creating an orders element for a Prompt attribute when none exists.
	/// </summary>
	class CommandAddOrderForAttribute : PatternEditorCommand
	{
		public override string Text { get { return Messages.CmdAddOrderForAttribute; } }

		public CommandAddOrderForAttribute(PatternInstanceElement onElement) : base(onElement) { }

		public override void Exec(Artech.Common.Framework.Commands.CommandData cmdData)
		{
			PatternInstanceElement orders = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Orders") ?? null;

			//if Orders element doesn't exists, then Create new pattern element Orders
			if (orders == null && (BaseElement.Parent.Type == "Attributes" && BaseElement.Parent.Parent.Type == "Prompt"))
				orders = BaseElement.Parent.Parent.Children.AddNewElement("orders");

			//if order exists, then create element
			if (orders != null)
			{
				var el = orders.Children.AddNewElement("simpleOrder");
				// Copies the selected element's attribute property value onto the new order.
				el.Attributes["attribute"] = BaseElement.Attributes["attribute"];
			}

		}
		/// <summary>
		/// Visible only on attributes of a Prompt's Attributes element, and disabled once an order
		/// for the attribute is found.
		/// </summary>
		public override void Query(Artech.Common.Framework.Commands.CommandData cmdData, Artech.Common.Framework.Commands.CommandStatus status)
		{
			base.Query(cmdData, status);

			//this command only can be executed on Attriubte element
			if (BaseElement.Parent.Type == "Attributes" && BaseElement.Parent.Parent.Type == "Prompt")
			{
				status.Visible(true);
				status.Enable(!OrderExistsForAttribute());
			}
			else
			{
				status.Visible(false);
				status.Enable(false);
			}
		}

		/// <summary>
		/// Looks among the Orders children for a SimpleOrder whose attributeReference equals the
		/// selected element's attributeReference under the == operator.
		/// </summary>
		private bool OrderExistsForAttribute()
		{
			PatternInstanceElement orders = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Orders") ?? null;

			if (orders != null)
			{
				return orders.Children.Any(f => f.Type == "SimpleOrder"
								&& f.Attributes["attributeReference"] as KBObjectReference ==
								BaseElement.Attributes["attributeReference"] as KBObjectReference);
			}

			return false;

		}
	}
	#endregion

}
