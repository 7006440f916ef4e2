/*
 * A designer node for a titled group on a web panel. It keeps its caption, theme and responsive
 * sizes in the node's property bag and resolves their defaults and visibility through the
 * interface methods. It writes its markup in one of two forms. The classic form uses WebForm group
 * tags, and the responsive form uses WebLayoutHelper with control names taken from the ControlDef
 * ids on the class. In both forms the enclosed attribute section is built by WebFormHelper. The
 * node's ancestors decide which child node types it accepts and whether it offers its add
 * commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Genexus.Common.Parts;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Properties.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Responsive, ControlVisibilityType_Enum.Defined, "MainGroupResponsiveTable_{InternalName}", true)]
	[ControlDef("GroupControl", ControlType_Enum.Responsive, ControlVisibilityType_Enum.Defined, "{InternalName}", true)]
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "Caption")]
	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Properties

		/// <summary>
		/// When no caption is stored, the default is resolved through GetDefaultValue from
		/// InternalName.
		/// </summary>
		[Description("Title")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.WebPanel)]
		[Category("Appearance")]
		[DefaultValue("Group_Tabular")]
		[NodePropertyDefinition()]
		public ClassType Theme
		{
			// GetWebForm and GetAbstractWebForm turn a null theme into an empty class string.
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}


		/// <summary>
		/// Visibility is decided by IsVisibleProperty and the default by GetDefaultValue, both
		/// under the name "ResponsiveSizes".
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition()]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion Properties

		#region Interfaces Implementations

		#region IPropertyVisibility Members

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// ResponsiveSizes is the only property this resolver handles. Any other name reaching
			// it throws, so a new property given a visibility resolver attribute needs its own
			// branch here.
			if(propertyName == "ResponsiveSizes")
			{
				// The property is shown only when the root web form node generates with the
				// ResponsivePack generator.
				return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsivePack;
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		#endregion IPropertyVisibility Members

		#region IPropertyRecommendedValue Members

		/// <summary>
		/// Gets the default value
		/// </summary>
		/// <param name="propertyName">Property name</param>
		/// <param name="properties">Property bag</param>
		/// <param name="value">Default value for property</param>
		/// <returns>True if a default value is specified</returns>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Caption":
					// A space is inserted wherever a lowercase letter is followed by an uppercase
					// one, so "ClientAddressList" becomes "Client Address List". Only ASCII
					// letters are matched.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					// A property name with no case here is an error rather than a missing default.
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			// A null from the responsive sizes helper means there is no default, and false is
			// returned.
			return value != null;
		}

		#endregion IPropertyRecommendedValue Members

		#region IGetRowsCell Members
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		#endregion IGetRowsCells Members

		#region IellWrapCommands Members


		/// <summary>
		/// Returns code
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				// A null or empty caption falls back to the base caption, so the node always has a
				// label to show.
				if (string.IsNullOrEmpty(Caption))
					return base.InternalCaption;
				else
					return Caption;
			}
		}

		#endregion IellWrapCommands Members

		#region INodesFormProvider (Provides form markup nodes)
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			// The group tags wrap the attribute section. The builder is passed by reference so the
			// helper appends between the opening and closing tags.
			sb.Append(WebForm.BeginGroup(InternalName, Theme != null ? Theme.ToString() : string.Empty, Caption));

			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

			sb.Append(WebForm.EndGroup());

			return sb.ToString();
		}


		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			// The ControlDef attributes on the class pair these ids with name templates.
			// "GroupControl" uses "{InternalName}" and "GroupMainTabResponsiveTable" uses
			// "MainGroupResponsiveTable_{InternalName}".
			sb.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("GroupControl"), Theme != null ? Theme.ToString() : string.Empty, Caption));

			// ResponsiveSizes is passed explicitly so the inner responsive table follows the
			// group's size setting.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref sb, webFormPart);

			sb.Append(WebLayoutHelper.EndGroup());

			return sb.ToString();
		}
		#endregion INodesFormProvider (Provides valid Web Controls)

		#endregion Interfaces Implementations

		#region Hierarchy

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// The filters check comes first. A group inside a filters section therefore gets only
			// these four types plus the layout containers yielded at the end, even if an
			// attributes section also encloses it.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside an attributes section, field-level nodes are added before the general
				// content types.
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
				// SDT variable children are offered only when the group sits within an SDT
				// context.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}
			// These layout containers are allowed in every context, including nested groups.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		#endregion Hierarchy

		#region Commands
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Inside attributes or filters sections the enumeration yields nothing, so none of
			// these add commands appear there.
			if (!this.IsInsideParentType<AttributesNode>() &&
				!this.IsInsideParentType<FiltersNode>())
			{
				//Grids
				yield return new CommandAddGridFromTransaction();
				yield return new CommandAddGridFromDataProvider();
				yield return new CommandAddGridFromSDT();

				//Attributes
				yield return new CommandAddAttributesFromTransaction();
				yield return new CommandAddAttributesFromDataProvider();
				yield return new CommandAddAttributesFromSDT();

				//Others
				yield return new CommandAddSDT();
				yield return new CommandAddMultipleSelection();
			}
		}
		#endregion Commands

		public override int GetHelpPageId()
		{
			return 19922;
		}
	}
}
