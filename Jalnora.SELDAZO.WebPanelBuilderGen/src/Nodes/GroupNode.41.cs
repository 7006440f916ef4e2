/*
 * Defines the designer node for a titled group in a web panel layout. It keeps Caption, Theme and
 * ResponsiveSizes in the node's named property bag, and resolves their defaults and visibility on
 * request. It renders itself in two ways: classic web form markup keyed by the internal name, or
 * abstract layout markup keyed by the control names declared on the class. In both cases the
 * helper appends the contained children between begin and end group markup. Which child node types
 * and commands are offered depends on whether the group sits inside a filters section, an
 * attributes section or an SDT.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Genexus.Common.Objects.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids of the two control definitions, "GroupControl" and "GroupMainTabResponsiveTable",
	/// are the keys that GetAbstractWebForm passes to GetControlNameFromId, so renaming either one
	/// breaks abstract generation.
	/// </summary>
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons),
				   InternalNameDescription = "ControlName",
				   CaptionProperties = "Caption",
				   InternalNameVisible = true)]
	[ControlDef("GroupControl", type: ControlType_Enum.Panel,
	                visibility: ControlVisibilityType_Enum.VisibleInLayoutManager,
	                internalName: "{InternalName}",
	                isDefault: true)]
	[ControlDef("GroupMainTabResponsiveTable", type: ControlType_Enum.Panel,
	                visibility: ControlVisibilityType_Enum.VisibleInLayoutManager,
	                internalName: "MainGroupResponsiveTable_{InternalName}",
	                isDefault: true)]
	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		[NodePropertyDefinition()]
		[Description("Title")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		[NodePropertyDefinition()]
		[Category("Appearance")]
		[Description("Class")]
		[DefaultValue("Group_Tabular")]
		[BaseClassType(BaseClassTypesEnum.Generic)]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		// Visibility methods 
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// ResponsiveSizes is shown only when the root element, read as a WebFormNode, uses the
			// GeneXus generator.
			if (propertyName == "ResponsiveSizes")
			{
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus;
			}

			// Only ResponsiveSizes has a visibility rule here, so any other property name that
			// reaches this method throws.
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		// Default methods 
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Caption":
					// A space is inserted at each lowercase-to-uppercase boundary of the internal
					// name, so "CustomerName" becomes "Customer Name", while "ABCDef" has no such
					// boundary and stays unchanged.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			// The method reports success only when a non-null default was produced, so a null
			// ResponsiveSizes default counts as unresolved.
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
				// A null or empty Caption falls back to the base caption, so the node still has a
				// display text in the designer.
				if (string.IsNullOrEmpty(Caption))
					return base.InternalCaption;
				else
					return Caption;
			}
		}

		/// <summary>
		/// The StringBuilder is passed by reference, so the helper appends the children's markup
		/// between the begin and end markup written here.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sB = null;
			if (true)
			{
				sB = new StringBuilder();
				// A null Theme becomes an empty class string instead of failing.
				sB.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGroup(this.InternalName, Theme?.ToString() ?? String.Empty, Caption));
				// generate attributes, etc.
				WebFormHelper.GenerateAttributesInFormSection(this, ref sB, webFormPart);
				sB.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGroup());
			}

			return sB.ToString();
		}

		/// <summary>
		/// This variant names the group and its inner responsive table by their declared control
		/// names rather than by InternalName, and it passes ResponsiveSizes on so the children are
		/// laid out responsively.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sB = null;
			if (true)
			{
				sB = new StringBuilder();
				sB.Append(WebLayoutHelper.BeginGroup(this.GetControlNameFromId("GroupControl"), Theme?.ToString() ?? String.Empty, Caption));

				// generate attributes, etc.
				WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref sB, webFormPart);

				sB.Append(WebLayoutHelper.EndGroup());
			}

			return sB.ToString();
		}

		//Generators support methods 
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			BaseDesignerNode parent = this;

			// The filters check comes first, so a group inside a filters section that is also
			// inside an attributes section gets only the filter set.
			if (parent.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside an attributes section, field-level nodes are offered in addition to the
				// general content nodes that follow.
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

				// SDT variables can be added only when the group lies inside an SDT.
				if (CommonHelpers.IsInsideSDT(parent))
				{
					yield return typeof(SDTVariableNode);
				}
			}

			// Groups, columns, tabs and separators are allowed in every context, so layouts can
			// nest.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			BaseDesignerNode parent = this;

			// Inside attributes or filters sections the group offers no commands, so grids and
			// attribute sets can't be added from there.
			if (parent.IsInsideParentType<AttributesNode>() || parent.IsInsideParentType<FiltersNode>())
			{
				yield break;
			}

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
