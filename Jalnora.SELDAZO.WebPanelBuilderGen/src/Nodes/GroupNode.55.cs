/*
 * Defines a designer node for a titled group in a web panel tree. It keeps its caption, theme
 * class and responsive sizes in the node's property bag, and resolves their defaults and
 * visibility on demand. It renders itself as a group that wraps the form output of its children.
 * GetWebForm names the group by InternalName, while GetAbstractWebForm resolves control names from
 * the ControlDef ids and also passes ResponsiveSizes. The child types and add commands it offers
 * depend on whether it lies inside a FiltersNode or an AttributesNode.
 */
using System;
using System.Collections.Generic;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Common.Properties;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using System.Linq;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids "GroupMainTabResponsiveTable" and "GroupControl" are the ones GetAbstractWebForm
	/// passes to GetControlNameFromId, so they must stay in step with those calls.
	/// </summary>
	[ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.AlwaysShown, "MainGroupResponsiveTable_{InternalName}", true)]
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "Caption")]
	[ControlDef("GroupControl", ControlType_Enum.Table, ControlVisibilityType_Enum.AlwaysShown, "{InternalName}", true)]
	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[Description("Title")]
		public string Caption { 
			get 
			{
				return GetPropertyValue<string>("Caption");
			}

			set
			{
	            SetPropertyValue("Caption", value);
			} 
		}
		
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.Layout)]
		[Description("Class")]
		[DefaultValue("Group_Tabular")]
		[Category("Appearance")]
		public ClassType Theme { 
			get 
			{
				return GetClassType(this, "Theme");
			}

			set
			{
	            SetPropertyValue("Theme", value);
			} 
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only ResponsiveSizes has a visibility rule here, and it is shown only when the root
			// form uses the adaptive generator; putting a visible resolver on any other property
			// needs a new branch, or the else throws.
			if (propertyName == "ResponsiveSizes")			
			{
				// The cast uses "as", so a root element that is not a WebFormNode yields null and
				// the next line fails.
				WebFormNode rootFormNode = (this.FormDesignerPart.RootElement as WebFormNode);
				return (rootFormNode.WebFormGenerator == WebFormGenerators_Enum.GXAdaptiveGenerator);
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Caption":
					// Puts a space between a lowercase letter and the uppercase one after it, so
					// "CustomerData" becomes "Customer Data", while "ABCDef" has no such pair and
					// stays unchanged.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return value != null;
				case "ResponsiveSizes":
					// The default depends on this node's place in the tree, which is why it is
					// resolved again when nodes are added or removed.
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					return value != null;
			}
			// Any property without a case above throws, so every property carrying a default value
			// resolver needs its own case.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when Caption is null or empty.
				return string.IsNullOrEmpty(this.Caption) ? base.InternalCaption : this.Caption;
			}
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();
			// A missing Theme becomes an empty class string; the children's output must be
			// appended between BeginGroup and EndGroup so that it nests inside the group.
			stringBuilder.Append(WebForm.BeginGroup(this.InternalName, (Theme != null) ? Theme.ToString() : string.Empty, this.Caption));
			WebFormHelper.GenerateAttributesInFormSection(this, ref stringBuilder, webFormPart);
			stringBuilder.Append(WebForm.EndGroup());
			return stringBuilder.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("GroupControl"), (Theme != null) ? Theme.ToString() : string.Empty, this.Caption));
			// Unlike GetWebForm, this passes the responsive table's control name and the
			// ResponsiveSizes value, so the layout follows those sizes.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref stringBuilder, webFormPart);
			stringBuilder.Append(WebLayoutHelper.EndGroup());
			return stringBuilder.ToString();
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			GroupNode parent = this;
			// Inside a filters node only input-like children are offered; elsewhere an enclosing
			// attributes node adds field-level types to the general list, so TextBlockNode is
			// yielded twice in that case.
			if (!parent.IsInsideParentType<FiltersNode>())
			{
				if (parent.IsInsideParentType<AttributesNode>())
				{
					yield return typeof(VariableNode);
					yield return typeof(AttributeNode);
					yield return typeof(ActionNode);
					yield return typeof(ComboNode);
					yield return typeof(TextBlockNode);
				}
				yield return typeof(ActionsNode);
				yield return typeof(AttributesNode);
				yield return typeof(WebComponentNode);
				yield return typeof(EmbeddedPageNode);
				yield return typeof(ImageNode);
				yield return typeof(TextBlockNode);
				yield return typeof(GridNode);
				yield return typeof(LayoutGridNode);
				yield return typeof(LayoutContentNode);
				yield return typeof(FreeStyleGridNode);
				yield return typeof(MultipleSelectionNode);
				yield return typeof(UserRegionNode);
				yield return typeof(QueryViewerNode);
				yield return typeof(WizardMainNode);
				// SDTVariableNode is offered only when the group lies inside an SDT context.
				if (CommonHelpers.IsInsideSDT(parent))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			else
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			// These four types are yielded in every branch, so groups can always nest groups,
			// columns, tabs and separators.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			GroupNode node = this;
			// The add commands are offered only when the group is inside neither an attributes
			// node nor a filters node; otherwise the sequence is empty.
			if (!node.IsInsideParentType<AttributesNode>())
			{
				if (!node.IsInsideParentType<FiltersNode>())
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
			}
		}

		public override int GetHelpPageId()
		{
			return 19922;
		}
	}
}
