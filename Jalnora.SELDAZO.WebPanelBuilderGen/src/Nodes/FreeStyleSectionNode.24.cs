/*
 * Designer node for a free-style grid section. It exposes paging settings (Page, PagingMode,
 * ScrollBar, PageOptions) and per-screen-size column counts, all stored in the node's property
 * bag. GetDefaultValue and IsVisibleProperty resolve defaults and visibility for these keys:
 * paging keys go to ContentPagePropertiesBasicFunctions, and the size-specific column counts fall
 * back to Columns. InferGridContentFromAttributes builds one AttributesNode child and fills it
 * through AddAttribute. AddAttribute reads the parent BaseGridNode to pick which kind of child
 * node to create.
 */
using System;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Types;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
	public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands, IContentPageProperties, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		#region Property definition

		/// <summary>
		/// Stored under the key "Page". GetDefaultValue and IsVisibleProperty below handle this key
		/// by delegating to ContentPagePropertiesBasicFunctions, as they do for PagingMode,
		/// ScrollBar and PageOptions.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Rows Per Page")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("")]
		public int Page
		{
			get { return (this.GetPropertyValue<int>("Page")); }
			set { this.SetPropertyValue("Page", value); }
		}

		/// <summary>
		/// Specifies the type of paging mode used to separate the content of the grid on multiple pages. 
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Page")]
		public PagingMode PagingMode
		{
			get { return (this.GetPropertyValue<PagingMode>("PagingMode")); }
			set { this.SetPropertyValue("PagingMode", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("PagingMode")]
		public ScrollBar ScrollBar
		{
			get { return (this.GetPropertyValue<ScrollBar>("ScrollBar")); }
			set { this.SetPropertyValue("ScrollBar", value); }
		}


		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		public string PageOptions
		{
			get { return (this.GetPropertyValue<string>("PageOptions")); }
			set { this.SetPropertyValue("PageOptions", value); }
		}


		/// <summary>
		/// Base column count, defaulting to 1. The four size-specific counts below take it as their
		/// default, so with Columns at 3 an unset ColumnsSmall also reads as 3.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(1)]
		public int Columns
		{
			get { return (this.GetPropertyValue<int>("Columns")); }
			set { this.SetPropertyValue("Columns", value); }
		}


		/// <summary>
		/// One of four size-specific counts. IsVisibleProperty shows them only when the root form's
		/// generator is the enum's default value.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsExtraSmall
		{
			get { return (this.GetPropertyValue<int>("ColumnsExtraSmall")); }
			set { this.SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsSmall
		{
			get { return (this.GetPropertyValue<int>("ColumnsSmall")); }
			set { this.SetPropertyValue("ColumnsSmall", value); }
		}


		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsMedium
		{
			get { return (this.GetPropertyValue<int>("ColumnsMedium")); }
			set { this.SetPropertyValue("ColumnsMedium", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int ColumnsLarge
		{
			get { return (this.GetPropertyValue<int>("ColumnsLarge")); }
			set { this.SetPropertyValue("ColumnsLarge", value); }
		}



		#endregion

		/// <summary>
		/// Gives null when the parent is absent or not a BaseGridNode, because of the "as" cast.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			return Parent as BaseGridNode;
		}


		/// <summary>
		/// Lazily yields eight fresh command instances in a fixed order. Each enumeration creates
		/// new objects.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new Commands.CommandAddGridFromTransaction();
			yield return new Commands.CommandAddGridFromDataProvider();
			yield return new Commands.CommandAddGridFromSDT();
			yield return new Commands.CommandAddAttributesFromTransaction();
			yield return new Commands.CommandAddAttributesFromDataProvider();
			yield return new Commands.CommandAddAttributesFromSDT();
			yield return new Commands.CommandAddSDT();
			yield return new Commands.CommandAddMultipleSelection();
		}


		/// <summary>
		/// Returns true only when a default was produced. Column keys always yield a boxed int, so
		/// they return true; for example, Columns at 2 gives ColumnsMedium a default of 2. Paging
		/// keys return whatever ContentPagePropertiesBasicFunctions reports. Any other name sets
		/// value to null and returns false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					value = this.GetPropertyValue<int>("Columns");
					break;
				case "Page":
				case "PagingMode":
				case "PageOptions":
				case "ScrollBar":
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
				default:
					value = null;
					break;
			}

			return (value != null);
		}

        /// <summary>
        /// Any name not listed throws WebPanelDesignerException with the name and this node's Path.
        /// A new property whose visibility must be resolved therefore needs a case here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Page":
                case "PagingMode":
                case "PageOptions":
                case "ScrollBar":
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum);
            }
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
        }

		/// <summary>
		/// A null or empty list adds nothing, not even an empty AttributesNode. Otherwise one
		/// AttributesNode is added first, then each candidate is processed in list order.
		/// </summary>
		internal void InferGridContentFromAttributes(List<ObjectDesigner.AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode atts = new AttributesNode(this, this.FormDesignerPart);
				base.AddNewChild(atts);

				foreach (ObjectDesigner.AbstractAttribute candidateAttribute in candidateAttributes)
				{
					AddAttribute(candidateAttribute, atts, useAttributes);
				}
			}
		}

		/// <summary>
		/// Three branches. If the parent grid has a GridSDT, an SDT variable node bound to that SDT
		/// is added, whatever useAttributes says. Else, if useAttributes is set, only candidates
		/// based on BasedOnType.Attribute produce an AttributeNode, and all others add nothing.
		/// Otherwise a VariableNode copies the candidate's BasedOn and default visibility.
		/// </summary>
		private void AddAttribute(ObjectDesigner.AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			if ((this.GetParentBaseGridNode() as BaseGridNode).GridSDT != null)
			{
				SDTVariableNode sdtvar = new SDTVariableNode (atts, atts.FormDesignerPart);
				sdtvar.SDT = (this.GetParentBaseGridNode() as BaseGridNode).GridSDT;
				sdtvar.CandidateInternalName = att.CandidateInternalName;
				sdtvar.Field = att.Field;
				atts.AddNewChild(sdtvar);
			}
			else if (useAttributes)
			{
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					AttributeNode attNode = new AttributeNode(atts, atts.FormDesignerPart);
					attNode.CandidateInternalName = att.CandidateInternalName;
					attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					attNode.Visible = att.VisibleDefault;
					atts.AddNewChild(attNode);
				}
			}
			else
			{
				VariableNode var = new VariableNode(atts, atts.FormDesignerPart);
				var.CandidateInternalName = att.CandidateInternalName;
				var.BasedOn = att.BasedOn;
				var.Visible = att.VisibleDefault;
				// These two flags are set independently, so a grid with both a base transaction
				// and a data provider gets both set.
				if ((this.GetParentBaseGridNode() as BaseGridNode).BaseTrn != null)
				{
					var.LoadFromAttribute = true;
				}
				if ((this.GetParentBaseGridNode() as BaseGridNode).DataProvider != null)
				{
					var.LoadFromDataProvider = true;
				}
				atts.AddNewChild(var);
			}
		}

		#region IContentPageProperties Members

		/// <summary>
		/// Explicit interface member that returns the base class's FormDesignerPart.
		/// </summary>
		ObjectDesigner.FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			get { return this.FormDesignerPart; }
		}

		#endregion

        /// <summary>
        /// Fixed help page identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20120;
        }

	}
}
