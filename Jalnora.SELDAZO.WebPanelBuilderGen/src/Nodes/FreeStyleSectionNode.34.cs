/*
 * Designer node for a free-style grid section. It keeps paging and per-screen-size column counts
 * in the base node's property store. Defaults and visibility for the four paging properties are
 * handed to ContentPagePropertiesBasicFunctions with this node. The four size-specific column
 * counts default to the current Columns value and are shown only when the root form's generator is
 * the enum's default. InferGridContentFromAttributes adds one AttributesNode and fills it with one
 * child per candidate, picking the child kind from the parent grid's settings.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Common.Helpers.Xml;
using Jalnora.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
	public class FreeStyleSectionNode : BaseDesignerNode, IGetCommands, IContentPageProperties, INodeGetDefaultValue, INodeIsVisibleProperty
	{
		#region Properties

		/// <summary>
		/// Each property reads and writes the base node's store under its own name string, and
		/// those strings must match the case labels in GetDefaultValue and IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("Rows Per Page")]
		public int Page
		{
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

		/// <summary>
		/// Columns is not handled in either switch and defaults to 1 through DefaultValue, and its
		/// current value is the starting value for the four size-specific counts.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(1)]
		[Category("Appearance")]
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

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[Category("Appearance")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Columns")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		#endregion

		/// <summary>
		/// The as-cast yields null when the parent is not a BaseGridNode.
		/// </summary>
		public BaseGridNode GetParentBaseGridNode()
		{
			return Parent as BaseGridNode;
		}

		/// <summary>
		/// Return commands that apply to this node.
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
		/// Gets the default value of a property. May be called when creating a new node.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Names not listed here leave value null and return false.
			switch (propertyName)
			{
				case "Page":
				case "PageOptions":
				case "PagingMode":
				case "ScrollBar":
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);

				case "ColumnsExtraSmall":
				case "ColumnsMedium":
				case "ColumnsSmall":
				case "ColumnsLarge":
					// If Columns is 3 when a default is requested, ColumnsSmall, ColumnsMedium,
					// ColumnsLarge and ColumnsExtraSmall each receive 3.
					value = GetPropertyValue<int>("Columns");
					return true;
			}
			value = null;


			return false;
		}

		/// <summary>
		/// Determines if a property should be visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{

			switch (propertyName)
			{
				case "Page":
				case "PageOptions":
				case "PagingMode":
				case "ScrollBar":
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);

				case "ColumnsExtraSmall":
				case "ColumnsMedium":
				case "ColumnsSmall":
				case "ColumnsLarge":
					// The root element is cast with as, and the size-specific counts are visible
					// only while the generator equals the enum's zero value.
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum);
			}

			// Any unlisted name throws, with the message built from the name and this node's Path,
			// so a new property routed here needs its own case.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// A null or empty list adds nothing, not even the AttributesNode.
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode atts = new AttributesNode(this, FormDesignerPart);
				// The container is attached to this node first, and each attribute child is then
				// added to it.
				AddNewChild(atts);
				foreach (AbstractAttribute att in candidateAttributes)
				{
					AddAttribute(att, atts,useAttributes);
				}
			}
		}

		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			SDTVariableNode sdtVar;
			VariableNode variable;
			AttributeNode attribute;

			// The parent is assumed to be a BaseGridNode. A grid SDT takes precedence over
			// useAttributes. Without an SDT, a false useAttributes gives a variable. Otherwise
			// only attributes based on an Attribute produce a node, and every other candidate is
			// skipped with nothing added.
			if ((this.Parent as BaseGridNode).GridSDT != null)
			{
				sdtVar = new SDTVariableNode(atts, atts.FormDesignerPart);
				sdtVar.SDT = (this.Parent as BaseGridNode).GridSDT;
				sdtVar.CandidateInternalName = att.CandidateInternalName;
				sdtVar.Field = att.Field;

				atts.AddNewChild(sdtVar);
			}
			else if (!useAttributes)
			{
				variable = new VariableNode(atts, atts.FormDesignerPart);
				variable.CandidateInternalName = att.CandidateInternalName;
				variable.BasedOn = att.BasedOn;
				variable.Visible = att.VisibleDefault;

				// The two load flags are independent, so a grid with both a transaction and a data
				// provider sets both.
				if ((this.Parent as BaseGridNode).BaseTrn != null)
				{
					variable.LoadFromAttribute = true;
				}
				if ((this.Parent as BaseGridNode).DataProvider != null)
				{
					variable.LoadFromDataProvider=true;
				}

				atts.AddNewChild(variable);
			}
			else if (att.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				attribute = new AttributeNode(atts, atts.FormDesignerPart);
				attribute.CandidateInternalName = att.CandidateInternalName;
				// The node refers to the attribute through the object key of its basis.
				attribute.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
				attribute.Visible = att.VisibleDefault;

				atts.AddNewChild(attribute);
			}

		}

		public override int GetHelpPageId()
		{
			return 20120;
		}

		#region IContentPageProperties Members


		/// <summary>
		/// The explicit implementation satisfies the interface with the inherited FormDesignerPart,
		/// and the paging helper calls above receive this node through that interface.
		/// </summary>
		FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			get { return FormDesignerPart; }
		}


        #endregion
    }
}
