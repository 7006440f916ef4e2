/*
 * A designer node for a free-style section that holds paging settings and per-screen-size column
 * counts in its property bag. It supplies their defaults and visibility through the resolver
 * interfaces. Paging properties are passed to ContentPagePropertiesBasicFunctions, while the four
 * column-size properties default to Columns and show only for Bootstrap forms. It also lists the
 * commands offered on the node and can build an attributes child from candidate attributes,
 * choosing each child's node type from the parent grid's state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Interfaces;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

using LanviRa.Resources;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
	public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands, IContentPageProperties, INodeGetDefaultValue,INodeIsVisibleProperty
	{
		public BaseGridNode GetParentBaseGridNode()
		{
			// Yields null when the parent is not a BaseGridNode.
			return Parent as BaseGridNode;
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
        [Description("Rows Per Page")]
        [BaseDesignerNodeDefaultValueResolver("")]
		public int Page
		{
			// Each property reads and writes the bag entry whose key matches its own name, which
			// is also the name GetDefaultValue and IsVisibleProperty switch on.
			get { return GetPropertyValue<int>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Page")]
        [BaseDesignerNodeDefaultValueResolver("")]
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

		[NodePropertyDefinition]
		[DefaultValue(1)]
		[Category("Appearance")]
		public int Columns
		{
			get { return GetPropertyValue<int>("Columns"); }
			set { SetPropertyValue("Columns", value); }
		}		

		/// <summary>
		/// GetDefaultValue returns the current Columns value as the default here, so with Columns
		/// at 3 this reports 3 until set on its own.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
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
		#region IGetCommands Members

		/// <summary>
		/// An iterator, so new command instances are created on each enumeration and always come
		/// out in this fixed order.
		/// </summary>
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Commands.IBaseDesignerNodeCommand> GetCommands()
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
		/// Returns true only when a default was produced; value is set to null first so unmatched
		/// names report false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "PageOptions":
				case "PagingMode":
				case "ScrollBar":
				case "Page":
					// The paging group returns the helper's own result and the value it wrote.
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					// The boxed int is never null, so the column group always reports true.
					value = GetPropertyValue<int>("Columns");
					break;
			}
			return value != null;
		}
		#endregion
		#region INodeIsVisibleProperty Members
		#region QAInspected
		/// <summary>
		/// Every property tagged with a visibility resolver must be listed here, since any other
		/// name throws.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "PageOptions":
                case "PagingMode":
                case "ScrollBar":
				case "Page":
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
					// The column-size properties are shown only when the root form is generated
					// with Bootstrap.
					return webFormNode.WebFormGenerator == WebFormGenerators_Enum.Bootstrap;
			}
			// The message is formatted with the property name and this node's Path.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}
		#endregion
		#endregion

		#region QAInspected
		/// <summary>
		/// Null or empty input adds nothing, so no empty AttributesNode is created. Otherwise one
		/// AttributesNode is attached first and filled in list order.
		/// </summary>
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode newNode = new AttributesNode(this, FormDesignerPart);
				AddNewChild(newNode);

				foreach (AbstractAttribute candidateAttribute in candidateAttributes)
				{
					AddAttribute(candidateAttribute, newNode, useAttributes);
				}
			}
		}

		/// <summary>
		/// Branches are checked in order, and a grid SDT on the parent wins over useAttributes.
		/// With useAttributes set, only attribute-based candidates produce a child; otherwise a
		/// variable node is always added. Every branch reads Parent as a BaseGridNode.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			if ((Parent as BaseGridNode).GridSDT != null)
			{
				SDTVariableNode sdtvarNode = new SDTVariableNode(atts, atts.FormDesignerPart);
				// The SDT variable takes the grid's SDT and the candidate's field; the candidate's
				// visibility default is not applied on this path.
				sdtvarNode.SDT = (Parent as BaseGridNode).GridSDT;
				sdtvarNode.CandidateInternalName = att.CandidateInternalName;
				sdtvarNode.Field = att.Field;
				atts.AddNewChild(sdtvarNode);
			}
			else if (useAttributes)
			{
				// Candidates based on anything other than an attribute are skipped without a node.
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					AttributeNode attNode = new AttributeNode(atts, atts.FormDesignerPart);
					attNode.CandidateInternalName = att.CandidateInternalName;
					// The attribute is referenced by the key taken from the candidate's BasedOn.
					attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					attNode.Visible = att.VisibleDefault;
					atts.AddNewChild(attNode);
				}
			}
			else
			{
				VariableNode varNode = new VariableNode(atts, atts.FormDesignerPart);
				varNode.CandidateInternalName = att.CandidateInternalName;
				varNode.BasedOn = att.BasedOn;
				varNode.Visible = att.VisibleDefault;
				// Both load flags can end up true when the parent grid has a transaction and a
				// data provider.
				if ((Parent as BaseGridNode).BaseTrn != null)
				{
					varNode.LoadFromAttribute = true;
				}
				if ((Parent as BaseGridNode).DataProvider != null) 
				{
					varNode.LoadFromDataProvider = true;
				}
				atts.AddNewChild(varNode);
			}
		}
		#endregion
		public override int GetHelpPageId()
		{
			// Fixed help page identifier for this node type.
			return 20120;
		}	

		#region IContentPageProperties Members

		/// <summary>
		/// Explicit interface member that exposes the inherited FormDesignerPart to
		/// IContentPageProperties callers.
		/// </summary>
		FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			get { return FormDesignerPart; }
		}
		#endregion
	}
}
