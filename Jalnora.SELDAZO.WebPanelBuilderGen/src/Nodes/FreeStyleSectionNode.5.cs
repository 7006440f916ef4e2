/*
 * Defines a designer node for a free-style section whose parent is a grid node. Its paging and
 * column properties are stored by name in the base node's property bag. GetDefaultValue and
 * IsVisibleProperty resolve those properties by name: the four breakpoint column counts fall back
 * to Columns, and the paging properties are handed to ContentPagePropertiesBasicFunctions.
 * InferGridContentFromAttributes adds one AttributesNode and fills it with one child per
 * candidate. The kind of each child depends on the parent grid's SDT, transaction and data
 * provider, and on the useAttributes flag.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.PropertiesResolvers;
using System.ComponentModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Events;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Controls.DnD;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.Controls;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each property name string below must match a case label in GetDefaultValue and
	/// IsVisibleProperty, because the resolvers dispatch on these names.
	/// </summary>
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands, IContentPageProperties, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		/// <summary>
		/// The four paging properties resolve both their default and their visibility through
		/// ContentPagePropertiesBasicFunctions, by way of the switch statements below.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Rows Per Page")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public int Page
		{
			get { return GetPropertyValue<int>("Page"); }
			set { SetPropertyValue("Page", value); }
		}
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Page")]
		[NodePropertyDefinition]
		public PagingMode PagingMode
		{
			get { return GetPropertyValue<PagingMode>("PagingMode"); }
			set { SetPropertyValue("PagingMode", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ScrollBar ScrollBar
		{
			get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
			set { SetPropertyValue("ScrollBar", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PageOptions
		{
			get { return GetPropertyValue<string>("PageOptions"); }
			set { SetPropertyValue("PageOptions", value); }
		}
		/// <summary>
		/// Columns is the base value for the four breakpoint counts. For example, with Columns set
		/// to 3 and ColumnsSmall never set, GetDefaultValue yields 3 for ColumnsSmall.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(1)]
		public int Columns
		{
			get { return GetPropertyValue<int>("Columns"); }
			set { SetPropertyValue("Columns", value); }
		}
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		/// <summary>
		/// Yields null when the parent is missing or is not a BaseGridNode.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			return Parent as BaseGridNode;
		}


		/// <summary>
		/// The iterator is lazy, so each enumeration builds eight new command instances.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromDataProvider();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddSDT();
			yield return new CommandAddMultipleSelection();
			yield break;
		}


		/// <summary>
		/// Returns true when a default was produced, and places it in value.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case ("ColumnsExtraSmall"):
				case ("ColumnsSmall"):
				case ("ColumnsMedium"):
				case ("ColumnsLarge"):
					// The breakpoint default is read live from Columns, so it tracks later changes
					// to Columns.
					value = this.GetPropertyValue<int>("Columns");
					break;
				case "Page":
				case "PagingMode":
				case "ScrollBar":
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
				default:
					value = default(object);
					break;
			}
			// For the column cases, value holds a boxed int and is never null, so the result is
			// true even when Columns is 0. Names not listed here give false with a null value.
			return value != default(object);
		}


		/// <summary>
		/// Any name outside the eight listed properties throws instead of returning false.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case ("ColumnsExtraSmall"):
				case ("ColumnsSmall"):
				case ("ColumnsMedium"):
				case ("ColumnsLarge"):
					// The breakpoint column counts are visible only when the form's root element
					// is a WebFormNode that uses the _1_x generator.
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum._1_x;
				case ("Page"):
				case ("PagingMode"):
				case ("ScrollBar"):
				case ("PageOptions"):
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
				default:
					// The exception message carries the property name and this node's Path, which
					// helps locate the misconfigured node.
					throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(
						String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		/// <summary>
		/// A null or empty list adds nothing, not even the AttributesNode. Each call with
		/// candidates adds a new AttributesNode, so two calls produce two of them.
		/// </summary>
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode attributes = new AttributesNode(this, this.FormDesignerPart);
				AddNewChild(attributes);
				foreach (AbstractAttribute att in candidateAttributes)
				{
					AddAttribute(att, attributes, useAttributes);
				}
			}
		}

		/// <summary>
		/// Cases are tested in priority order. A grid SDT wins over useAttributes, and the variable
		/// case applies only when neither holds.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			SDTVariableNode sdtVar;
			VariableNode var;
			AttributeNode attribute;
			// This relies on the parent being a BaseGridNode.
			if ((this.Parent as BaseGridNode).GridSDT != null)
			{
				sdtVar = new SDTVariableNode(atts, atts.FormDesignerPart);
				// The SDT node copies the candidate's name and field and binds to the grid's SDT.
				sdtVar.SDT = (this.Parent as BaseGridNode).GridSDT;
				sdtVar.CandidateInternalName = att.CandidateInternalName;
				sdtVar.Field = att.Field;
				atts.AddNewChild(sdtVar);
			}
			else if (useAttributes)
			{
				// When useAttributes is true but the candidate is not based on an attribute, no
				// child is added for it.
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					attribute = new AttributeNode(atts, atts.FormDesignerPart);
					attribute.CandidateInternalName = att.CandidateInternalName;
					// The node refers to the attribute through the key taken from the candidate's
					// BasedOn.
					attribute.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					attribute.Visible = att.VisibleDefault;
					atts.AddNewChild(attribute);
				}
			}
			else
			{
				var = new VariableNode(atts, atts.FormDesignerPart);
				var.CandidateInternalName = att.CandidateInternalName;
				var.BasedOn = att.BasedOn;
				var.Visible = att.VisibleDefault;
				// Both load flags are set when the grid has both a transaction and a data
				// provider.
				if ((this.Parent as BaseGridNode).BaseTrn != null)
				{
					var.LoadFromAttribute = true;
				}
				if ((this.Parent as BaseGridNode).DataProvider != null)
				{
					var.LoadFromDataProvider = true;
				}
				atts.AddNewChild(var);
			}
		}


		public override int GetHelpPageId()
		{
			return 20120;
		}

		#region IContentPageProperties Members

		/// <summary>
		/// This explicit interface member exposes the base node's FormDesignerPart to
		/// IContentPageProperties callers.
		/// </summary>
		FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			get { return this.FormDesignerPart; }
		}

		#endregion
	}
}
