/*
 * Designer node for a free-style section of a web panel, holding paging settings and
 * per-breakpoint column counts in its property bag. Defaults and visibility for the four paging
 * properties are handed to ContentPagePropertiesBasicFunctions. The four breakpoint column counts
 * default to Columns and are shown only when the root web form's generator is the enum's default
 * value. The node offers commands to add grids and attributes. InferGridContentFromAttributes
 * fills a new AttributesNode child, and the kind of each entry depends on the parent BaseGridNode
 * and the useAttributes flag.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.WebFormBuilderCommon;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]

    public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands, IContentPageProperties, INodeGetDefaultValue, INodeIsVisibleProperty
    {        
		#region node properties
		/// <summary>
		/// Stored under the key "Page". Its default and visibility are resolved in GetDefaultValue
		/// and IsVisibleProperty, which route this key and the next three to
		/// ContentPagePropertiesBasicFunctions.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Rows Per Page")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("")]
		public int Page
		{			get { return GetPropertyValue<int>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Page")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public PagingMode PagingMode
		{			get { return GetPropertyValue<PagingMode>("PagingMode"); }
			set { SetPropertyValue("PagingMode", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ScrollBar ScrollBar
		{			get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
			set { SetPropertyValue("ScrollBar", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PageOptions
		{			get { return GetPropertyValue<string>("PageOptions"); }
			set { SetPropertyValue("PageOptions", value); }
		}

		/// <summary>
		/// Columns is the only column property with a fixed default (1) instead of a resolver. The
		/// four breakpoint counts below fall back to its current value.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(1)]
		public int Columns
		{			get { return GetPropertyValue<int>("Columns"); }
			set { SetPropertyValue("Columns", value); }
		}

		/// <summary>
		/// Default comes from GetDefaultValue, which copies Columns. For example, with Columns set
		/// to 3 this reads as 3 until it is set on its own. The same holds for the Small, Medium
		/// and Large counts.
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsExtraSmall
		{			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public int ColumnsSmall
		{			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsMedium
		{			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsLarge
		{			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}
		#endregion

		/// <summary>
		/// Explicit interface implementation, so the interface returns the same FormDesignerPart
		/// the base node holds.
		/// </summary>
		FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			get { return this.FormDesignerPart; }
		}

		/// <summary>
		/// Returns null when the parent is not a BaseGridNode. AddAttribute dereferences this
		/// result without a check, so it needs a BaseGridNode parent.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
        {
			return this.Parent as BaseGridNode;
		}

		/// <summary>
		/// An iterator, so each enumeration creates new command instances in this fixed order.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
#pragma warning disable
				yield return new CommandAddGridFromTransaction();
				yield return new CommandAddGridFromDataProvider();				yield return new CommandAddGridFromSDT();
				yield return new CommandAddAttributesFromTransaction();				yield return new CommandAddAttributesFromDataProvider();
				yield return new CommandAddAttributesFromSDT();				yield return new CommandAddSDT();
				yield return new CommandAddMultipleSelection();
			#pragma warning restore

		}

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Starts as null so that a name not listed below ends with a false result.
            value = null;
            switch (propertyName)
            {
				case "Page":
				case "PagingMode":
				case "ScrollBar":
				case "PageOptions":
					// Paging defaults return the helper's own success flag directly.
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					// A boxed int is never null, so these four names always report a default equal
					// to the current Columns value.
					value = GetPropertyValue<int>("Columns");break;
            }
			return value!=null;
		}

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
					// Casts the root element to WebFormNode, which throws if the root is of
					// another type. The result is true only when WebFormGenerator equals the
					// enum's default (zero) value.
					return ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == default(WebFormGenerators_Enum);
			}

			// Any property name not handled above throws. A property given a visible resolver must
			// therefore also be listed in this switch.
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// A null or empty list adds nothing, not even an empty AttributesNode.
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode atts = new AttributesNode(this, base.FormDesignerPart);
				// The container is attached to this node before its entries are added to it.
				base.AddNewChild(atts);
				foreach (AbstractAttribute att in candidateAttributes)
					AddAttribute(att, atts, useAttributes);
			}
		}

		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			SDTVariableNode sDTVariable;
			VariableNode var;
			AttributeNode attribute;

			// A grid built from an SDT takes precedence: every attribute becomes an SDT variable
			// on that SDT, and useAttributes is ignored.
			if (GetParentBaseGridNode().GridSDT != null) //Alows to add sdt attribute if grid comes from sdt
			{
				sDTVariable = new SDTVariableNode(atts, atts.FormDesignerPart);
				sDTVariable.SDT = GetParentBaseGridNode().GridSDT;
				sDTVariable.CandidateInternalName = att.CandidateInternalName;
				sDTVariable.Field = att.Field;
				atts.AddNewChild(sDTVariable);
			}
			else if (useAttributes) // Attributes are direct
			{
				// When useAttributes is set, entries not based on an attribute are skipped without
				// any node being added.
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					attribute = new AttributeNode(atts, atts.FormDesignerPart);
					attribute.CandidateInternalName = att.CandidateInternalName;
					attribute.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					attribute.Visible = att.VisibleDefault;
					atts.AddNewChild(attribute);
				}
			}
			else
			{
				// Otherwise each entry becomes a variable with the same base and visibility.
				var = new VariableNode(atts, atts.FormDesignerPart);
				var.CandidateInternalName = att.CandidateInternalName;
				var.BasedOn = att.BasedOn;
				var.Visible = att.VisibleDefault;
				// Both load flags are set when the parent grid has both a base transaction and a
				// data provider.
				if (GetParentBaseGridNode().BaseTrn != null)
				{
					var.LoadFromAttribute = true;
				}
				if (GetParentBaseGridNode().DataProvider != null)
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
	}
}
