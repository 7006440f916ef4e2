/*
 * Holds the designer node for a free-style section of a web panel, keeping paging settings and
 * column counts, including one count per screen size, in the base node's property store.
 * GetDefaultValue and IsVisibleProperty resolve defaults and visibility by property name. The
 * paging properties are handed to ContentPagePropertiesBasicFunctions. The size-specific column
 * counts default to Columns and are shown only for the NetBootstrap generator.
 * InferGridContentFromAttributes adds an AttributesNode child and fills it with one node per
 * candidate; AddAttribute picks the node kind from the parent grid's SDT and the useAttributes
 * flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Architecture.UI.Framework.Properties;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Commands;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Completion;
using Jalnora.SELDAZO.ObjectDesigner.Design;
using Jalnora.SELDAZO.ObjectDesigner.Design.FormDesignerBindings;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Serialization;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Objects.Panel;
using Jalnora.GXplorer.Common.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(LanviRa.Resources.Icons), InternalNameVisible=false)]
	public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands, IContentPageProperties, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Rows Per Page")]
		[NodePropertyDefinition]
		public int Page
		{
			get
			{
				return base.GetPropertyValue<int>("Page");
			}
			set
			{
				base.SetPropertyValue("Page", value);
			}
		}
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Page")]
		public PagingMode PagingMode
		{
			get
			{
				return base.GetPropertyValue<PagingMode>("PagingMode");
			}
			set
			{
				base.SetPropertyValue("PagingMode", value);
			}
		}
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("PagingMode")]
		public ScrollBar ScrollBar
		{
			get
			{
				return base.GetPropertyValue<ScrollBar>("ScrollBar");
			}
			set
			{
				base.SetPropertyValue("ScrollBar", value);
			}
		}
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public string PageOptions
		{
			get
			{
				return base.GetPropertyValue<string>("PageOptions");
			}
			set
			{
				base.SetPropertyValue("PageOptions", value);
			}
		}
		/// <summary>
		/// Base column count. GetDefaultValue reports its current value as the default for each
		/// size-specific count, so with Columns = 3 the default for ColumnsSmall is 3.
		/// </summary>
		[DefaultValue(1)]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public int Columns
		{
			get
			{
				return base.GetPropertyValue<int>("Columns");
			}
			set
			{
				base.SetPropertyValue("Columns", value);
			}
		}
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[Category("Appearance")]
		public int ColumnsExtraSmall
		{
			get
			{
				return base.GetPropertyValue<int>("ColumnsExtraSmall");
			}
			set
			{
				base.SetPropertyValue("ColumnsExtraSmall", value);
			}
		}
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		public int ColumnsSmall
		{
			get
			{
				return base.GetPropertyValue<int>("ColumnsSmall");
			}
			set
			{
				base.SetPropertyValue("ColumnsSmall", value);
			}
		}
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public int ColumnsMedium
		{
			get
			{
				return base.GetPropertyValue<int>("ColumnsMedium");
			}
			set
			{
				base.SetPropertyValue("ColumnsMedium", value);
			}
		}
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		public int ColumnsLarge
		{
			get
			{
				return base.GetPropertyValue<int>("ColumnsLarge");
			}
			set
			{
				base.SetPropertyValue("ColumnsLarge", value);
			}
		}
		/// <summary>
		/// Yields null when the parent is absent or is not a BaseGridNode.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			return base.Parent as BaseGridNode;
		}
		/// <summary>
		/// Lazy iterator: each enumeration creates new command instances, in this fixed order.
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
		/// Returns true only when a default was produced. Unknown names leave value null and return
		/// false. Paging names return whatever the shared helper returns.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Page":
				case "PagingMode":
				case "ScrollBar":
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					// The boxed int is never null, so these four names always report a default.
					value = base.GetPropertyValue<int>("Columns");
					break;
			}
			return value != null;
		}
		/// <summary>
		/// Any property name not listed in this switch throws, so a new property given a visibility
		/// resolver must be added here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Page":
				case "PagingMode":
				case "ScrollBar":
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					// Assumes the designer's root element is a WebFormNode; the size-specific
					// counts are visible only for the NetBootstrap generator.
					return (base.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.NetBootstrap;
				default:
					// The message is built from the property name and this node's Path.
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}
		/// <summary>
		/// A null or empty candidate list adds nothing, not even the AttributesNode.
		/// </summary>
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode attributesNode = new AttributesNode(this, base.FormDesignerPart);
				// The container is attached to this node first, then filled with one child per
				// candidate.
				base.AddNewChild(attributesNode);
				foreach (AbstractAttribute current in candidateAttributes)
				{
					this.AddAttribute(current, attributesNode, useAttributes);
				}
			}
		}
		/// <summary>
		/// Expects this node's parent to be a BaseGridNode, since parentGrid is used without a null
		/// check. A grid SDT takes precedence over useAttributes.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			SDTVariableNode sDTVariableNode = null;
			VariableNode variableNode = null;
			AttributeNode attributeNode = null;
			BaseGridNode parentGrid = this.Parent as BaseGridNode;
			if (parentGrid.GridSDT != null)
			{
				// With a grid SDT, every candidate becomes an SDT field variable bound to that
				// SDT, whatever its BasedOn kind.
				sDTVariableNode = new SDTVariableNode(atts, atts.FormDesignerPart);
				sDTVariableNode.SDT = parentGrid.GridSDT;
				sDTVariableNode.CandidateInternalName = att.CandidateInternalName;
				sDTVariableNode.Field = att.Field;
				atts.AddNewChild(sDTVariableNode);
			}
			else if (useAttributes)
			{
				// When useAttributes is set, only candidates based on an attribute produce a node.
				// Other candidates are skipped without notice.
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					attributeNode = new AttributeNode(atts, atts.FormDesignerPart);
					attributeNode.CandidateInternalName = att.CandidateInternalName;
					attributeNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					attributeNode.Visible = att.VisibleDefault;
					atts.AddNewChild(attributeNode);
				}
			}
			else
			{
				// Without an SDT or useAttributes, each candidate becomes a variable typed like
				// its source.
				variableNode = new VariableNode(atts, atts.FormDesignerPart);
				variableNode.CandidateInternalName = att.CandidateInternalName;
				variableNode.BasedOn = att.BasedOn;
				variableNode.Visible = att.VisibleDefault;
				// Both load flags can end up true when the grid has a base transaction and a data
				// provider.
				if (parentGrid.BaseTrn != null)
				{
					variableNode.LoadFromAttribute = true;
				}
				if (parentGrid.DataProvider != null)
				{
					variableNode.LoadFromDataProvider = true;
				}
				atts.AddNewChild(variableNode);
			}
		}
		public override int GetHelpPageId()
		{
			return 20120;
		}
		/// <summary>
		/// Explicit implementation so the node can be passed as IContentPageProperties, as
		/// GetDefaultValue and IsVisibleProperty do with this.
		/// </summary>
		FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			get
			{
				return base.FormDesignerPart;
			}
		}
	}
}
