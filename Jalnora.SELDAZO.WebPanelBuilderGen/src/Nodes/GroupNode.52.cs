/*
 * Defines the designer node for a titled group container in a web panel layout. Caption, Theme and
 * ResponsiveSizes are kept in the node's property bag, and the resolver attributes pair with
 * GetDefaultValue and IsVisibleProperty. Markup comes out in two forms: GetWebForm uses WebForm
 * and GetAbstractWebForm uses WebLayoutHelper with control names from the ControlDef ids. Both
 * wrap the nested content produced by WebFormHelper between a begin and an end group. Allowed
 * child types and offered commands narrow when the group sits inside an AttributesNode or a
 * FiltersNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two ControlDef ids declared here are the ones GetAbstractWebForm looks up through
	/// GetControlNameFromId, so renaming either one means changing both places.
	/// </summary>
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(LanviRa.Resources.Icons), CaptionProperties = "Caption", InternalNameDescription="ControlName", InternalNameVisible=true)]
	[ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Cell, ControlVisibilityType_Enum.WhenChildren, "MainGroupResponsiveTable_{InternalName}")]
	[ControlDef("GroupControl", ControlType_Enum.Cell, ControlVisibilityType_Enum.WhenChildren, "{InternalName}")]
	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{

		/// <summary>
		/// When no caption is set, the default comes from the "Caption" case of GetDefaultValue,
		/// which derives it from InternalName.
		/// </summary>
		[Description("Title")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Caption
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<string>("Caption");
			}				
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Caption", value);
			}
		}

		/// <summary>
		/// Read through GetClassType rather than GetPropertyValue; both generators accept a null
		/// result and emit an empty class string in its place.
		/// </summary>
		[DefaultValue("Group_Tabular")]
		[Category("Appearance")]
		[Description("Class")]
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.Group)]
		public ClassType Theme
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetClassType(this, "Theme");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Theme", value);
			}
		}

		/// <summary>
		/// Shown only for the Responsive generator (see IsVisibleProperty), and its default is
		/// computed by WebFormHelper for an attributes section.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				base.SetPropertyValue("ResponsiveSizes", value);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only ResponsiveSizes has a visibility rule here; any other property name throws, so
			// giving another property a visible resolver needs a new branch.
			if (propertyName == "ResponsiveSizes")
			{
				// The cast assumes the designer root is a WebFormNode; any other root type raises
				// InvalidCastException.
				return ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Responsive;
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					// The helper receives this node, so the default can depend on where the group
					// sits in the tree.
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
					break;
				case "Caption":
					// Inserts a space wherever a lowercase letter is followed by an uppercase one,
					// e.g. "OrderLinesGroup" becomes "Order Lines Group", while "ABCGroup" stays
					// unchanged because no lowercase letter precedes an uppercase one.
					value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			// A null result reports that no default was resolved, even though the property name
			// was recognised.
			return (value != null);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}
		
		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when Caption is null or empty, so an unnamed
				// group still shows a label.
				return (!string.IsNullOrEmpty(this.Caption) ? this.Caption : base.InternalCaption);
			}
		}

		#region IWebFormGenerator Members
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// BeginGroup and EndGroup must bracket everything GenerateAttributesInFormSection
			// appends to the same builder, which is why sb is passed by reference.
			sb.Append(WebForm.BeginGroup(InternalName, Theme != null ? Theme.ToString() : string.Empty, Caption));

			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);

			sb.Append(WebForm.EndGroup());

			return sb.ToString();
		}
	
		#endregion
	
		#region IAbstractWebFormGenerator

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// The outer group takes the "GroupControl" name and the inner responsive table the
			// "GroupMainTabResponsiveTable" name, with ResponsiveSizes controlling how the
			// children are laid out.
			sb.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("GroupControl"), Theme != null ? Theme.ToString() : string.Empty, Caption));

			WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("GroupMainTabResponsiveTable"), ResponsiveSizes, this, ref sb, webFormPart);

			sb.Append(WebLayoutHelper.EndGroup());

			return sb.ToString();
		}

		#endregion
	
		#region IGetCommands Members

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Groups inside attributes or filters sections offer no commands; yield break ends the
			// sequence before any command is created.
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
	
	
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Inside filters only input-style children are allowed; every branch still reaches the
			// shared tail below.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside an attributes section the field-type children are added before the
				// general list.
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

				// SDTVariableNode is offered only when the group lies within an SDT.
				if (CommonHelpers.IsInsideSDT(this))
					yield return typeof(SDTVariableNode);
			}

			// These four types are yielded in every case, so groups can always nest, split into
			// columns or tabs, or take a separator.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			// Fixed help page identifier returned for every group node.
			return 19922;
		}
	}
}
