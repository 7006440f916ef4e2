/*
 * Defines a designer node for a titled group in a web panel layout. It exposes Caption, Theme and
 * ResponsiveSizes properties, resolves their defaults and visibility, and emits the group's markup
 * in two forms. GetWebForm wraps the section content produced by WebFormHelper in WebForm group
 * begin and end markup. GetAbstractWebForm does the same with WebLayoutHelper and the control
 * names declared by the ControlDef attributes. The child node types and commands the designer
 * offers depend on whether the group sits inside a FiltersNode or AttributesNode ancestor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Events;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebPanel;
using Artech.Genexus.Common.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.NodeInterfaces;
using Jalnora.SELDAZO.WebPanelBuilderGen.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Helpers;
using Messages = LanviRa.Resources.Messages;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Group", false, @"LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons), InternalNameDescription = (@"ControlName"), InternalNameVisible = true, CaptionProperties = (@"Caption"))]
	[ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.NA, ControlVisibilityType_Enum.Visible, @"MainGroupResponsiveTable_{InternalName}", true)]
	[ControlDef("GroupControl", ControlType_Enum.NA, ControlVisibilityType_Enum.Visible, @"{InternalName}", true)]
	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		[NodePropertyDefinition]
		[Description(@"Title")]
		[BaseDesignerNodeDefaultValueResolver(@"InternalName")]		
		public string Caption
		{
			get { return base.GetPropertyValue<string>("Caption"); }
			set { this.SetPropertyValue("Caption", value); }
		}

		[NodePropertyDefinition]
		[Description(@"Class")]
		[Category(@"Appearance")]
		[DefaultValue(@"Group_Tabular")]
		[BaseClassType(BaseClassTypesEnum.WC)]
		public ClassType Theme
		{
			// Theme is read through GetClassType rather than GetPropertyValue and may be null,
			// which both generators turn into an empty class string.
			get { return (ClassType)GetClassType(this, @"Theme"); }
			set { this.SetPropertyValue("Theme", value); }
		}		

		/// <summary>
		/// The default is computed by GetDefaultValue and the visibility by IsVisibleProperty, both
		/// under the "ResponsiveSizes" key.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]		
		[BaseDesignerNodeVisibleResolver(@"OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case ("ResponsiveSizes"):
					// The property is shown only when the root web form node uses the GenexusUX
					// generator.
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GenexusUX;
				default:
					// Any other property name throws, so giving another property a visible
					// resolver needs a matching case here.
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Caption":
					// The default caption splits the internal name at each lowercase-to-uppercase
					// boundary: "CustomerData" becomes "Customer Data".
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				case ("ResponsiveSizes"):
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			// Returns false when the resolver produced null, which tells the caller that no
			// default is available.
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
				// Falls back to the base caption when the Caption property is null or empty.
				if (string.IsNullOrEmpty(Caption))
					return (string)base.InternalCaption;
				return Caption;
			}
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sbFormLayoutSectionHtml = new StringBuilder();
			sbFormLayoutSectionHtml.Append(WebForm.BeginGroup(InternalName, (Theme != null ? Theme.ToString() : string.Empty), Caption));
			// The helper appends the section content into the same builder by ref, so it must run
			// between the begin and end markup.
			WebFormHelper.GenerateAttributesInFormSection(this, ref sbFormLayoutSectionHtml, webFormPart);
			sbFormLayoutSectionHtml.Append(WebForm.EndGroup());
			return sbFormLayoutSectionHtml.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sbFormLayoutSectionHtml = new StringBuilder();					
			sbFormLayoutSectionHtml.Append(WebLayoutHelper.BeginGroup(this.GetControlNameFromId("GroupControl"), (Theme != null ? Theme.ToString() : string.Empty), Caption));			
			// Unlike GetWebForm, this variant passes the ResponsiveSizes value and the responsive
			// table's control name, so the content is laid out as a responsive table.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref sbFormLayoutSectionHtml, webFormPart);
			sbFormLayoutSectionHtml.Append(WebLayoutHelper.EndGroup());
			return sbFormLayoutSectionHtml.ToString();
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// The FiltersNode check comes first, so a group under both a filters and an attributes
			// section gets only the filter set plus the shared tail.
			if (IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Under an AttributesNode, the attribute-level children are added before the
				// general layout list. As a result, TextBlockNode is yielded twice in this case.
				if (IsInsideParentType<AttributesNode>())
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
				// SDTVariableNode is offered only when the group lies inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			// These four types are offered in every context, so groups can always nest further
			// groups, columns, tabs and separators.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);						
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// No commands are offered inside attributes or filters sections. Elsewhere, the eight
			// add commands below are offered in a fixed order.
			if (IsInsideParentType<AttributesNode>() || IsInsideParentType<FiltersNode>())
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

		public override int GetHelpPageId()
		{
			return 19922;
		}
	}
}
