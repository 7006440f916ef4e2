/*
 * Represents a group container in a web panel designer tree and turns it and its children into
 * form markup. Caption, Theme and ResponsiveSizes are kept as named node properties, and
 * GetDefaultValue and IsVisibleProperty answer per-property questions, throwing for names they do
 * not handle. Both form methods open a group, let WebFormHelper write the children's markup inside
 * it, then close it, so the begin, body and end steps must stay in that order. Which child types
 * and commands are offered depends on whether the node sits under a FiltersNode or an
 * AttributesNode.
 */
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Properties;
using Jalnora.Common.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Generators;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helper;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), CaptionProperties = "Caption", InternalNameDescription = "ControlName", InternalNameVisible = true)]
	[ControlDef("GroupControl", ControlType_Enum.Form, ControlVisibilityType_Enum.Translatable, "{InternalName}", true)]
	[ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Form, ControlVisibilityType_Enum.Translatable, "MainGroupResponsiveTable_{InternalName}", true)]

	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		#region NodeProperty

		/// <summary>
		/// Shows the caption when one is set; a null or empty Caption falls back to the base
		/// caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if(!String.IsNullOrEmpty(Caption))
					return Caption;
				else
					return base.InternalCaption;
			}
		}

		[Description("Title")]
		[BaseDesignerNodeDefaultValueResolver(nameof(InternalName))]
		[NodePropertyDefinition]
		public string Caption
		{
			get { return GetPropertyValue<string>(nameof(Caption)); }
			set { SetPropertyValue(nameof(Caption), value); }
		}

		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.Form)]
		[NodePropertyDefinition]
		[DefaultValue("Group_Tabular")]
		[Category("Appearance")]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, nameof(Theme)); }
			set { SetPropertyValue(nameof(Theme), value); }
		}

		[BaseDesignerNodeVisibleResolver(nameof(OnParentChange))]
		[BaseDesignerNodeDefaultValueResolver(nameof(OnAddOrRemoveNode))]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>(nameof(ResponsiveSizes)); }
			set { SetPropertyValue(nameof(ResponsiveSizes), value); }
		}

		#endregion

		#region ICustomPropertyGenerator Interface

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if(propertyName == nameof(ResponsiveSizes))
			{
				// ResponsiveSizes is shown only when the root WebFormNode generates Bootstrap
				// forms.
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Bootstrap;
			}

			// Only ResponsiveSizes has a visibility rule here; asking about any other property
			// name throws.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			if(propertyName == nameof(ResponsiveSizes))
			{
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else if(propertyName == nameof(Caption))
			{
				// Derives a readable title by inserting a space wherever a lowercase letter is
				// followed by an uppercase one, e.g. "CustomerName" becomes "Customer Name". A run
				// of capitals stays together: "MyHTMLPage" becomes "My HTMLPage".
				value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>(nameof(InternalName)), "([a-z])([A-Z])", "$1 $2");
			}
			else
			{
				// Only ResponsiveSizes and Caption have default resolvers; any other name throws.
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			// Reports success only when a value was produced, so a null from the responsive-sizes
			// helper returns false.
			return value != null;
		}
		#endregion

		#region IWebFormGenerator

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			// A null Theme is passed as an empty class string rather than failing.
			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGroup(this.InternalName, Theme != null ? Theme.ToString() : string.Empty, Caption));

			// The children's markup is appended between the group's begin and end markup, so it
			// ends up inside the group.
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGroup());

			return sb.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			// The ids "GroupControl" and "GroupMainTabResponsiveTable" match the ControlDef
			// attributes on this class; the abstract form uses the control names derived from them
			// instead of InternalName directly.
			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGroup(GetControlNameFromId("GroupControl"), Theme != null ? Theme.ToString() : string.Empty, Caption));

			WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref sb, webFormPart);

			sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGroup());

			return sb.ToString();
		}

		#endregion

		#region Protected members

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Inside a filters section only input-style children are allowed, plus the container
			// types appended after this branch.
			if(this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside an attributes section, field-level children are added to the general list
				// below. TextBlockNode is therefore yielded twice in that case.
				if(this.IsInsideParentType<AttributesNode>())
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

				// SDT variable children are offered only when this group lies inside an SDT.
				if(this.IsInsideSDT())
				{
					yield return typeof(SDTVariableNode);
				}
			}

			// These container types are yielded in every branch, so groups, columns and tabs can
			// always nest inside a group.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}
		#endregion

		#region IGetCommands

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Grid and attribute commands are offered only outside attributes and filters
			// sections; inside either, the sequence is empty.
			if(!this.IsInsideParentType<AttributesNode>() && !this.IsInsideParentType<FiltersNode>())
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
		#region Help

		public override int GetHelpPageId()
		{
			return 19922;
		}
		#endregion
	}
}
