/*
 * Models a free-style section node in a web panel designer tree. It offers commands for adding
 * grids, attributes and SDT content, and exposes paging and column properties whose visibility and
 * defaults are settled by IsVisibleProperty and GetDefaultValue. The paging properties are
 * delegated to ContentPagePropertiesBasicFunctions, and the four per-size column properties fall
 * back to Columns. InferGridContentFromAttributes adds one AttributesNode under this node, then
 * AddAttribute adds a child for each candidate attribute, choosing its kind from the parent grid's
 * settings.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands, IContentPageProperties, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		/// <summary>
		/// Commands are yielded lazily in this fixed order, and each enumeration creates new
		/// command instances.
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
		/// Exposes the inherited FormDesignerPart through the interface without adding another
		/// public member.
		/// </summary>
		FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			get { return this.FormDesignerPart; }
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
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
				case "ColumnsExtraSmall":
					// The column-size properties are visible only while the root WebFormNode's
					// generator equals the enum's default value.
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum);
				default:
					// Unlike GetDefaultValue, an unlisted property name here is an error rather
					// than a false result.
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Page":
				case "PagingMode":
				case "ScrollBar":
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
				// Each size takes the current Columns value as its default; for example, with
				// Columns set to 3, ColumnsSmall reports 3 until it is set itself.
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					value = GetPropertyValue<int>("Columns");
					return true;
				default:
					// Unlisted names yield a null value, so the final check returns false.
					value = null;
					break;
			}
			return (value != null);
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Rows Per Page")]
		public int Page
		{
			get { return GetPropertyValue<int>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		[BaseDesignerNodeVisibleResolver("Page")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public PagingMode PagingMode
		{
			get { return GetPropertyValue<PagingMode>("PagingMode"); }
			set { SetPropertyValue("PagingMode", value); }
		}


		[BaseDesignerNodeVisibleResolver("PagingMode")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public ScrollBar ScrollBar
		{
			get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
			set { SetPropertyValue("ScrollBar", value); }
		}

		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string PageOptions
		{
			get { return GetPropertyValue<string>("PageOptions"); }
			set { SetPropertyValue("PageOptions", value); }
		}

		/// <summary>
		/// The standard DefaultValue attribute declares 1, which the per-size columns then inherit
		/// through GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(1)]
		public int Columns
		{
			get { return GetPropertyValue<int>("Columns"); }
			set { SetPropertyValue("Columns", value); }
		}


		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		/// <summary>
		/// Returns null when the parent is not a BaseGridNode, and AddAttribute dereferences the
		/// result without a check, so this node needs a grid parent when attributes are added.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			return this.Parent as BaseGridNode;
		}

		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// A null or empty list adds nothing, not even the AttributesNode.
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode attsNode = new AttributesNode(this, this.FormDesignerPart);

				// The container is attached to this node before any children are added to it.
				this.AddNewChild(attsNode);
				
				foreach (AbstractAttribute att in candidateAttributes)
					AddAttribute(att, attsNode, useAttributes);
			}
		}

		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			SDTVariableNode sdt;
			VariableNode var;
			AttributeNode node;

			// A grid SDT takes priority over useAttributes, so each attribute becomes an SDT
			// variable bound to its field.
			if (this.GetParentBaseGridNode().GridSDT != null)
			{
				sdt = new SDTVariableNode(atts, atts.FormDesignerPart);
				sdt.SDT = this.GetParentBaseGridNode().GridSDT;
				sdt.CandidateInternalName = att.CandidateInternalName;
				sdt.Field = att.Field;
				atts.AddNewChild(sdt);
			}
			else
			{
				if (useAttributes)
				{
					// Attributes not based on an attribute are skipped silently in this mode, so
					// the container can end up with fewer children than candidates.
					if (att.BasedOn.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute)
					{
						node = new AttributeNode(atts, atts.FormDesignerPart);
						node.CandidateInternalName = att.CandidateInternalName;
						// The attribute reference is built from the BasedOn object key, and the
						// cast assumes that key is an EntityKey.
						node.Attribute = new KBObjectReference((EntityKey)att.BasedOn.ObjKey);
						node.Visible = att.VisibleDefault;
						atts.AddNewChild(node);
					}
				}
				else
				{
					// In variable mode every candidate gets a node that copies its BasedOn and
					// default visibility.
					var = new VariableNode(atts, atts.FormDesignerPart);
					var.CandidateInternalName = att.CandidateInternalName;
					var.BasedOn = att.BasedOn;
					var.Visible = att.VisibleDefault; 
					// The two load flags are set independently, so a grid with both a base
					// transaction and a data provider marks the variable for both.
					if (this.GetParentBaseGridNode().BaseTrn != null)
						var.LoadFromAttribute = true; 
					if (this.GetParentBaseGridNode().DataProvider != null)
						var.LoadFromDataProvider = true; 
					atts.AddNewChild(var);
				}
			}
		}

		public override int GetHelpPageId()
		{
			return 20120;
		}
	}
}
