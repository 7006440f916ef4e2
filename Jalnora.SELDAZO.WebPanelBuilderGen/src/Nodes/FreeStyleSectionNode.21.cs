/*
 * Defines a designer node for a free-style grid section whose paging and column settings live in
 * the node's property bag, read and written through GetPropertyValue and SetPropertyValue. The
 * designer asks GetDefaultValue and IsVisibleProperty about each of these settings: the four
 * paging settings are passed to ContentPagePropertiesBasicFunctions, and the four size-specific
 * column counts are answered here. InferGridContentFromAttributes fills the section with an
 * attributes child built from candidate attributes. The kind of node each candidate becomes
 * depends on the parent grid's SDT, transaction and data provider.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands, IContentPageProperties,
		INodeGetDefaultValue, INodeIsVisibleProperty
	{
		/// <summary>
		/// The default and visibility of Page are answered by the "Page" cases in GetDefaultValue
		/// and IsVisibleProperty, which pass them to ContentPagePropertiesBasicFunctions.
		/// </summary>
		[BaseDesignerNodeVisibleResolverAttribute("")]
		[Description("Rows Per Page")]
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		[NodePropertyDefinitionAttribute()]
		public int Page
		{
			get
			{
				return GetPropertyValue<int>("Page");
			}
			set
			{
				this.SetPropertyValue("Page", value);
			}
		}

		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		[BaseDesignerNodeVisibleResolverAttribute("Page")]
		[NodePropertyDefinitionAttribute()]
		public PagingMode PagingMode
		{
			get
			{
				return GetPropertyValue<PagingMode>("PagingMode");
			}
			set
			{
				this.SetPropertyValue("PagingMode", value);
			}
		}

		[NodePropertyDefinitionAttribute()]
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		[BaseDesignerNodeVisibleResolverAttribute("PagingMode")]
		public ScrollBar ScrollBar
		{
			get
			{
				return GetPropertyValue<ScrollBar>("ScrollBar");
			}
			set
			{
				this.SetPropertyValue("ScrollBar", value);
			}
		}

		[NodePropertyDefinitionAttribute()]
		[BaseDesignerNodeVisibleResolverAttribute("Page:PagingMode")]
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		public string PageOptions
		{
			get
			{
				return GetPropertyValue<string>("PageOptions");
			}
			set
			{
				this.SetPropertyValue("PageOptions", value);
			}
		}

		/// <summary>
		/// Columns defaults to 1 and is the source for the defaults of the four size-specific
		/// column counts below.
		/// </summary>
		[NodePropertyDefinitionAttribute()]
		[DefaultValueAttribute(1)]
		[CategoryAttribute("Appearance")]
		public int Columns
		{
			get { return GetPropertyValue<int>("Columns"); }
			set { this.SetPropertyValue("Columns", value); }
		}

		/// <summary>
		/// Its default is copied from Columns in GetDefaultValue, and IsVisibleProperty shows it
		/// only when the root form's generator is Ipad. The same holds for the three sibling column
		/// properties.
		/// </summary>
		[CategoryAttribute("Appearance")]
		[NodePropertyDefinitionAttribute()]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolverAttribute("Columns")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { this.SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[BaseDesignerNodeDefaultValueResolverAttribute("Columns")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[NodePropertyDefinitionAttribute()]
		[CategoryAttribute("Appearance")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { this.SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinitionAttribute()]
		[CategoryAttribute("Appearance")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolverAttribute("Columns")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { this.SetPropertyValue("ColumnsMedium", value); }
		}

		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolverAttribute("Columns")]
		[CategoryAttribute("Appearance")]
		[NodePropertyDefinitionAttribute()]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { this.SetPropertyValue("ColumnsLarge", value); }
		}

		/// <summary>
		/// Returns null when the parent is missing or is not a BaseGridNode.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			return Parent as BaseGridNode;
		}

		/// <summary>
		/// The iterator yields the commands lazily in this fixed order and creates new command
		/// instances on every enumeration.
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
		}

		/// <summary>
		/// Returns true only when a non-null value was produced, so unlisted property names give
		/// false with a null value. A column case boxes an int, so it always succeeds; for example,
		/// with Columns at 3, ColumnsSmall defaults to 3.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Page":
				case "PagingMode":
				case "PageOptions":
				case "ScrollBar":
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					value = this.GetPropertyValue<int>("Columns");
					break;
			}
			return (value != null);
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				// All four size-specific column counts share one rule: visible only for the Ipad
				// form generator.
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Ipad;
				case "Page":
				case "PagingMode":
				case "PageOptions":
				case "ScrollBar":
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
			}
			// Any property name outside the eight handled above throws, and the message carries
			// the name and this node's Path.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Does nothing for a null or empty list. Otherwise it adds one AttributesNode child to
		/// this section first and then fills it with one node per candidate.
		/// </summary>
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode atts = new AttributesNode(this, this.FormDesignerPart);
				this.AddNewChild(atts);
				foreach (AbstractAttribute att in candidateAttributes)
				{
					AddAttribute(att, atts, useAttributes);
				}
			}
		}

		/// <summary>
		/// Chooses the child kind in priority order. If the parent grid has an SDT, an SDT variable
		/// node is made even when useAttributes is true. If not and useAttributes is false, a plain
		/// variable node is made. Otherwise only candidates based on an attribute become attribute
		/// nodes, and the rest are skipped. The code expects Parent to be a BaseGridNode.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			if ((Parent as BaseGridNode).GridSDT != null)
			{
				SDTVariableNode sdtNode = new SDTVariableNode(atts, atts.FormDesignerPart);
				sdtNode.SDT = (Parent as BaseGridNode).GridSDT;
				sdtNode.CandidateInternalName = att.CandidateInternalName;
				sdtNode.Field = att.Field;
				atts.AddNewChild(sdtNode);
			}
			else if (!useAttributes)
			{
				VariableNode varNode = new VariableNode(atts, atts.FormDesignerPart);
				varNode.CandidateInternalName = att.CandidateInternalName;
				varNode.BasedOn = att.BasedOn;
				varNode.Visible = att.VisibleDefault;
				// Both load flags end up set when the parent grid has both a transaction and a
				// data provider.
				if ((Parent as BaseGridNode).BaseTrn != null)
					varNode.LoadFromAttribute = true;
				if ((Parent as BaseGridNode).DataProvider != null)
					varNode.LoadFromDataProvider = true;
				atts.AddNewChild(varNode);
			}
			else if (att.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				AttributeNode attNode = new AttributeNode(atts, atts.FormDesignerPart);
				attNode.CandidateInternalName = att.CandidateInternalName;
				// The attribute reference is built from the key of the candidate's BasedOn object.
				attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
				attNode.Visible = att.VisibleDefault;
				atts.AddNewChild(attNode);
			}
		}

		public override int GetHelpPageId()
		{
			return 20120;
		}

		/// <summary>
		/// The explicit interface implementation exposes the inherited FormDesignerPart to
		/// IContentPageProperties callers.
		/// </summary>
		FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			get { return this.FormDesignerPart; }
		}

	}

}
