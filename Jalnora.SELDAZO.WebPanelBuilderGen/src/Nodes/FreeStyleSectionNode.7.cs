/*
 * Defines the designer node for a free-style section inside a grid. It exposes paging properties
 * and column counts per screen size, gives their defaults and visibility, lists add commands, and
 * builds child nodes from candidate attributes. Defaults and visibility for the paging properties
 * come from ContentPagePropertiesBasicFunctions. The four size-specific column counts default to
 * Columns and are visible only when the root web form uses the RWD layout generator.
 * InferGridContentFromAttributes creates one AttributesNode and passes each candidate to
 * AddAttribute, which checks the parent grid's SDT, transaction and data provider to pick the kind
 * of child node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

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
	 [NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	 public class FreeStyleSectionNode : BaseDesignerNode , IGetCommands, IContentPageProperties, INodeGetDefaultValue, INodeIsVisibleProperty
	 {
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver()]
		[BaseDesignerNodeDefaultValueResolver()]
		[Description("Rows Per Page")]
		public Int32 Page { get { return GetPropertyValue<Int32>("Page"); } set { SetPropertyValue("Page", value); } }

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver()]
		[BaseDesignerNodeVisibleResolver("Page")]
		public PagingMode PagingMode { get { return GetPropertyValue<PagingMode>("PagingMode"); } set { SetPropertyValue("PagingMode", value); } }

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("PagingMode")]
		[BaseDesignerNodeDefaultValueResolver()]
		public ScrollBar ScrollBar { get { return GetPropertyValue<ScrollBar>("ScrollBar"); } set { SetPropertyValue("ScrollBar", value); } }

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		[BaseDesignerNodeDefaultValueResolver()]
		public String PageOptions { get { return GetPropertyValue<String>("PageOptions"); } set { SetPropertyValue("PageOptions", value); } }

		[NodePropertyDefinition(), Category("Appearance")]
		[DefaultValue(1)]
		public Int32 Columns { get { return GetPropertyValue<Int32>("Columns"); } set { SetPropertyValue("Columns", value); } }

		/// <summary>
		/// Its default comes from GetDefaultValue below: if Columns is 3 and this is unset, it
		/// reads 3.
		/// </summary>
		[NodePropertyDefinition(), Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		public Int32 ColumnsExtraSmall { get { return GetPropertyValue<Int32>("ColumnsExtraSmall"); } set { SetPropertyValue("ColumnsExtraSmall", value); } }

		[NodePropertyDefinition(), Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		public Int32 ColumnsSmall { get { return GetPropertyValue<Int32>("ColumnsSmall"); } set { SetPropertyValue("ColumnsSmall", value); } }

		[NodePropertyDefinition(), Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		public Int32 ColumnsMedium { get { return GetPropertyValue<Int32>("ColumnsMedium"); } set { SetPropertyValue("ColumnsMedium", value); } }

		[NodePropertyDefinition(), Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		public Int32 ColumnsLarge { get { return GetPropertyValue<Int32>("ColumnsLarge"); } set { SetPropertyValue("ColumnsLarge", value); } }

		public BaseGridNode GetParentBaseGridNode()
		{
			// Yields null when the parent is not a BaseGridNode; the `as` cast does not throw.
			return Parent as BaseGridNode;
		}

		#region GetCommands()

		/// <summary>
		/// Commands are produced lazily, one per iteration step, in this fixed order.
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

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ColumnsMedium":
				case "ColumnsSmall":
				case "ColumnsExtraSmall":
				case "ColumnsLarge":
					// The boxed Int32 is never null, so these four names always return true. For
					// example, Columns = 2 gives value 2 and true.
					value = GetPropertyValue<Int32>("Columns");
					break;
				case "Page":
				case "ScrollBar":
				case "PagingMode":
				case "PageOptions":
					// The delegated result is returned directly and skips the null check at the
					// end.
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
				default:
					// Unknown property names end with a null value and a false result.
					value = null;
					break;
			}
			// True only when a non-null value was set by one of the cases above.
			return (value != null) ? true : false;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Page":
				case "ScrollBar":
				case "PagingMode":
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);

				case "ColumnsMedium":
				case "ColumnsSmall":
				case "ColumnsExtraSmall":
				case "ColumnsLarge":
					// Casts the part and its root element. The four column sizes show only when
					// the root web form's generator is RWDLayout.
					return (((this.FormDesignerPart as FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.RWDLayout);

				default:
					// Unlike GetDefaultValue, an unhandled property name throws here instead of
					// returning false.
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// A null or empty list adds nothing, not even an empty AttributesNode.
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				#region create attributes node
				// One AttributesNode is shared by all candidates and is attached to this section
				// before they are added to it.
				AttributesNode atts = new AttributesNode(this, this.FormDesignerPart);
				this.AddNewChild(atts);
				#endregion
				#region create and add attributes
				foreach (var att in candidateAttributes)
				{
					AddAttribute(att, atts, useAttributes);
				}
				#endregion
			}
		}
		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			#region ExistField
			SDTVariableNode sdtVariable;
			// A grid SDT takes precedence. Each attribute then becomes an SDTVariableNode bound to
			// that SDT and field, and useAttributes is not consulted.
			if ((GetParentBaseGridNode() as BaseGridNode).GridSDT != null)
			{
				sdtVariable = new SDTVariableNode(atts, atts.FormDesignerPart);
				sdtVariable.SDT = (GetParentBaseGridNode() as BaseGridNode).GridSDT;
				sdtVariable.CandidateInternalName = att.CandidateInternalName;
				sdtVariable.Field = att.Field;
				atts.AddNewChild(sdtVariable);
				return;
			}
			#endregion
			#region BaseVarNode
			VariableNode varNode;
			if (useAttributes)
			{
				// With useAttributes set, only candidates based on an attribute get a node; other
				// candidates add no child.
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					//Reference Attributes
					AttributeNode attributeNode = new AttributeNode(atts, atts.FormDesignerPart);
					attributeNode.CandidateInternalName = att.CandidateInternalName;
					// The node refers to the knowledge-base object by the key taken from the
					// candidate's BasedOn.
					attributeNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					attributeNode.Visible = att.VisibleDefault;
					atts.AddNewChild(attributeNode);
				}
			}
			else
			{
				// Without useAttributes, each candidate becomes a variable node that copies its
				// BasedOn and default visibility.
				varNode = new VariableNode(atts, atts.FormDesignerPart);
				varNode.CandidateInternalName = att.CandidateInternalName;
				varNode.BasedOn = att.BasedOn;
				varNode.Visible = att.VisibleDefault;
				// The two load flags are set independently, so a grid with both a transaction and
				// a data provider sets both.
				if ((GetParentBaseGridNode() as BaseGridNode).BaseTrn != null)
				{
					varNode.LoadFromAttribute = true;
				}
				if ((GetParentBaseGridNode() as BaseGridNode).DataProvider != null)
				{
					varNode.LoadFromDataProvider = true;
				}
				atts.AddNewChild(varNode);
			}
			#endregion
		}

		/// <summary>
		/// Returns a fixed help page id for this node type.
		/// </summary>
		public override Int32 GetHelpPageId()
		{
			return 20120;
		}

		#region IContentPageProperties Members

		/// <summary>
		/// Explicit interface member that narrows the inherited part to FormDesignerPart; it is
		/// null when the part is of another type.
		/// </summary>
		FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			get { return this.FormDesignerPart as FormDesignerPart; }
		}
		#endregion
	}
}
