/*
 * Represents a free-style grid section in the panel designer. Its paging and per-breakpoint column
 * settings live in the node's property bag. Defaults and visibility for the paging properties are
 * delegated to ContentPagePropertiesBasicFunctions. The four breakpoint column counts fall back to
 * Columns and are shown only when the root web form uses the Native generator.
 * InferGridContentFromAttributes creates one AttributesNode child, and AddAttribute fills it with
 * an SDT, attribute or variable node per candidate, depending on the parent grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.Architecture.Common.Objects;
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
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof (Icons), InternalNameVisible = false)]
	public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands, IContentPageProperties, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		[BaseDesignerNodeVisibleResolver(""), BaseDesignerNodeDefaultValueResolver(""), NodePropertyDefinition, Description("Rows Per Page")]
		public int Page
		{
			get
			{
				return GetPropertyValue<int>("Page");
			}
			set
			{
				SetPropertyValue("Page", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("Page"), BaseDesignerNodeDefaultValueResolver(""), NodePropertyDefinition]
		public PagingMode PagingMode
		{
			get
			{
				return GetPropertyValue<PagingMode>("PagingMode");
			}
			set
			{
				SetPropertyValue("PagingMode", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("PagingMode"), BaseDesignerNodeDefaultValueResolver(""), NodePropertyDefinition]
		public ScrollBar ScrollBar
		{
			get
			{
				return GetPropertyValue<ScrollBar>("ScrollBar");
			}
			set
			{
				SetPropertyValue("ScrollBar", value);
			}
		}

		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Page:PagingMode"), BaseDesignerNodeDefaultValueResolver("")]
		public string PageOptions
		{
			get
			{
				return GetPropertyValue<string>("PageOptions");
			}
			set
			{
				SetPropertyValue("PageOptions", value);
			}
		}


		[DefaultValue(1), Category("Appearance"), NodePropertyDefinition]
		public int Columns
		{
			get
			{
				return GetPropertyValue<int>("Columns");
			}
			set
			{
				SetPropertyValue("Columns", value);
			}
		}

		/// <summary>
		/// Each breakpoint count defaults, through GetDefaultValue, to whatever Columns holds when
		/// the default is asked for, so changing Columns moves every unset breakpoint with it.
		/// </summary>
		[Category("Appearance"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeDefaultValueResolver("Columns")]
		public int ColumnsExtraSmall
		{
			get
			{
				return GetPropertyValue<int>("ColumnsExtraSmall");
			}
			set
			{
				SetPropertyValue("ColumnsExtraSmall", value);
			}
		}

		[Category("Appearance"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeDefaultValueResolver("Columns")]
		public int ColumnsSmall
		{
			get
			{
				return GetPropertyValue<int>("ColumnsSmall");
			}
			set
			{
				SetPropertyValue("ColumnsSmall", value);
			}
		}

		[Category("Appearance"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeDefaultValueResolver("Columns")]
		public int ColumnsMedium
		{
			get
			{
				return GetPropertyValue<int>("ColumnsMedium");
			}
			set
			{
				SetPropertyValue("ColumnsMedium", value);
			}
		}

		[Category("Appearance"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeDefaultValueResolver("Columns")]
		public int ColumnsLarge
		{
			get
			{
				return GetPropertyValue<int>("ColumnsLarge");
			}
			set
			{
				SetPropertyValue("ColumnsLarge", value);
			}
		}

		public BaseGridNode GetParentBaseGridNode()
		{
			// Yields null when the parent is not a BaseGridNode.
			return Parent as BaseGridNode;
		}

		/// <summary>
		/// The iterator is lazy, so each enumeration creates fresh command instances in this fixed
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

		/// <summary>
		/// Reports true only when a non-null value was produced. For example, with Columns set to
		/// 3, asking for ColumnsSmall boxes 3 and returns true, while an unknown name sets value to
		/// null and returns false. Paging names return the helper's own result instead.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "PageOptions":
				case "Page":
				case "ScrollBar":
				case "PagingMode":
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
				case "ColumnsExtraSmall":
				case "ColumnsLarge":
				case "ColumnsMedium":
				case "ColumnsSmall":
					// Reads Columns from this node's own bag, not from the properties argument.
					value = GetPropertyValue<int>("Columns");
					break;
				default:
					value = null;
					break;
			}

			return value != null;
		}

		/// <summary>
		/// Unlike GetDefaultValue, an unknown name throws rather than answering false, so every
		/// property that uses a visibility resolver must be listed here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{

			switch (propertyName)
			{
				case "PageOptions":
				case "Page":
				case "ScrollBar":
				case "PagingMode":
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
				case "ColumnsExtraSmall":
				case "ColumnsLarge":
				case "ColumnsMedium":
				case "ColumnsSmall":
					// Breakpoint columns are offered only when the root form is a WebFormNode
					// whose generator is Native.
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Native;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// A null or empty list adds nothing, so no empty AttributesNode is ever created.
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode newAttributes = new AttributesNode(this, FormDesignerPart);
				// The container is attached to this section before any attribute is added to it.
				base.AddNewChild(newAttributes);

				foreach (AbstractAttribute attribute in candidateAttributes)
				{
					AddAttribute(attribute, newAttributes, useAttributes);
				}
			}
		}

		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			SDTVariableNode sdt;
			VariableNode _var;
			AttributeNode _att;

			// Precedence is fixed: a grid SDT on the parent wins even when useAttributes is true,
			// then attribute mode, then variables. The parent is read as a BaseGridNode on every
			// branch.
			if ((this.Parent as BaseGridNode).GridSDT != null)
			{ //GridSDT
				sdt = new SDTVariableNode(atts, atts.FormDesignerPart);

				sdt.SDT = (this.Parent as BaseGridNode).GridSDT;
				sdt.CandidateInternalName = att.CandidateInternalName;
				sdt.Field = att.Field;
				atts.AddNewChild(sdt);
			}
			else if (useAttributes)
			{ //TRN Attribute
				// In attribute mode, a candidate not based on an attribute is skipped and gets no
				// child node.
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					_att = new AttributeNode(atts, atts.FormDesignerPart);

					_att.CandidateInternalName = att.CandidateInternalName;
					_att.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
					_att.Visible = att.VisibleDefault;
					atts.AddNewChild(_att);
				}
			}
			else
			{ //TRN Variable
				_var = new VariableNode(atts, atts.FormDesignerPart);

				_var.CandidateInternalName = att.CandidateInternalName;
				_var.BasedOn = att.BasedOn;
				_var.Visible = att.VisibleDefault;

				// The two load flags are independent; a parent holding both a base transaction and
				// a data provider sets both.
				if ((this.Parent as BaseGridNode).BaseTrn != null)
				{
					_var.LoadFromAttribute = true;
				}
				if ((this.Parent as BaseGridNode).DataProvider != null)
				{
					_var.LoadFromDataProvider = true;
				}

				atts.AddNewChild(_var);
			} //Basado en variable
		} //AddAttribute

		public override int GetHelpPageId()
		{
			// Returns a fixed help page identifier for this node type.
			return 20120;
		}

		#region IContentPageProperties Members

		/// <summary>
		/// Explicit interface member that exposes the inherited FormDesignerPart to
		/// ContentPagePropertiesBasicFunctions callers.
		/// </summary>
		FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			get { return FormDesignerPart; }
		}

		#endregion
	}
}
