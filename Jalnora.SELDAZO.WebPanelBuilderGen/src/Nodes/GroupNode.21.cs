/*
 * Designer node for a titled group container in a web panel. It exposes caption, theme class and
 * responsive sizes as properties, resolves their defaults and visibility, and emits its markup in
 * two forms. GetWebForm wraps the child content produced by WebFormHelper between begin and end
 * group markup keyed by InternalName. GetAbstractWebForm does the same through WebLayoutHelper,
 * using control names resolved from the ControlDef ids declared on the class. The child types and
 * commands it offers depend on whether it sits under a FiltersNode or AttributesNode ancestor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;
using LanviRa;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using LanviRa.Utils;
using Jalnora.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef ids "GroupControl" and "GroupMainTabResponsiveTable" must match the strings
	/// GetAbstractWebForm passes to GetControlNameFromId.
	/// </summary>
	[NodeDefinition( "Group", false, "LanviRa.Resources.Icons, Group", typeof( Icons ), CaptionProperties = "Caption", InternalNameDescription = "ControlName", InternalNameVisible = true )]
	[ControlDef("GroupControl", ControlType_Enum.Group, ControlVisibilityType_Enum.Always, "{InternalName}", true)]
	[ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Group, ControlVisibilityType_Enum.Always, "MainGroupResponsiveTable_{InternalName}", true)]
	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Properties

		/// <summary>
		/// When Caption is empty, InternalCaption falls back to the base caption.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Title")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { this.SetPropertyValue("Caption", value); }
		}

		[NodePropertyDefinition]
		[Description( "Class" )]
		[BaseClassType( BaseClassTypesEnum.Control_Group )]
		[DefaultValueAttribute( "Group_Tabular" )]
		[Category( "Appearance" )]
		public ClassType Theme
		{
			get { return GetClassType( this, "Theme" ); }
			set { this.SetPropertyValue( "Theme", value ); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver( "OnParentChange" )]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only ResponsiveSizes is handled, and it is shown only when the root web form uses
			// the GeneXus18 generator. Any other property name throws, so giving another property
			// a visibility resolver needs a branch here.
			if (propertyName == "ResponsiveSizes")
				return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus18);
			else
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Caption")
			{
				// Inserts a space wherever a lowercase letter is followed by an uppercase one,
				// e.g. InternalName "CustomerGroup" becomes "Customer Group", while "myHTMLGroup"
				// becomes "my HTMLGroup".
				value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			}
			else if (propertyName == "ResponsiveSizes")
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			else
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			// False tells the caller that the resolver produced no default (null).
			return (value != null);
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		public override string InternalCaption
		{
			get { return string.IsNullOrEmpty(Caption) ? base.InternalCaption : Caption; }
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder webform = new StringBuilder();
			// A null Theme is emitted as an empty class name. Children are generated between the
			// begin and end calls, so they end up inside the group.
			webform.Append(WebForm.BeginGroup(InternalName, Theme != null ? Theme.ToString() : string.Empty, Caption));
			WebFormHelper.GenerateAttributesInFormSection(this, ref webform, webFormPart);
			webform.Append(WebForm.EndGroup());
			return webform.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder webform = new StringBuilder();
			webform.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("GroupControl"), Theme != null ? Theme.ToString() : string.Empty, Caption));
			// Children are laid out in a responsive table named from the second ControlDef, sized
			// by ResponsiveSizes.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref webform, webFormPart);
			webform.Append(WebLayoutHelper.EndGroup());
			return webform.ToString();
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// The FiltersNode check comes first, so a group under both a FiltersNode and an
			// AttributesNode gets the filter list, which has only field-level types plus the four
			// containers at the end.
			if(this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Under an AttributesNode, field-level types are offered in addition to the
				// general ones, so TextBlockNode is yielded twice in that case.
				if(this.IsInsideParentType<AttributesNode>())
				{
					yield return typeof(VariableNode);
					yield return typeof(AttributeNode);
					yield return typeof(ActionNode);
					yield return typeof(ActionGroupNode);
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

				// SDTVariableNode is allowed only when the group is inside an SDT.
				if(CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}

			// These four container types are offered in every context, which allows groups to
			// nest.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Inside an attributes or filters section no commands are offered. Elsewhere, the
			// commands add grids, attributes, an SDT or a multiple selection.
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

		public override int GetHelpPageId()
		{
			return 19922;
		}
	}
}
