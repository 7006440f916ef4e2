/*
 * Models a free-style section in the web panel designer, with settings for paging, scroll bars and
 * columns per screen size. Each property is read and written through GetPropertyValue and
 * SetPropertyValue. GetDefaultValue and IsVisibleProperty pass the paging properties to
 * ContentPagePropertiesBasicFunctions and work out the column properties here. GetCommands lists
 * the add actions offered on the node. InferGridContentFromAttributes adds an AttributesNode child
 * and fills it through AddAttribute, which picks each child's node type from the parent
 * BaseGridNode's GridSDT, BaseTrn and DataProvider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;


using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition(
		nodeID: "FreeStyleSection", canDisplayNode: false,
		imageResource: "LanviRa.Resources.Icons, Layout", iconResourceType: typeof(Icons), InternalNameVisible = false
		)]
	public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands, IContentPageProperties, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		[ BaseDesignerNodeVisibleResolver( "" ), Description( "Rows Per Page" ), BaseDesignerNodeDefaultValueResolver( "" ), NodePropertyDefinition]
		public int Page
		{
			get { return GetPropertyValue<int>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		[ BaseDesignerNodeDefaultValueResolver( "" ), BaseDesignerNodeVisibleResolver( "Page" ), NodePropertyDefinition]
		public PagingMode PagingMode
		{
			get { return GetPropertyValue<PagingMode>("PagingMode"); }
			set { SetPropertyValue( "PagingMode", value ); }
		}


		[
		NodePropertyDefinition,
		BaseDesignerNodeDefaultValueResolver(""),
		BaseDesignerNodeVisibleResolver("PagingMode")]
		public ScrollBar ScrollBar
		{
			get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
			set { SetPropertyValue("ScrollBar", value); }
		}

		[
		NodePropertyDefinition,
		BaseDesignerNodeVisibleResolver("Page:PagingMode"),
		BaseDesignerNodeDefaultValueResolver("")]
		public string PageOptions
		{
			get { return GetPropertyValue<string>("PageOptions"); }
			set { SetPropertyValue("PageOptions", value); }
		}


		/// <summary>
		/// Base column count, defaulting to 1. The four size-specific column properties copy its
		/// current value when they have none of their own.
		/// </summary>
		[NodePropertyDefinition, DefaultValue(1), Category("Appearance")]
		public int Columns
		{
			get { return GetPropertyValue<int>("Columns"); }
			set { SetPropertyValue("Columns", value); }
		}

		/// <summary>
		/// For example, with Columns set to 3 and this property unset, GetDefaultValue yields 3. It
		/// is shown only when the root form uses the Responsive generator.
		/// </summary>
		[NodePropertyDefinition, Category("Appearance"),
			BaseDesignerNodeVisibleResolver("OnParentChange"),
			BaseDesignerNodeDefaultValueResolver("Columns")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[NodePropertyDefinition, Category("Appearance"),
			BaseDesignerNodeDefaultValueResolver("Columns"),
			BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinition, Category("Appearance"),
			BaseDesignerNodeVisibleResolver("OnParentChange"),
			BaseDesignerNodeDefaultValueResolver("Columns")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[NodePropertyDefinition, Category("Appearance"),
			BaseDesignerNodeVisibleResolver("OnParentChange"),
			BaseDesignerNodeDefaultValueResolver("Columns")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}


		#region IGetCommands Members

		/// <summary>
		/// Returns null when the parent is not a BaseGridNode.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			return Parent as BaseGridNode;
		}

		/// <summary>
		/// Each enumeration lazily creates new command instances, always the same eight in this
		/// order.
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

		#endregion

		#region INodeGetDefaultValue Members

		/// <summary>
		/// The result tells whether a default was found. For the column properties the boxed
		/// Columns value is never null, so they return true. Names not listed give null and false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "PagingMode":
				case "Page":
				case "ScrollBar":
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);

				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					value = GetPropertyValue<int>("Columns");
					break;


				default:
					value = null;
					break;
			}

			return (value != null);
		}

		#endregion

		#region INodeIsVisibleProperty Members

		/// <summary>
		/// Every property using a visibility resolver needs a case here. Any other name throws
		/// WebPanelDesignerException carrying the name and this node's path.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "PageOptions":
				case "PagingMode":
				case "Page":
				case "ScrollBar":
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);

				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					// Takes the root element of the designer part as a WebFormNode and compares
					// its generator with Responsive.
					return (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;

			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		#endregion

		/// <summary>
		/// A null or empty list adds nothing. Otherwise one new AttributesNode is added, then one
		/// child per attribute in list order. Each call adds a separate AttributesNode.
		/// </summary>
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{

			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode anode = new AttributesNode(this, base.FormDesignerPart);
				AddNewChild(anode);
				foreach (AbstractAttribute att in candidateAttributes)
				{
					AddAttribute(att, anode, useAttributes);
				}
			}
		}

		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			// A grid SDT on the parent takes precedence over useAttributes, so every attribute
			// becomes an SDT variable bound to that SDT. Parent must be a BaseGridNode here.
			if ((Parent as BaseGridNode).GridSDT != null)
			{
				SDTVariableNode sdtVarNode = new SDTVariableNode(atts, (FormDesignerPart)atts.FormDesignerPart);
				sdtVarNode.SDT = (Parent as BaseGridNode).GridSDT;
				sdtVarNode.CandidateInternalName = att.CandidateInternalName;
				sdtVarNode.Field = att.Field;
				atts.AddNewChild(sdtVarNode);
			}
			else if (useAttributes)
			{
				// When useAttributes is set, attributes not based on a real attribute are skipped
				// entirely rather than becoming variables.
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					AttributeNode an = new AttributeNode(atts, (FormDesignerPart)atts.FormDesignerPart);
					an.CandidateInternalName = att.CandidateInternalName;
					an.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					an.Visible = att.VisibleDefault;
					atts.AddNewChild(an);
				}
			}
			else
			{
				// Variables keep the attribute's BasedOn and default visibility. Load flags follow
				// the parent's transaction and data provider, and both can be set together.
				VariableNode node = new VariableNode(atts, (FormDesignerPart)atts.FormDesignerPart);
				node.CandidateInternalName = att.CandidateInternalName;
				node.BasedOn = att.BasedOn;
				node.Visible = att.VisibleDefault;
				if ((Parent as BaseGridNode).BaseTrn != null)
				{
					node.LoadFromAttribute = true;
				}
				if ((Parent as BaseGridNode).DataProvider != null)
				{
					node.LoadFromDataProvider = true;
				}
				atts.AddNewChild(node);
			}
		}

		#region IHelpTopic Members

		public override int GetHelpPageId()
		{
			return 20120;
		}

		#endregion


		#region IContentPageProperties Members

		/// <summary>
		/// Explicit interface member that exposes the base designer part cast to FormDesignerPart.
		/// </summary>
		FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			get { return (FormDesignerPart)base.FormDesignerPart; }
		}

		#endregion
	}
}
