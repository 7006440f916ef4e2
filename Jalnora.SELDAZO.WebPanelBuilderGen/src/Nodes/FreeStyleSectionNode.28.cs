/*
 * Defines a designer node for a free-style grid section. It holds paging and responsive
 * column-count properties, decides when they are visible and what their defaults are, lists the
 * commands the section offers, and builds child nodes from candidate attributes. The four paging
 * properties pass visibility and default lookups to ContentPagePropertiesBasicFunctions. The four
 * size-specific column counts are shown only when the root web form uses the FreeStyle generator,
 * and they default to the current Columns value. InferGridContentFromAttributes adds one
 * AttributesNode and hands each attribute to AddAttribute, which casts Parent to BaseGridNode, so
 * the node must already sit under such a parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using LanviRa.Resources;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

using Jalnora.Architecture.Common.Objects;

using Jalnora.Common.Properties;
using Jalnora.GXplorer.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
	public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands, IContentPageProperties, INodeGetDefaultValue, INodeIsVisibleProperty
    {
        /// <summary>
        /// Returns a fixed help page identifier that overrides the base node's value.
        /// </summary>
        public override int GetHelpPageId() 
		{
			return 20120;
		}

		/// <summary>
		/// Visibility and default for this property are resolved by IsVisibleProperty and
		/// GetDefaultValue below, which pass "Page" on to ContentPagePropertiesBasicFunctions.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolverAttribute(NodeDefinitionResolvers.DefaultVisible)]
		[BaseDesignerNodeDefaultValueResolverAttribute(NodeDefinitionResolvers.DefaultFalseValue)]
		[Description("Rows Per Page")]
		public int Page
		{
			get { return GetPropertyValue<int>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeDefaultValueResolverAttribute(NodeDefinitionResolvers.DefaultFalseValue)]
		[BaseDesignerNodeVisibleResolverAttribute("Page")]
		public PagingMode PagingMode
		{
			get { return GetPropertyValue<PagingMode>("PagingMode"); }
			set { SetPropertyValue("PagingMode", value); }
		}

		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolverAttribute("PagingMode")]
		[BaseDesignerNodeDefaultValueResolverAttribute(NodeDefinitionResolvers.DefaultFalseValue)]
		public ScrollBar ScrollBar
		{
			get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
			set { SetPropertyValue("ScrollBar", value); }
		}

		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolverAttribute("Page:PagingMode")]
		[BaseDesignerNodeDefaultValueResolverAttribute(NodeDefinitionResolvers.DefaultFalseValue)]
		public string PageOptions
		{
			get { return GetPropertyValue<string>("PageOptions"); }
			set { SetPropertyValue("PageOptions", value); }
		}

		/// <summary>
		/// Besides its own default of 1, this value is the default source for ColumnsExtraSmall,
		/// ColumnsSmall, ColumnsMedium and ColumnsLarge through GetDefaultValue.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[Category("Appearance")]
		[DefaultValue(1)]
		public int Columns
		{
			get { return GetPropertyValue<int>("Columns"); }
			set
			{
				SetPropertyValue("Columns", value);
			}
		}

		/// <summary>
		/// Until it is set explicitly, this takes the Columns value at the time of lookup, so with
		/// Columns at 3 it reads as 3.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolverAttribute("Columns")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[NodePropertyDefinitionAttribute]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolverAttribute("Columns")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinitionAttribute]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolverAttribute("Columns")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[NodePropertyDefinitionAttribute]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolverAttribute("Columns")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		/// <summary>
		/// Returns null when the parent is not a BaseGridNode, unlike the direct casts in
		/// AddAttribute, which throw in that case.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
        {
            return this.Parent as BaseGridNode;
        }

		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// A null or empty list adds nothing, so no empty AttributesNode container is created.
			if ((candidateAttributes != null) && (candidateAttributes.Count > 0))
			{
				// The container is attached before it is filled, and children are added in list
				// order.
				AttributesNode atts = new AttributesNode(this, FormDesignerPart);
				AddNewChild(atts);
				foreach (AbstractAttribute att in candidateAttributes)
				{
					AddAttribute(att, atts, useAttributes);
				}
			}
		}

		/// <summary>
		/// Picks the child node kind. If the parent grid has a GridSDT, an SDT variable is added
		/// whatever useAttributes says. Otherwise, when useAttributes is true, an attribute node is
		/// added. When it is false, a variable based on the attribute is added.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			if (((BaseGridNode)Parent).GridSDT != null)
			{
				SDTVariableNode variable = new SDTVariableNode(atts, (FormDesignerPart)atts.FormDesignerPart);
				variable.SDT = ((BaseGridNode)Parent).GridSDT;
				variable.CandidateInternalName = att.CandidateInternalName;
				variable.Field = att.Field;
				atts.AddNewChild(variable);
			}
			else if (useAttributes)
			{
				// Candidates whose BasedOn is not an attribute add no node at all in this branch.
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					AttributeNode attribute = new AttributeNode(atts, (FormDesignerPart)atts.FormDesignerPart);
					attribute.CandidateInternalName = att.CandidateInternalName;
					attribute.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					attribute.Visible = att.VisibleDefault;
					atts.AddNewChild(attribute);
				}
			}
			else
			{
				VariableNode varFromAtt = new VariableNode(atts, (FormDesignerPart)atts.FormDesignerPart);
				varFromAtt.CandidateInternalName = att.CandidateInternalName;
				varFromAtt.BasedOn = att.BasedOn;
				varFromAtt.Visible = att.VisibleDefault;
				// Both load flags end up true when the parent grid has both a BaseTrn and a
				// DataProvider.
				if (((BaseGridNode)Parent).BaseTrn != null)
					varFromAtt.LoadFromAttribute = true;
				if (((BaseGridNode)Parent).DataProvider != null)
					varFromAtt.LoadFromDataProvider = true;
				atts.AddNewChild(varFromAtt);
			}
		}

		/// <summary>
		/// Any property name not listed here throws, so every new property with a visibility
		/// resolver needs a case in this switch.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Page":
				case "ScrollBar":
				case "PagingMode":
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					// The root element must be a WebFormNode here, because the `as` cast is
					// dereferenced without a check.
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.FreeStyle;
			}
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented,
					propertyName, this.Path));
		}

		/// <summary>
		/// The list is built lazily, in a fixed order, with new command instances on each
		/// enumeration.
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
		/// Unknown names return false with a null value, whereas IsVisibleProperty throws for them.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Page":
				case "ScrollBar":
				case "PagingMode":
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					// Reads Columns at call time, so changing Columns changes the defaults of all
					// four sizes that have not been set.
					value = GetPropertyValue<int>("Columns");
					return true;
			}
			value = null;
			return false;
		}


		/// <summary>
		/// Explicit interface implementation that casts the inherited FormDesignerPart to the
		/// concrete FormDesignerPart type that IContentPageProperties needs.
		/// </summary>
		FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			get { return (FormDesignerPart)this.FormDesignerPart; }
		}
	}
}
