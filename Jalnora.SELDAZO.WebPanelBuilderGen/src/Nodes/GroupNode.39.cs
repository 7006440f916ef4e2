/*
 * Represents a titled group container in a web panel designer tree and turns it into web form
 * markup. Caption, Theme and ResponsiveSizes are kept in the node's property bag under their own
 * names, with the defaults and visibility for some of them resolved through this class's resolver
 * methods. Two output paths exist: GetWebForm wraps the legacy attributes section in group
 * begin/end markup, and GetAbstractWebForm wraps a responsive section named after the node's
 * ControlDef ids. Which child node types and add commands are offered depends on whether the group
 * sits inside a FiltersNode or an AttributesNode.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Controls;
using Jalnora.Genexus.Common.CustomTypes;
using System.Collections;
using System.Linq;
using Jalnora.Common.Helpers.Text;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.CommandHandlers;
using Jalnora.Common.CrossPlatform;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.GXplorer.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.UI.WebFormDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids "GroupControl" and "GroupMainTabResponsiveTable" declared below are the ones
	/// GetAbstractWebForm passes to GetControlNameFromId, so renaming either needs both places
	/// changed.
	/// </summary>
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), CaptionProperties = "Caption", InternalNameDescription = "ControlName", InternalNameVisible=true)]
	[ControlDef("GroupControl", ControlType_Enum.Group, ControlVisibilityType_Enum.Required, "{InternalName}", true)]
	[ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Group, ControlVisibilityType_Enum.Required, "MainGroupResponsiveTable_{InternalName}", true)]	
	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Properties

		[Description("Title")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Caption
		{
			// The bag key must match the string used by GetDefaultValue and the resolver
			// attributes.
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		[Category("Appearance")]
		[DefaultValue("Group_Tabular")]
		[Description("Class")]
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.Default)]
		public ClassType Theme
		{
			// Read through GetClassType rather than GetPropertyValue, while the setter stores the
			// value directly under "Theme".
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}


		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		#endregion

		#region INodeIsVisibleProperty Members

		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					// ResponsiveSizes is shown only when the root WebFormNode uses the Legacy
					// generator and is hidden for any other generator.
					if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Legacy)
						return true;
					else
						return false;
				default:
					// Every property other than ResponsiveSizes throws, so no other property may
					// name this method as its visibility resolver.
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}

		}

		#endregion

		#region INodeGetDefaultValue Members

		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Caption":
					// Inserts a space wherever a lowercase letter is followed by an uppercase one,
					// so "CustomerName" becomes "Customer Name" while "HTTPServer" stays
					// unchanged.
					value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
					break;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			// Reports false when a resolver produced null, for example if the responsive sizes
			// helper returns no value.
			return (value != null);
		}

		#endregion

		#region IGetRowsCells Members

		public string[][] GetRowsCells()
		{
			return (string[][])WebFormHelper.GetRowsCells(this);
		}

		#endregion
		

		#region Overrides

		public override string InternalCaption
		{
			get
			{
				// A null or empty Caption falls back to the base caption, so the tree always shows
				// some label.
				if (string.IsNullOrEmpty(Caption))
					return base.InternalCaption;
				else
					return Caption;
			}
		}
		#endregion

		#region IWebFormGenerator Members
		
		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder aux = new StringBuilder();
			// A null Theme is written as an empty class name rather than failing.
			aux.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGroup(InternalName, (Theme != null ? Theme.ToString() : string.Empty), Caption));
			// The helper appends this group's content into the same builder through ref, so it
			// must run between the begin and end group calls to land inside the group.
			WebFormHelper.GenerateAttributesInFormSection(this, ref aux, webFormPart);
			aux.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGroup());
			return aux.ToString();
		}
		#endregion

		#region IAbstractWebFormGenerator Members

		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder aux = new StringBuilder();
			aux.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGroup(this.GetControlNameFromId("GroupControl"), (Theme != null ? Theme.ToString() : string.Empty), Caption));
			// The responsive table name and the group control name both come from the ControlDef
			// templates on the class, keeping generated names tied to the node's InternalName.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(this.GetControlNameFromId("GroupMainTabResponsiveTable"), this.ResponsiveSizes, this, ref aux, webFormPart);
			aux.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGroup());
			return aux.ToString();
		}

		#endregion

		#region Child types

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Inside a filters section only the four filter-friendly leaf types are added, and
			// none of the full content list.
			if (IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside an attributes section the leaf types, including AttributeNode, are
				// offered in addition to the full content list below.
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
				// SDTVariableNode is offered only when the group is somewhere inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}
			// These layout types are allowed in every context, so groups can nest within each
			// other and within columns and tabs.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		#endregion

		#region IGetCommands Members

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Inside an attributes or filters section no commands are returned at all, since the
			// add-grid and add-attributes commands only apply at the general layout level.
			if (!IsInsideParentType<AttributesNode>() && !IsInsideParentType<FiltersNode>())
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

		#endregion

		/// <summary>
		/// Returns the fixed help page id for this node type.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 19922;
		}
	}
}
