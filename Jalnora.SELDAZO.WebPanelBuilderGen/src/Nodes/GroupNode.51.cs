/*
 * Defines a designer node for a group container in a web panel layout tree. Its Caption, Theme and
 * ResponsiveSizes properties are stored in the node's property bag, and their defaults and
 * visibility are resolved on request. It emits markup for both the classic and the abstract layout
 * by wrapping the section content between begin-group and end-group calls. Which child node types
 * and which commands it offers depends on whether the group sits inside a filters or attributes
 * section.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using ObjectForgeExports = Jalnora.SELDAZO.ObjectForgeExport;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// GetAbstractWebForm looks up both ControlDef ids through GetControlNameFromId, and their name
	/// templates are built from {InternalName}.
	/// </summary>
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "Caption")]
	[ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Group, ControlVisibilityType_Enum.AsPropertyOnReference, "MainGroupResponsiveTable_{InternalName}", true)]
	[ControlDef("GroupControl", ControlType_Enum.Group, ControlVisibilityType_Enum.AsPropertyOnReference, "{InternalName}", true)]
	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Public Properties

		/// <summary>
		/// When no caption is set, the value comes from the "Caption" branch of GetDefaultValue,
		/// which derives it from InternalName.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[Description("Title")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		[NodePropertyDefinition()]
		[BaseClassType(BaseClassTypesEnum.Group)]
		[Category("Appearance"), Description("Class"), DefaultValue("Group_Tabular")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// Visibility is answered by IsVisibleProperty and the default by GetDefaultValue, so both
		/// methods must keep a "ResponsiveSizes" branch.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion

		#region Interface Methods and Properties

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only ResponsiveSizes has a visibility rule, and it shows only when the root web form
			// uses the responsive design generator; any other name throws, so a new visibility
			// resolver needs its own branch here.
			if (propertyName == "ResponsiveSizes")
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveDesign;
			else
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				case "Caption":
					// Inserts a space wherever a lowercase letter is followed by an uppercase one,
					// so "CustomerOrderList" becomes "Customer Order List", while "XMLData" stays
					// unchanged because it has no lowercase-then-uppercase pair.
					value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
			// The value is always assigned, but the method returns false when the resolver
			// produced null, signalling that no default exists.
			return value != null;
		}

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		public override string InternalCaption
		{
			// Falls back to the base caption when Caption is null or empty.
			get { return string.IsNullOrEmpty(Caption) ? base.InternalCaption : Caption; }
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// A null Theme yields an empty class; the section helper appends its content to the
			// same builder, so it must run between the begin and end calls.
			sb.Append(WebForm.BeginGroup(InternalName, Theme != null ? Theme.ToString() : string.Empty, this.Caption));
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			sb.Append(WebForm.EndGroup());
			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("GroupControl"), Theme != null ? Theme.ToString() : string.Empty, this.Caption));
			// Uses the inner responsive table's control name and the group's ResponsiveSizes,
			// unlike the classic form, which uses InternalName directly.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref sb, webFormPart);
			sb.Append(WebLayoutHelper.EndGroup());
			return sb.ToString();
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Inside a filters section, only these four input-level types plus the four types
			// yielded after the branch can be added.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside an attributes section, the attribute-level types come first, followed by
				// the general layout types below.
				if (this.IsInsideParentType<AttributesNode>())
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
				// SDT variable children are allowed only when the group lies inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}
			// These four types are allowed in every context, so groups can always nest further
			// groups, columns and tabs.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}


		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Inside attributes or filters sections, the node offers no commands at all and the
			// sequence ends empty.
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
		/// <summary>
		/// Returns a constant help page id, independent of the node's state.
		/// </summary>
		public override int GetHelpPageId()
        {
            return 19922;
        }
    }
}
