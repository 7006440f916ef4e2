/*
 * Defines a designer node that holds paging settings and column counts, answers the designer's
 * default-value and visibility queries for them, offers a fixed set of commands, and fills itself
 * with child nodes built from candidate attributes. The four paging properties are resolved
 * through ContentPagePropertiesBasicFunctions. The four size-specific column counts default to
 * Columns and are shown only when the root web form uses the GXwebPanel generator.
 * InferGridContentFromAttributes creates one AttributesNode, then AddAttribute adds an SDT
 * variable, attribute or variable child for each candidate, chosen by the parent grid's settings
 * and the useAttributes flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Variables;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
	public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands, IContentPageProperties, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		#region Node Properties

		[Description("Rows Per Page")]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public int Page
		{
			get { return GetPropertyValue<int>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Page")]
		[NodePropertyDefinition]
		public PagingMode PagingMode
		{
			get { return GetPropertyValue<PagingMode>("PagingMode"); }
			set { SetPropertyValue("PagingMode", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("PagingMode")]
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

		#endregion

		[DefaultValue(1)]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public int Columns
		{
			get { return GetPropertyValue<int>("Columns"); }
			set { SetPropertyValue("Columns", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		public BaseGridNode GetParentBaseGridNode()
		{
			// Yields null when the parent is not a BaseGridNode; callers below dereference the
			// result directly, so they require a BaseGridNode parent.
			return Parent as BaseGridNode;
		}

		/// <summary>
		/// The iterator is lazy: every enumeration creates fresh command instances, in this fixed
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
		/// Returns true only when a default was produced; unknown property names set value to null
		/// and return false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Page":
				case "PagingMode":
				case "ScrollBar":
				case "PageOptions":
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					// Reads Columns at call time, so the default follows later edits: with Columns
					// set to 3, ColumnsSmall defaults to 3 until it is set explicitly.
					value = GetPropertyValue<int>("Columns");
					break;
				default:
					value = null;
					break;
			}
			// A boxed int is never null, so the four column cases always report a default.
			return value != null;
		}

		/// <summary>
		/// Unlike GetDefaultValue, an unrecognized property name is not answered with false but
		/// falls through to an exception.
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
					// Each of the four size-specific counts is visible only when the root form's
					// generator is GXwebPanel.
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GXwebPanel;
				default:
					break;
			}

			// Reached only for names outside both case groups; the message receives the property
			// name and this node's Path.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{

			// A null or empty list adds nothing, not even the AttributesNode container.
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode atts = new AttributesNode(this, FormDesignerPart);
				// The container is attached to this node before it is populated, and all
				// candidates go into that one container.
				AddNewChild(atts);
				foreach (AbstractAttribute attribute in candidateAttributes)
				{
					AddAttribute(attribute, atts, useAttributes);
				}
			}

		}
		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			SDTVariableNode sdt;
			VariableNode var;
			AttributeNode newAtt;


			// A grid SDT takes precedence: every candidate then becomes an SDT variable bound to
			// its Field, whatever useAttributes says.
			if (GetParentBaseGridNode().GridSDT != null)
			{
				sdt = new SDTVariableNode(atts, atts.FormDesignerPart);
				sdt.SDT = GetParentBaseGridNode().GridSDT;
				sdt.CandidateInternalName = att.CandidateInternalName;
				sdt.Field = att.Field;
				atts.AddNewChild(sdt);
			}
			else
			{
				if (useAttributes)
				{
					// In attribute mode, candidates not based on an attribute are skipped and
					// produce no child.
					if (att.BasedOn.BasedOn == BasedOnType.Attribute)
					{
						newAtt = new AttributeNode(atts, atts.FormDesignerPart);
						newAtt.CandidateInternalName = att.CandidateInternalName;
						// The new node refers to the attribute through the key of the object the
						// candidate is based on.
						newAtt.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
						newAtt.Visible = att.VisibleDefault;
						atts.AddNewChild(newAtt);
					}
				}
				else
				{
					// In variable mode, every candidate becomes a variable that keeps the
					// candidate's BasedOn and default visibility.
					var = new VariableNode(atts, atts.FormDesignerPart);
					var.CandidateInternalName = att.CandidateInternalName;
					var.BasedOn = att.BasedOn;
					var.Visible = att.VisibleDefault;

					// The two load flags are independent, so a grid with both a base transaction
					// and a data provider sets both.
					if (GetParentBaseGridNode().BaseTrn != null)
						var.LoadFromAttribute = true;
					if (GetParentBaseGridNode().DataProvider != null)
						var.LoadFromDataProvider = true;

					atts.AddNewChild(var);
				}
			}
		}

		/// <summary>
		/// A fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20120;
		}

		/// <summary>
		/// Explicit implementation that exposes the inherited FormDesignerPart to
		/// IContentPageProperties callers such as the paging helpers.
		/// </summary>
		FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			get { return FormDesignerPart; }
		}
	}
}
