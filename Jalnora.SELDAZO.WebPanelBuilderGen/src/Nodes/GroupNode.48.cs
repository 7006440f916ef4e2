/*
 * Defines the group node of a web panel designer: a titled container whose children and commands
 * depend on where it sits in the node tree. Caption, Theme and ResponsiveSizes are stored through
 * the base node's property bag, and the designer asks GetDefaultValue and IsVisibleProperty about
 * them by property name. GetWebForm and GetAbstractWebForm produce markup for the group. Each
 * writes the group's opening, then its nested content, then its closing into one StringBuilder.
 * The abstract form looks up control names by the ids declared in the ControlDef attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Artech.Genexus.Common.Interop;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common;
using System.ComponentModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Artech.Common.Framework.Organization;
using System.Text.RegularExpressions;
using Artech.Genexus.Common;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region NodeDefinition

	#region NodeComponentDefinition

	#region Control

	// These ids must match the strings passed to GetControlNameFromId in GetAbstractWebForm, or
	// the responsive output cannot resolve its control names.
	[ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "MainGroupResponsiveTable_{InternalName}", true)]
	[ControlDef("GroupControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "{InternalName}", true)]

	#endregion

	#endregion NodeComponentDefinition

	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons),
			InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "Caption")]
	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{

		#region Properties

		/// <summary>
		/// When no caption is set, its default is resolved by name through GetDefaultValue, which
		/// derives it from the internal name.
		/// </summary>
		[NodePropertyDefinition()]
		[Description("Title")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Caption
		{
			
			get { return GetPropertyValue<string>("Caption"); }
			
			set
			{
			SetPropertyValue("Caption", value);
			}
		}

		[NodePropertyDefinition()]
		[DefaultValue("Group_Tabular")]
		[BaseClassType(BaseClassTypesEnum.GroupNode)]
		[Category("Appearance")]
		[Description("Class")]
		public ClassType Theme
		{
			
			// Read through GetClassType instead of GetPropertyValue, and it can be null, so both
			// form generators fall back to an empty class string.
			get { return GetClassType(this, "Theme"); }
			
			set
			{
			SetPropertyValue("Theme", value);
			}
		}

		/// <summary>
		/// Both visibility and default come from this node's own resolvers, IsVisibleProperty and
		/// GetDefaultValue, keyed by the name "ResponsiveSizes".
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			
			get
			{
			return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
			}
			
			set
			{
			SetPropertyValue("ResponsiveSizes", value);
			}
		}

		#endregion Properties

		#region IsVisibleProperty

		/// <summary>
		/// Only "ResponsiveSizes" has a visibility rule here, and any other property name throws a
		/// WebPanelDesignerException naming the property and this node's path.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ResponsiveSizes")
			{
			WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
			// Responsive sizes are shown only when the form's root node uses the responsive web
			// form generator.
			return webFormNode.WebFormGenerator == WebFormGenerators_Enum.ResponsiveWebForm;
			}
			else
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));

		}

		#endregion IsVisibleProperty

		#region GetDefaultValue

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Caption")
			{
				// A space is inserted at each lowercase-to-uppercase boundary, so "CustomerName"
				// becomes "Customer Name". A run of capitals such as "ABCField" has no such
				// boundary and stays unchanged.
				value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			}
			else if (propertyName == "ResponsiveSizes")
			{
				// The default is delegated to the same helper used for attributes sections.
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));

			// Returns false when the resolved default is null, so the caller learns that no
			// default exists.
			return value != null;
		}

		#endregion GetDefaultValue

		#region IGetRowsCells
		public string[][] GetRowsCells()
		{

			return WebFormHelper.GetRowsCells(this);

		}
		#endregion IGetRowsCells

		#region InternalCaption

		public override string InternalCaption
		{
			get
			{
				// An empty caption falls back to the base class caption, so the tree never shows a
				// blank label.
				if (string.IsNullOrEmpty(this.Caption))
					return base.InternalCaption;
				else
					return this.Caption;
			}
		}

		#endregion InternalCaption

		#region GetWebForm

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			{
			// The order is required: the opening must come first so the attributes appended next
			// end up inside the group, and the closing call comes last.
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGroup(this.InternalName, this.Theme != null ? this.Theme.ToString() : string.Empty, this.Caption));
			}
			{
			// The builder is passed by ref so the helper appends the group's contents in place
			// between the opening and closing markup.
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			}
			{
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGroup());
			}
			return sb.ToString();
		}

		#endregion GetWebForm

		#region GetAbstractWebForm
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			{
				// The group is named through the "GroupControl" definition here, while the classic
				// form passes InternalName directly.
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGroup(this.GetControlNameFromId("GroupControl"), this.Theme != null ? this.Theme.ToString() : string.Empty, this.Caption));
			}
			{

				// Child content goes into an inner responsive table named by the
				// "GroupMainTabResponsiveTable" definition and sized by ResponsiveSizes.
				WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("GroupMainTabResponsiveTable"), this.ResponsiveSizes, this, ref sb, webFormPart);

			}
			{
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGroup());
			}

			return sb.ToString();
		}

		#endregion GetAbstractWebForm

		#region Childs

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Inside a filters section only input-like children are offered, along with the four
			// container types added at the end.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside an attributes section, attribute and input children are added on top of
				// the general list below.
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

				// SDT variable children are allowed only when the group lies inside an SDT, as
				// judged by CommonHelpers.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}

			// These four types are yielded in every branch, so groups can always nest and hold
			// columns, tabs and separators.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		#endregion Childs

		#region Commands
		#region IGetCommands

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Within attributes or filters sections the command list is empty.
			if (this.IsInsideParentType<AttributesNode>() || this.IsInsideParentType<FiltersNode>())
			{
				yield break;
			}

			// Elsewhere the eight add-commands are offered in this order: grids, then attributes,
			// then SDT and multiple selection.
			yield return new Commands.CommandAddGridFromTransaction();
			yield return new Commands.CommandAddGridFromDataProvider();
			yield return new Commands.CommandAddGridFromSDT();
			yield return new Commands.CommandAddAttributesFromTransaction();
			yield return new Commands.CommandAddAttributesFromDataProvider();
			yield return new Commands.CommandAddAttributesFromSDT();
			yield return new Commands.CommandAddSDT();
			yield return new Commands.CommandAddMultipleSelection();
		}

		#endregion IGetCommands
		#endregion Commands

		#region GetHelpPageId

		public override int GetHelpPageId()
		{
			return 19922;
		}

		#endregion GetHelpPageId

	}

	#endregion NodeDefinition
}
