/*
 * Models a free-style section inside a grid in the web panel designer, with paging settings and
 * per-screen-size column counts. Defaults and visibility for the paging properties go to
 * ContentPagePropertiesBasicFunctions, while this class resolves the column properties itself.
 * When content is inferred, one AttributesNode child is created and each candidate becomes an
 * SDT-variable, variable or attribute node, chosen from the parent grid's SDT, transaction and
 * data provider. This inference relies on the node's parent being a BaseGridNode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

using LanviRa.Resources;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Layout;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands, IContentPageProperties, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("")]
		[Description("Rows Per Page")]
		public int Page { get { return GetPropertyValue<int>("Page"); } set { SetPropertyValue("Page", value); } }

		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Page")]
		[NodePropertyDefinition]
		public PagingMode PagingMode { get { return GetPropertyValue<PagingMode>("PagingMode"); } set { SetPropertyValue("PagingMode", value); } }

		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("PagingMode")]
		[NodePropertyDefinition]
		public ScrollBar ScrollBar { get { return GetPropertyValue<ScrollBar>("ScrollBar"); } set { SetPropertyValue("ScrollBar", value); } }

		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		[NodePropertyDefinition]
		public string PageOptions { get { return GetPropertyValue<string>("PageOptions"); } set { SetPropertyValue("PageOptions", value); } }

		/// <summary>
		/// Returns null when the parent is not a BaseGridNode, so callers must check before
		/// dereferencing.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			return this.Parent as BaseGridNode;
		}

		#region IGetCommands Members

		/// <summary>
		/// An iterator, so a new set of eight command instances is built on each enumeration,
		/// always in this order, with multiple selection last.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{

            {
                {
                    yield return (new CommandAddGridFromTransaction());

                    yield return (new CommandAddGridFromDataProvider());

                    yield return (new CommandAddGridFromSDT());

                    yield return (new CommandAddAttributesFromTransaction());

                    yield return (new CommandAddAttributesFromDataProvider());

                    yield return (new CommandAddAttributesFromSDT());

                    yield return (new CommandAddSDT());

                }
                yield return (new CommandAddMultipleSelection());
            }
	}

		#endregion

		#region Columns

		/// <summary>
		/// Base column count; the four screen-size variants below fall back to this value through
		/// GetDefaultValue.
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
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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
		#endregion

		#region INodeGetDefaultValue Members

		/// <summary>
		/// For the column variants the default is the current Columns value, so with Columns = 3 an
		/// unset ColumnsSmall reads as 3 and the method returns true. Because a boxed int is never
		/// null, all four variants report a default. Unknown names yield null and false.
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
				case "ScrollBar":
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
				default:
					value = null;
					break;
			}
			return (value != null);
		}
		#endregion

		#region INodeIsVisibleProperty Members

		/// <summary>
		/// Column variants show only when the root form is a WebFormNode whose generator is
		/// MobileDevice. A name this switch does not handle throws WebPanelDesignerException
		/// instead of returning false.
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
					return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.MobileDevice;
				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}
		#endregion

		/// <summary>
		/// A null or empty list adds nothing, not even the AttributesNode container.
		/// </summary>
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode atts = new AttributesNode(this, this.FormDesignerPart);
				// The container is attached before the loop, so each attribute is added under a
				// node that is already in the tree.
				this.AddNewChild(atts);
				foreach (AbstractAttribute att in candidateAttributes)
					AddAttribute(att, atts, useAttributes);
			}
		}

		/// <summary>
		/// The checks run in a fixed order: an SDT on the parent grid wins, then the variable path
		/// when attributes are not wanted, and attribute nodes come last.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			SDTVariableNode sdtVarNode;
			VariableNode varNode;
			AttributeNode attNode;

			if ((this.Parent as BaseGridNode).GridSDT != null)
			{
				sdtVarNode = new SDTVariableNode(atts, atts.FormDesignerPart);
				// The SDT node takes the grid's SDT plus the candidate's field, so the column is
				// bound to that SDT member.
				sdtVarNode.SDT = (this.Parent as BaseGridNode).GridSDT;
				sdtVarNode.CandidateInternalName = att.CandidateInternalName;
				sdtVarNode.Field = att.Field;
				atts.AddNewChild(sdtVarNode);
				return;
			}

			if (!useAttributes)
			{
				varNode = new VariableNode(atts, atts.FormDesignerPart);
				varNode.CandidateInternalName = att.CandidateInternalName;
				varNode.BasedOn = att.BasedOn;
				varNode.Visible = att.VisibleDefault;
				// Both flags can be set when the grid has a base transaction and a data provider
				// at the same time.
				if ((this.Parent as BaseGridNode).BaseTrn != null)
					varNode.LoadFromAttribute = true;
				if ((this.Parent as BaseGridNode).DataProvider != null)
					varNode.LoadFromDataProvider = true;
				atts.AddNewChild(varNode);
				return;
			}

			// On the attribute path, candidates not based on an attribute are skipped without any
			// node or error.
			if (att.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				attNode = new AttributeNode(atts, atts.FormDesignerPart);
				attNode.CandidateInternalName = att.CandidateInternalName;
				// The node keeps a reference built from the object key instead of the candidate
				// object itself.
				attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
				attNode.Visible = att.VisibleDefault;
				atts.AddNewChild(attNode);
			}
		}

		#region IContentPageProperties Members

		/// <summary>
		/// Explicit implementation that passes the base FormDesignerPart through to the
		/// content-page helpers.
		/// </summary>
		FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			get { return base.FormDesignerPart; }
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 20120;
		}
	}
}
