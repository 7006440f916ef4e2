/*
 * Defines the designer node for a titled group block in a web panel. Its caption, theme class and
 * responsive sizes are kept in the base node's property bag, and default values and visibility are
 * resolved by property name. GetWebForm wraps the section's attributes between group begin and end
 * markup. GetAbstractWebForm builds a layout group holding a responsive table. The node also
 * limits which child node types and add-commands are offered, depending on whether it sits inside
 * a filters or attributes node.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using System.ComponentModel;
	using Jalnora.Common.Properties;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
	using LanviRa.Resources;
	using Jalnora.Genexus.Common.Helpers;
	using LanviRa.Resources.Properties;
	using Jalnora.Architecture.Common.Helpers;
	using Jalnora.Genexus.Common.CustomTypes;

	/// <summary>
	/// The two ControlDef ids are the keys GetAbstractWebForm passes to GetControlNameFromId, so
	/// renaming an id means changing the matching call.
	/// </summary>
	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons),
	 InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "Caption")]

	[ControlDef("GroupControl", ControlType_Enum.Block, ControlVisibilityType_Enum.Development, "{InternalName}", true)]
	[ControlDef("GroupMainTabResponsiveTable", ControlType_Enum.Block, ControlVisibilityType_Enum.Development, "MainGroupResponsiveTable_{InternalName}", true)]
	public class GroupNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IGetCommands, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Node properties

		[NodePropertyDefinition]
		[Description("Title")]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		[NodePropertyDefinition]
		[Description("Class")]
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.Generic)]
		[DefaultValue("Group_Tabular")]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set
			{
				SetPropertyValue("ResponsiveSizes", value);
			}
		}
		#endregion

		#region IIsVisibleProperty Members
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only ResponsiveSizes has a visibility resolver; any other name throws, so giving
			// another property a visible resolver needs a branch here.
			if (propertyName == "ResponsiveSizes")
			{
				// The cast assumes the root element is a WebFormNode. The property shows only when
				// that form is generated as a WebPanel.
				return ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.WebPanel;
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		#endregion

		#region IGetDefaultValue Members
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Caption":
					// Inserts a space wherever a lowercase letter is followed by an uppercase one,
					// so "CustomerName" becomes "Customer Name", while "ABCode" stays unchanged.
					value = System.Text.RegularExpressions.Regex.Replace((string)properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					break;
                case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                    break;
                default:
					// Any property without a case here throws rather than returning false.
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			// default(object) is null, so this reports true whenever the resolver produced a
			// non-null value.
			return value != default(object);
		}

		#endregion
		
		#region IGetRowsCells Members

		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		#endregion

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when Caption is null or empty.
				if (string.IsNullOrEmpty(Caption))
					return base.InternalCaption;
				else
					return Caption;
			}
		}

		#region IGetWebForm Members

		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder webForm = new StringBuilder();
			// A null Theme becomes an empty class string instead of failing.
			webForm.Append(WebForm.BeginGroup(this.InternalName, this.Theme != null ? this.Theme.ToString() : string.Empty, Caption));

            // The attributes are appended between BeginGroup and EndGroup, so this call must stay
            // between the two appends for the group to enclose them.
            WebFormHelper.GenerateAttributesInFormSection(this, ref webForm, webFormPart);

			webForm.Append(WebForm.EndGroup());

			return webForm.ToString();
		}
		#endregion

		#region IGetAbstractWebForm Members

		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder webForm = new StringBuilder();
			webForm.Append(WebLayoutHelper.BeginGroup(GetControlNameFromId("GroupControl"), this.Theme != null ? this.Theme.ToString() : string.Empty, Caption));

            // The responsive table is named from the second ControlDef id and is sized by
            // ResponsiveSizes.
            WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("GroupMainTabResponsiveTable"), this.ResponsiveSizes, this, ref webForm, webFormPart);

			webForm.Append(WebLayoutHelper.EndGroup());

			return webForm.ToString();
		}
		#endregion

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// Inside filters, only input-like children are allowed, plus the four container types
			// yielded at the end.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside attributes, field-level types are added and the general set below is
				// still offered, so TextBlockNode is yielded twice in that case.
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

				// SDTVariableNode is allowed only when the node is inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}

			// These four types are allowed in every context, which is what permits groups to nest.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}
		#region IGetCommands Members

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Commands are offered only outside both attributes and filters nodes; otherwise the
			// sequence is empty.
			if (!this.IsInsideParentType<AttributesNode>() && !this.IsInsideParentType<FiltersNode>())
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

		public override int GetHelpPageId()
		{
			return 19922;
		}

	}
}
