/*
 * Defines the designer node for a single tab in a web panel layout. Its Description and
 * ResponsiveSizes values live in the node's property bag, which the designer fills through the
 * default and visibility resolvers named in the attributes. GetDefaultValue and IsVisibleProperty
 * answer those resolvers. GetWebForm and GetAbstractWebForm build their HTML through
 * WebFormHelper. The child types and commands offered depend on whether the tab sits inside a
 * FiltersNode or AttributesNode ancestor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Xml.Serialization;
using System.Windows.Forms;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Tab"
		, false
		, "LanviRa.Resources.Icons, Tab"
		, typeof(Icons)
		, InternalNameVisible = false
		, CaptionProperties = "Description")]
	[ControlDef("TabControl", ControlType_Enum.STATIC_TABLE, ControlVisibilityType_Enum.TABLE_CELL, "{InternalName}_TabControl", true)]
	[ControlDef("MainTabResponsiveTable", ControlType_Enum.STATIC_TABLE, ControlVisibilityType_Enum.TABLE_CELL, "MaintabResponsiveTable_{InternalName}", true)]
	public class TabNode : BaseDesignerNode, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Properties

		/// <summary>
		/// Its default comes from the "Description" case of GetDefaultValue, which copies
		/// InternalName. InternalCaption falls back to the base caption when this is empty.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		[Description("Title")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		// Opcionalmente se puede implementar el metodo IsVisibleProperty (ver Métodos)
		// para determinar si una propiedad es visible o no.


		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only "ResponsiveSizes" has a case here. Any other name throws
			// WebPanelDesignerException, so a new property given a visible resolver needs its own
			// case.
			switch (propertyName)
			{
				case "ResponsiveSizes":
					// Visibility is decided by the root form, not the tab: the sizes show only
					// when the root WebFormNode uses the Absolute generator.
					WebFormNode parent = this.FormDesignerPart.RootElement as WebFormNode;
					return parent.WebFormGenerator == WebFormGenerators_Enum.Absolute;

				default:
					// Passing the property name and this node's Path makes the message identify
					// which node lacks a resolver.
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}
		#endregion

		#region Métodos

		// Opcionalmente se puede implementar el metodo GetDefaultValue
		// para sobreescribir el valor por defecto de cualquiera de las propiedades 
		// definidas anteriormente.

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// "Description" always reports true, even if InternalName is null. "ResponsiveSizes"
			// breaks out to the final check instead, so it reports true only when the helper
			// returned a non-null value.
			switch (propertyName)
			{
				case "Description":
					value = properties.GetPropertyValue<string>("InternalName");
					return true;

				case "ResponsiveSizes":
			
						value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(this); ;
						break;
				

				default:
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
			return value != null;
		}


		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells(this);
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder html = new StringBuilder();
			
			// The helper appends into the shared builder through ref, and the whole section comes
			// back as one string.
			WebFormHelper.GenerateAttributesInFormSection(this, ref html, webFormPart);
			return html.ToString();
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder html = new StringBuilder();
			Node parentNode = this;			

			// The control name resolves from the MainTabResponsiveTable ControlDef pattern, so
			// with InternalName "Tab1" it becomes "MaintabResponsiveTable_Tab1".
			WebFormHelper.GenerateResponsiveAttributesInFormSection(
				this.GetControlNameFromId("MainTabResponsiveTable"),

				this.ResponsiveSizes,
				parentNode,
				ref html,
				webFormPart);
			return html.ToString();
		}

		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			// A FiltersNode ancestor takes precedence over an AttributesNode one. Inside filters
			// only these four input-style types are offered, plus the four containers added at the
			// end.
			if (this.IsInsideParentType<FiltersNode>())
			{
				yield return typeof(VariableNode);
				yield return typeof(ActionNode);
				yield return typeof(ComboNode);
				yield return typeof(TextBlockNode);
			}
			else
			{
				// Inside an attributes section, field-level types are offered in addition to the
				// full list below, so TextBlockNode appears twice in the sequence.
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
				// SDTVariableNode is offered only when the tab lies inside an SDT.
				if (CommonHelpers.IsInsideSDT(this))
				{
					yield return typeof(SDTVariableNode);
				}
			}
			// These four layout containers are offered in every case.
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(LineSeparatorNode);
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
            // Tabs inside an attributes or filters section offer no commands. Elsewhere, eight add
            // commands are yielded in this order.
            if (this.IsInsideParentType<AttributesNode>() || this.IsInsideParentType<FiltersNode>())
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
		#endregion
		
		#region Overriden Properties

		public override string InternalCaption
		{
			get
			{
				// A null or empty Description falls back to the base caption, so a tab without a
				// title still shows a name.
				if (String.IsNullOrEmpty(Description))
				{
					return base.InternalCaption;
				}
				else
					return this.Description;
			}
		}

		public override int GetHelpPageId()
		{
			return 19978;
		}
		#endregion

	}


}
