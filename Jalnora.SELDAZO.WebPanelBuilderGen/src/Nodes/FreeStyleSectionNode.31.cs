/*
 * Defines a designer node for a free-style grid section. It exposes paging settings and per-device
 * column counts, offers grid-building commands, and fills itself with attribute, variable or SDT
 * children. The paging properties hand their defaults and visibility to
 * ContentPagePropertiesBasicFunctions. The device column counts default to Columns and are shown
 * only for the default web form generator. InferGridContentFromAttributes creates one
 * AttributesNode and passes each candidate to AddAttribute, which inspects the parent BaseGridNode
 * to decide what kind of child to add.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
	public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands, IContentPageProperties, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("Rows Per Page")]
		public int Page
		{
			get => this.GetPropertyValue<int>("Page");
			set => this.SetPropertyValue("Page", value);
		}
		
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Page")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public PagingMode PagingMode
		{
			get => this.GetPropertyValue<PagingMode>("PagingMode");
			set => this.SetPropertyValue("PagingMode", value);
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ScrollBar ScrollBar
		{
			get => this.GetPropertyValue<ScrollBar>("ScrollBar");
			set => this.SetPropertyValue("ScrollBar", value);
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PageOptions
		{
			get => this.GetPropertyValue<string>("PageOptions");
			set => this.SetPropertyValue("PageOptions", value);
		}

		/// <summary>
		/// Defaults to 1 and also serves as the default for each device-size column count, through
		/// GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue(1)]
		public int Columns
		{
			get => this.GetPropertyValue<int>("Columns");
			set => this.SetPropertyValue("Columns", value);
		}

		/// <summary>
		/// Number of columns for extra small devices
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		public int ColumnsExtraSmall
		{
			get => this.GetPropertyValue<int>("ColumnsExtraSmall");
			set => this.SetPropertyValue("ColumnsExtraSmall", value);
		}

		[Category("Appearance")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		public int ColumnsSmall
		{
			get => this.GetPropertyValue<int>("ColumnsSmall");
			set => this.SetPropertyValue("ColumnsSmall", value);
		}

		[Category("Appearance")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		public int ColumnsMedium
		{
			get => this.GetPropertyValue<int>("ColumnsMedium");
			set => this.SetPropertyValue("ColumnsMedium", value);
		}

		[Category("Appearance")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		public int ColumnsLarge
		{
			get => this.GetPropertyValue<int>("ColumnsLarge");
			set => this.SetPropertyValue("ColumnsLarge", value);
		}
		
		/// <summary>
		/// Uses an as-cast, so it returns null when the parent is not a BaseGridNode.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			return this.Parent as BaseGridNode;
		}

		/// <summary>
		/// Lazily yields fresh command instances in this fixed order on every enumeration, so
		/// callers get new objects each time they iterate.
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
		/// The four paging names are resolved by the shared helper. The four device column names
		/// return the current Columns value, so Columns = 3 makes ColumnsSmall default to 3 until
		/// it is set. Any other name returns false with a null value.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "PageOptions":
				case "Page":
				case "PagingMode":
				case "ScrollBar":
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
				case "ColumnsLarge":
				case "ColumnsMedium":
				case "ColumnsSmall":
				case "ColumnsExtraSmall":
					value = this.GetPropertyValue<int>("Columns");
					return true;
			}
			value = null;
			return false;
		}

		/// <summary>
		/// Unlike GetDefaultValue, an unrecognised property name throws a WebPanelDesignerException
		/// carrying the name and this node's path instead of returning false.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "PagingMode":
				case "ScrollBar":
				case "Page":
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
				case "ColumnsMedium":
				case "ColumnsSmall":
				case "ColumnsExtraSmall":
				case "ColumnsLarge":
					// Device column counts are visible only while the root WebFormNode's generator
					// equals the enum's default value.
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum);
			}
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Does nothing for a null or empty list, so no empty AttributesNode is created. Otherwise
		/// a single AttributesNode receives every candidate in list order.
		/// </summary>
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				var attributesNode = new AttributesNode(this, this.FormDesignerPart);
				// The container is attached to this node before any children are added to it.
				this.AddNewChild(attributesNode);

				foreach (var att in candidateAttributes)
				{
					AddAttribute(att, attributesNode, useAttributes);
				}
			}
		}

		/// <summary>
		/// Priority order: a grid SDT wins over everything. Next, when useAttributes is true, only
		/// attribute-based candidates become AttributeNode children. In every other case a
		/// VariableNode is added.
		/// </summary>
		void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			SDTVariableNode sdtNode;
			VariableNode varNode;
			AttributeNode attNode;

			// If available, add SDT
			if ((this.Parent as BaseGridNode).GridSDT != null)
			{
				sdtNode = new SDTVariableNode(atts, atts.FormDesignerPart);
				sdtNode.SDT = (this.Parent as BaseGridNode).GridSDT;
				// The SDT child copies only the candidate's name and field; its visibility is not
				// taken from VisibleDefault.
				sdtNode.CandidateInternalName = att.CandidateInternalName;
				sdtNode.Field = att.Field;
				atts.AddNewChild(sdtNode);
				return;
			}

			if (useAttributes)
			{
				// When useAttributes is true, candidates based on anything other than an attribute
				// add no child at all.
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					attNode = new AttributeNode(atts, atts.FormDesignerPart);
					attNode.CandidateInternalName = att.CandidateInternalName;
					// The candidate's object key is cast to EntityKey to build the knowledge-base
					// reference.
					attNode.Attribute = new KBObjectReference((EntityKey)att.BasedOn.ObjKey);
					attNode.Visible = att.VisibleDefault;
					atts.AddNewChild(attNode);
				}
				return;
			}

			// if not, add variable
			varNode = new VariableNode(atts, atts.FormDesignerPart);
			varNode.CandidateInternalName = att.CandidateInternalName;
			varNode.BasedOn = att.BasedOn;
			varNode.Visible = att.VisibleDefault;
			// The two load flags are set independently, so both are true when the grid has a base
			// transaction and a data provider.
			if ((this.Parent as BaseGridNode).BaseTrn != null)
				varNode.LoadFromAttribute = true;
			if ((this.Parent as BaseGridNode).DataProvider != null)
				varNode.LoadFromDataProvider = true;
			atts.AddNewChild(varNode);
		}

		public override int GetHelpPageId()
		{
			return 20120;
		}

		/// <summary>
		/// The explicit interface member narrows the inherited part with an as-cast and yields null
		/// when it is not a FormDesignerPart.
		/// </summary>
		FormDesignerPart IContentPageProperties.FormDesignerPart => this.FormDesignerPart as FormDesignerPart;
	}
}
