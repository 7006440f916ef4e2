/*
 * Defines the designer node for a group container in a web panel form, keeping its caption, theme
 * and responsive sizes in the node's property bag. Default values and visibility for those
 * properties are computed on request through GetDefaultValue and IsVisibleProperty. The node
 * renders itself into web form text in two ways, as a classic form or as an abstract responsive
 * layout, each wrapping the generated attributes between a begin and an end group fragment. Its
 * ancestor chain (Filters, Attributes or neither) decides both which child node types it accepts
 * and which commands it offers.
 */
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.CustomTypes;
using System;
using System.ComponentModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Common.Properties;
using Artech.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids "GroupControl" and "GroupMainTabResponsiveTable" declared here are the ones
	/// GetAbstractWebForm passes to GetControlNameFromId.
	/// </summary>
	[ControlDefAttribute("GroupControl", ControlType_Enum.Child, ControlVisibilityType_Enum.AbstractChild, "{InternalName}", true)]
	[ControlDefAttribute("GroupMainTabResponsiveTable", ControlType_Enum.Child, ControlVisibilityType_Enum.AbstractChild, "MainGroupResponsiveTable_{InternalName}", true)]
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons),
		InternalNameDescription = "ControlName",
		InternalNameVisible = true,
		CaptionProperties = "Caption"
	)]
	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		/// <summary>
		/// When unset, the caption is derived in GetDefaultValue from the node's InternalName.
		/// </summary>
		[Description("Title")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[NodePropertyDefinition]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}
		
		[NodePropertyDefinition]
		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.WebGeneral)]
		[DefaultValue("Group_Tabular")]
		[Category("Appearance")]
		public ClassType Theme
		{
			// Read through GetClassType rather than GetPropertyValue, so the value comes back as a
			// ClassType.
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// Visibility is decided by IsVisibleProperty and the default by GetDefaultValue, both
		/// keyed on the name "ResponsiveSizes".
		/// </summary>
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
			if (propertyName == "ResponsiveSizes")
			{
				// Shown only when the root element's web form generator is GeneXus.
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus;
			}

			// Any property name without a resolver here is reported as a designer error, not
			// treated as visible.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
            
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Caption")
			{
				// Inserts a space at each lowercase-to-uppercase boundary, e.g. "CustomerInfo"
				// becomes "Customer Info", while "myHTTPName" becomes "my HTTPName" because
				// uppercase runs are not split.
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
			}
			else if (propertyName == "ResponsiveSizes")
			{
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}
			// A null computed value reports that no default exists.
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
				// An empty or null caption falls back to the base node's caption.
				if (string.IsNullOrEmpty(Caption))
					return base.InternalCaption;
				else
					return Caption;
			}
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			// Begin fragment, attributes, then end fragment, in that order, so the attributes are
			// nested inside the group.
			StringBuilder strWebForm = new StringBuilder();

			//Fragment Begin().
			strWebForm.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGroup(InternalName, Theme != null ? Theme.ToString() : string.Empty, Caption));

			//Attributes
			WebFormHelper.GenerateAttributesInFormSection(this, ref strWebForm, webFormPart);

			//Fragment End().
			strWebForm.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGroup());
			
			return strWebForm.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// The abstract layout uses the control names resolved from the ControlDef ids and the
			// ResponsiveSizes value for its attributes.
			StringBuilder strWebForm = new StringBuilder();

			//Fragment Begin().
			strWebForm.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("GroupControl"), Theme != null ? Theme.ToString() : string.Empty, Caption));

			//Attributes
			WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref strWebForm, webFormPart);
			
			//Fragment End().
			strWebForm.Append(WebLayoutHelper.EndGroup());
			

			return strWebForm.ToString();
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Inside Filters only input, action and text children are allowed besides the types
			// shared by every context.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside Attributes the field-level children are added on top of the general list
				// that follows.
				if (this.IsInsideParentType<AttributesNode>())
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
				// SDT variable children are offered only when this group sits inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}
			// These container types are accepted in every context, so groups can nest.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
			yield break;
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Grid and attribute generation commands are offered only outside both Filters and
			// Attributes; otherwise the sequence is empty.
			if (!this.IsInsideParentType<FiltersNode>())
			{
				if (!this.IsInsideParentType<AttributesNode>())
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
			yield break;
		}

		public override int GetHelpPageId()
		{
			return 19922;
		}
	}
}
