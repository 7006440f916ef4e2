/*
 * Defines the designer node for a grid's free-style section, with paging properties and a column
 * count for each screen size. Defaults and visibility for the paging properties are handed to
 * ContentPagePropertiesBasicFunctions. The four size-specific column counts default to the current
 * Columns value and are shown only when the root web form uses the SD generator.
 * InferGridContentFromAttributes adds one AttributesNode child and fills it through AddAttribute,
 * which reads the parent grid's SDT, transaction and data provider to choose the kind of child
 * node. That step requires the Parent to be a BaseGridNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Common.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Common;
using Jalnora.Genexus.Common.Parts.SDPanel;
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
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
	public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands, IContentPageProperties, INodeGetDefaultValue, INodeIsVisibleProperty
	{
        [NodePropertyDefinition]
        [System.ComponentModel.Description("Rows Per Page")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("")]
        public int Page
        {
            // The value lives in the node's property bag under the same name as the property, as
            // it does for every property below.
            get { return GetPropertyValue<Int32>("Page"); }
            set { SetPropertyValue("Page", value); }
        }
 
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("Page")]
        public PagingMode PagingMode
        {
            get { return GetPropertyValue<PagingMode>("PagingMode"); }
            set { SetPropertyValue("PagingMode", value); }
        }
 
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("PagingMode")]
        [NodePropertyDefinition]
        public ScrollBar ScrollBar
        {
            get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
            set { SetPropertyValue("ScrollBar", value); }
        }
 
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("Page:PagingMode")]
        public string PageOptions
        {
            get { return GetPropertyValue<String>("PageOptions"); }
            set { SetPropertyValue("PageOptions", value); }
        }	
		#region Settable properties

		[NodePropertyDefinition]
        [DefaultValue(1)]
        [Category("Appearance")]
		public Int32 Columns
		{
			get { return GetPropertyValue<Int32>("Columns");   }
			set { SetPropertyValue("Columns", value); }
		}

		/// <summary>
		/// The default comes from Columns through GetDefaultValue, so with Columns set to 3 this
		/// reports 3 until it is given its own value; ColumnsSmall, ColumnsMedium and ColumnsLarge
		/// follow the same rule.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Int32 ColumnsExtraSmall
		{
			get { return GetPropertyValue<Int32>("ColumnsExtraSmall");}
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Appearance")]
		public Int32 ColumnsSmall
		{
			get { return GetPropertyValue<Int32>("ColumnsSmall");}
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		public Int32 ColumnsMedium
		{
			get { return GetPropertyValue<Int32>("ColumnsMedium");}
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		public Int32 ColumnsLarge
		{
			get { return GetPropertyValue<Int32>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}
		#endregion

		#region Private methods

		/// <summary>
		/// Returns null when the parent is not a BaseGridNode, whereas AddAttribute casts Parent
		/// directly and would throw in that case.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			return Parent as BaseGridNode;
		}

		
		#region IGetCommands Members

		/// <summary>
		/// Iterator method, so each enumeration builds new command instances lazily, in this fixed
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

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Names not handled by the switch leave value null, so the method returns false for
			// them.
			value = null;
			switch (propertyName)
			{
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					// The boxed Int32 is never null, so the four column properties always report a
					// default, even when Columns is 0.
					value = GetPropertyValue<Int32>("Columns");
					break;
					case "PagingMode":
	                case "Page":				
				case "PageOptions":
				case "ScrollBar":				
					// For paging properties the helper's result and out value are passed through
					// unchanged.
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
			}
			return value != null;
		}
		#endregion
		#region INodeIsVisibleProperty Members

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Page":
				case "PageOptions":
				case "ScrollBar":
				case "PagingMode":					
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					// The cast with as yields null if the root element is not a WebFormNode, so
					// this line depends on the root being a WebFormNode.
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SD;
                default:
                    // Any property name not listed above throws, so a new property whose
                    // visibility is resolved here must be added to this switch.
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));					
			}
		}
		#endregion
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// A null or empty list creates nothing, not even the AttributesNode container.
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode abn = new AttributesNode(this, FormDesignerPart);
				// The container is attached before it is filled, so each child is added to a node
				// that is already in the tree.
				AddNewChild(abn);
				foreach (AbstractAttribute att in candidateAttributes)
				{
					AddAttribute(att, abn, useAttributes);
				}
			}
		}

		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			// A grid SDT takes precedence over useAttributes: every candidate then becomes an SDT
			// variable bound to that SDT and the candidate's Field, and the flag is ignored.
			if (((BaseGridNode)Parent).GridSDT != null)
			{
				SDTVariableNode sdtVariable = new SDTVariableNode(atts, (FormDesignerPart)atts.FormDesignerPart);
				sdtVariable.SDT = ((BaseGridNode)Parent).GridSDT;
				sdtVariable.CandidateInternalName = att.CandidateInternalName;
				sdtVariable.Field = att.Field;
				atts.AddNewChild(sdtVariable);
				return;
			}
			if (useAttributes)
			{
				// With useAttributes set, only database-based candidates produce a node, and all
				// others are skipped without notice.
				if (att.BasedOn.BasedOn == BasedOnType.Database)
				{
					AttributeNode att1 = new AttributeNode(atts, (FormDesignerPart)atts.FormDesignerPart);
					att1.CandidateInternalName = att.CandidateInternalName;
					// The attribute is referenced by the object key of its BasedOn.
					att1.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					att1.Visible = att.VisibleDefault;
					atts.AddNewChild(att1);
				}
			}
			else
			{
				// Without attributes, each candidate becomes a variable that keeps its BasedOn, so
				// every candidate produces a node.
				VariableNode var = new VariableNode(atts, (FormDesignerPart)atts.FormDesignerPart);
				var.CandidateInternalName = att.CandidateInternalName;
				var.BasedOn = att.BasedOn;
				var.Visible = att.VisibleDefault;

				// Both load flags can be true if the grid has both a transaction and a data
				// provider.
				if (((BaseGridNode)Parent).BaseTrn != null)
					var.LoadFromAttribute = true;

				if (((BaseGridNode)Parent).DataProvider != null)
					var.LoadFromDataProvider = true;

				atts.AddNewChild(var);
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
    /// Explicit interface implementation, so FormDesignerPart is returned from the node when
    /// reached through IContentPageProperties.
    /// </summary>
    FormDesignerPart IContentPageProperties.FormDesignerPart
    {
        get { return this.FormDesignerPart; }
    }

    #endregion
	}
}
