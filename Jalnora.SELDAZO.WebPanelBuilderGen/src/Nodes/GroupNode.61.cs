/*
 * Represents a group of visual elements in a web panel designer and generates its form markup. It
 * stores Caption, Theme and ResponsiveSizes in the node's property bag, and resolves their default
 * values and visibility on request. GetWebForm and GetAbstractWebForm each open a group, let
 * WebFormHelper write the group's contents into the same StringBuilder, and then close the group.
 * GetCommands and GetSupportChildsTypes narrow what the designer offers when the group sits inside
 * an AttributesNode or a FiltersNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Architecture.Common.Helpers;
using System.Text;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// This node defines a group of visual elements, such as layouts or components.
	/// </summary>
	[ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.GeneXusControl, ControlVisibilityType_Enum.Design, "MainGroupResponsiveTable_{InternalName}")]
	[ControlDef("GroupControl", ControlType_Enum.GeneXusControl, ControlVisibilityType_Enum.Design, "{InternalName}")]
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "Caption")]	
	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
        [Description("Title")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		#region IMG_WEBPANELGROUP_THEMEDATA
		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.WebFormCSSStyles)]
		[Category("Appearance")]
		[DefaultValue("Group_Tabular")]
		[NodePropertyDefinition]
		public ClassType Theme
		{
			// Unlike the other properties, the value is read through GetClassType instead of
			// GetPropertyValue, so the getter returns a ClassType.
			get { return ((ClassType)GetClassType(this, "Theme")); }
			set { SetPropertyValue("Theme", value); }
		}
		#endregion

		#region GROUP_RESPONSIVE_SIZES
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					#region GROUP_RESPONSIVE_SIZES
					// The property is shown only when the root WebFormNode uses the Layout
					// generator, which is also the only path that reads ResponsiveSizes, in
					// GetAbstractWebForm.
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Layout;
					#endregion
				default:
					// Any other property name throws, so only properties that declare a visible
					// resolver should reach this method.
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Caption":
					// Inserts a space at each lowercase-to-uppercase boundary, so "OrderDetails"
					// becomes "Order Details". "ABCTest" stays unchanged because no lowercase
					// letter is followed by an uppercase one. A null InternalName yields null.
					value = properties.GetPropertyValue<string>("InternalName") == null ? null : System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					value = null;
					// Unknown property names throw after value is set, which satisfies the out
					// parameter before the method exits.
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
			// Returns false when no default could be produced, for example when InternalName is
			// null, so the caller keeps no value.
			return value != null;
		}
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when Caption is null or empty, so the designer
				// always has some label to show.
				if (string.IsNullOrEmpty(Caption))
					return base.InternalCaption; 

				return Caption;
			}
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder webform = new StringBuilder();

			// A null Theme is emitted as an empty class string.
			webform.Append(WebForm.BeginGroup(InternalName, (null != Theme) ? Theme.ToString() : string.Empty, Caption));

			WebFormHelper.GenerateAttributesInFormSection(this, ref webform, webFormPart);

			webform.Append(WebForm.EndGroup());
			return webform.ToString();
		}
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{

			StringBuilder webform = new StringBuilder();

			// The control IDs passed to GetControlNameFromId match the two ControlDef attributes
			// declared on the class.
			webform.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("GroupControl"), (null != Theme) ? Theme.ToString() : string.Empty, Caption));

			// The responsive table is placed between BeginGroup and EndGroup, so the child
			// attributes end up nested inside the group.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref webform, webFormPart);

			webform.Append(WebLayoutHelper.EndGroup());

			return webform.ToString();
		}

		#region COMMANDS_INSIDE_GROUP
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Groups nested in attributes or filters offer no add commands.
			if (this.IsInsideParentType<AttributesNode>() || this.IsInsideParentType<FiltersNode>())
				yield break;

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

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Inside filters, a group accepts only input-style children plus the common containers
			// yielded at the end.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				if (this.IsInsideParentType<AttributesNode>())
				{
					// Inside attributes, these field-level types are added before the regular
					// list. Because of this, TextBlockNode is yielded twice.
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
				// SDTVariableNode is offered only when the group lies within an SDT.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}
			// Every group, in every context, can hold these containers, which allows groups to be
			// nested.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		public override int GetHelpPageId()
		{
			return 19922;
		}
	}
}
