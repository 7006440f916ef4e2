/*
 * Represents a group of controls in the web panel designer. It stores Caption, Theme and
 * ResponsiveSizes as node properties and resolves defaults and visibility for some of them. It
 * emits the group's markup by wrapping a WebFormHelper call between begin-group and end-group
 * strings. GetWebForm produces the classic form and GetAbstractWebForm produces the responsive
 * layout, which uses the control names declared in the ControlDef attributes. Whether the group
 * has a FiltersNode or AttributesNode ancestor decides which child node types and which designer
 * commands it offers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts.SDPanel;
using Artech.Genexus.Common.Entities;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Entities;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Validation;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// GetAbstractWebForm looks up both of these ids through GetControlNameFromId, so renaming an
	/// id here means changing those calls as well.
	/// </summary>
	[ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.SomeRowsInTable, ControlVisibilityType_Enum.Visible, "MainGroupResponsiveTable_{InternalName}", true)]
	[ControlDef("GroupControl", ControlType_Enum.SomeRowsInTable, ControlVisibilityType_Enum.Visible, "{InternalName}", true)]
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "Caption")]
	public class GroupNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		/// <summary>
		/// When no caption is stored, GetDefaultValue supplies one derived from InternalName.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[Description("Title")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.WEB_ONLY)]
		[Category("Appearance")]
		[DefaultValue("Group_Tabular")]
		[NodePropertyDefinition]
		public ClassType Theme
		{
			// Theme is read through GetClassType rather than GetPropertyValue and can be null,
			// which is why both generators test it before calling ToString.
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// The default comes from the "ResponsiveSizes" branch of GetDefaultValue, and visibility
		/// comes from IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#region IAbstractWebFormGenerator Members

		/// <summary>
		/// Only "ResponsiveSizes" has a visibility rule: it is shown only when the root web form
		/// uses the Responsive generator. Any other property name throws, so a new property given a
		/// visible resolver needs its own branch here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ResponsiveSizes")
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		#region INodeGetDefaultValue Members

		/// <summary>
		/// Handles only "ResponsiveSizes" and "Caption" and throws for any other name. It returns
		/// true only when a non-null default was produced.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "ResponsiveSizes")
			{
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else if(propertyName == "Caption")
			{
				// Inserts a space wherever a lowercase letter is followed by an uppercase one. For
				// example "myGroupName" becomes "my Group Name", while "ABCGroup" stays unchanged
				// because it has no lowercase-to-uppercase pair.
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			}
			else
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));

			return value != null;
		}
		#endregion

		#endregion

		#region IGetRowsCells Members

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		#endregion

		/// <summary>
		/// Shows the Caption when it is non-empty; otherwise it falls back to the base caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				//Group overrides the internal caption of the base class
				if (string.IsNullOrEmpty(Caption))
					return base.InternalCaption;

				return Caption;
			}
		}

		#region IGenerator Members

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder parameters = null;

			parameters = new StringBuilder();
			// A null Theme is emitted as an empty class name.
			parameters.Append(WebForm.BeginGroup(InternalName, Theme != null ? Theme.ToString() : string.Empty, Caption));
			// The builder is passed by ref, so the helper's appended content lands between the
			// begin and end markers. EndGroup must be appended afterwards so the group closes
			// after its contents.
			WebFormHelper.GenerateAttributesInFormSection(this, ref parameters, webFormPart);
			parameters.Append(WebForm.EndGroup());

			return parameters.ToString();
		}
		#endregion

		#region IAbstractWebFormGenerator Members

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder parameters = null;

			parameters = new StringBuilder();
			// The outer group is named from the "GroupControl" id.
			parameters.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("GroupControl"), Theme != null ? Theme.ToString() : string.Empty, Caption));
			// The inner responsive table is named from the "GroupMainTabResponsiveTable" id and
			// laid out using this node's ResponsiveSizes.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref parameters, webFormPart);
			parameters.Append(WebLayoutHelper.EndGroup());
			return parameters.ToString();
		}
		#endregion

		#region EI Antiguo

		/// <summary>
		/// The FiltersNode test runs first. Inside filters, only variables, actions, combos and
		/// text blocks are allowed, plus the four container types yielded at the end. Elsewhere the
		/// general list is offered, with extra field kinds added when inside an AttributesNode.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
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
				// SDT variables are offered only when the group lies inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			// These four layout types are yielded in every case.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		#endregion

		#region IGetCommands Members

		/// <summary>
		/// Returns no commands when the group is inside an AttributesNode or a FiltersNode.
		/// Otherwise it returns eight commands for adding grids, attributes, SDTs and multiple
		/// selection.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (this.IsInsideParentType<AttributesNode>())
				yield break;

			if (this.IsInsideParentType<FiltersNode>())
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
		/// Fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19922;
		}

	}
}
