/*
 * Represents a tab in the web panel designer tree and turns it into web form markup. It registers
 * two table controls through its ControlDef attributes. The abstract form places responsive
 * attributes on one of those tables, and the regular form emits the node's attribute section, both
 * built by WebFormHelper. Ancestor FiltersNode or AttributesNode nodes narrow the child types it
 * accepts and suppress its add commands. Description and ResponsiveSizes live in the node's
 * property bag, and their defaults and visibility come from GetDefaultValue and IsVisibleProperty,
 * which throw for any other property name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Resources;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Collections;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Resources;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The {InternalName} placeholder makes the control names unique per tab, and CaptionProperties
	/// ties the displayed caption to Description.
	/// </summary>
	[NodeDefinition("Tab", false, "LanviRa.Resources.Icons, Tab", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Description")]
	[ControlDef("TabControl", ControlType_Enum.TABLE, ControlVisibilityType_Enum.STATIC, "{InternalName}_TabControl", true)]
	[ControlDef("MainTabResponsiveTable", ControlType_Enum.TABLE, ControlVisibilityType_Enum.STATIC, "MaintabResponsiveTable_{InternalName}", true)]
	public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
	{
		#region IGetRowsCells


		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}


		#endregion

		#region IAbstractWebFormGenerator

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			var sb = new StringBuilder();
			// The table name is resolved from the "MainTabResponsiveTable" ControlDef id declared
			// above, and the helper appends into sb through the ref argument.
			WebFormHelper.GenerateResponsiveAttributesInFormSection(GetControlNameFromId("MainTabResponsiveTable"), ResponsiveSizes, this, ref sb, webFormPart);
			return sb.ToString();
		}

		#endregion

		#region IWebFormGenerator

		public string GetWebForm(WebFormPart webFormPart)
		{
			var sb = new StringBuilder();
			WebFormHelper.GenerateAttributesInFormSection(this, ref sb, webFormPart);
			return sb.ToString();
		}

		#endregion

		#region Support Childs

		/// <summary>
		/// Child types depend on the nearest relevant ancestor: under FiltersNode only simple field
		/// types are allowed, while under AttributesNode the field types come before the general
		/// content list.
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

				// Structured-data variables are offered only when this tab sits inside an SDT
				// context.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}

			// These layout containers are yielded in every branch, so a tab can always hold
			// groups, columns, nested tabs and separators.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
			yield break;
		}
		#endregion
		#region IGetCommands Members

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// A tab under an AttributesNode or FiltersNode offers no commands, so grids and
			// attribute blocks cannot be added there.
			if (this.IsInsideParentType<AttributesNode>())
			{
				yield break;
			}
			if (this.IsInsideParentType<FiltersNode>())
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
			yield break;
		}

		#endregion

		#region Properties

		/// <summary>
		/// The resolver attribute links this default to GetDefaultValue, which copies InternalName
		/// from the property bag.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeDefaultValueResolverAttribute("InternalName")]
        [Description("Title")]
		public string Description
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
			{
				return GetPropertyValue<string>("Description");
			}
			set
			{
				SetPropertyValue("Description", value);
			}
		}

		/// <summary>
		/// These attributes route visibility to IsVisibleProperty and the default value to
		/// GetDefaultValue under the "ResponsiveSizes" name.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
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

		#endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// ResponsiveSizes is shown only when the root web form uses the WIDGET generator;
			// other generators hide it.
			if (propertyName == "ResponsiveSizes")
			{
				var webFormAux = (this.FormDesignerPart.RootElement as WebFormNode);
				if (webFormAux.WebFormGenerator != WebFormGenerators_Enum.WIDGET)
				{
					return false;
				}
				else
				{
					return true;
				}
			}

			// Any other property name has no visibility rule here, so the error reports the name
			// and this node's Path.
			throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Description reports success even when InternalName is null or empty.
			if (propertyName == "Description")
			{
				value = properties.GetPropertyValue<string>("InternalName");
				return true;
			}
			// For ResponsiveSizes, a null result from the helper makes the method return false,
			// meaning no default is supplied.
			if (propertyName == "ResponsiveSizes")
			{
				value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
			}
			else
			{
				throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			return (value != null);
		}

		public override string InternalCaption
		{
			
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
			{
				// A null or empty Description falls back to the base caption, so a tab with
				// Description "" shows base.InternalCaption.
				return (string.IsNullOrEmpty(Description)) ? base.InternalCaption : Description;
			}
		}

		public override int GetHelpPageId()
		{
			return 19978;
		}
	}
}
