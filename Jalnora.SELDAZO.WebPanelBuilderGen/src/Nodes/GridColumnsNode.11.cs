/*
 * Holds the column children of a grid in the web panel designer, and exposes the grid's paging,
 * scrolling, column selection, reordering, freezing and conditional row class settings as node
 * properties. Defaults and visibility for the paging properties come from
 * ContentPagePropertiesBasicFunctions, which receives this node as the IContentPageProperties
 * source. InferGridContentFromAttributes turns candidate attributes into children: SDT fields,
 * attributes or variables, depending on the parent grid's SDT and the useAttributes flag. Web form
 * output joins the output of the children in child order. The IGridElementContent members describe
 * the grid's container and related controls, reading most values from the parent grid node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Xml.Serialization;
using System.ComponentModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.RDDContainer;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.Common.Helpers;
using Jalnora.Common.Collections;
using Jalnora.Architecture.Common.Validation;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generators;
using LanviRa.Utils;
using LanviRa.Utils;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.Common.Posting;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.Architecture.Common.Packages;
using Jalnora.Architecture.Common.Objects;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Helpers.Main;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.BaseClasses;
using Jalnora.SELDAZO.WebPanelBuilderGen.Messages;
using Jalnora.Architecture.Common.Messages;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[IconDef("GridColumns", "LanviRa.Resources.Icons, GridColumns", typeof(Icons))]
	[NodeDefinition("Columns", false,
					"LanviRa.Resources.Icons, GridColumns", typeof(Icons),
					InternalNameVisible = true, ChildrenOrdered = false)]
	public class GridColumnsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IContentPageProperties, INodeIsVisibleProperty,
									IGetAvailableConditionalColumnClasses, IVariablesGenerator, IStandardGridContent, IGridElementContent
	{
		/// <summary>
		/// Read and written by name through the node's property bag. GetDefaultValue and
		/// IsVisibleProperty below both handle the "Page" name.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("Rows Per Page")]
		public int Page
		{
			get { return GetPropertyValue<int>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Page")]
		public PagingMode PagingMode
		{
			get { return GetPropertyValue<PagingMode>("PagingMode"); }
			set { SetPropertyValue("PagingMode", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("PagingMode")]
		public ScrollBar ScrollBar
		{
			get { return GetPropertyValue<ScrollBar>("ScrollBar"); }
			set { SetPropertyValue("ScrollBar", value); }
		}

		/// <summary>
		/// Opciones de paginado numéricas disponibles para el usuario
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("Page:PagingMode")]
		public string PageOptions
		{
			get { return GetPropertyValue<string>("PageOptions"); }
			set { SetPropertyValue("PageOptions", value); }
		}

		/// <summary>
		/// Si es true, mostrará un botón que permitirá al usuario añadir/quitar columnas
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("")]
		public bool AllowRuntimeColumnSelection
		{
			get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
			set { SetPropertyValue("AllowRuntimeColumnSelection", value); }
		}

		/// <summary>
		/// Unlike the properties above, this value is read and written through the shared
		/// AllowRuntimeColumnReorderProperty instance against this.Attributes, not through
		/// GetPropertyValue. FreezeColumnTitles and HorizontalScroll follow the same pattern.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(AllowRuntimeColumnReorderProperty))]
		public RuntimeColumnReorderValue AllowRuntimeColumnReorder
		{
			get { return AllowRuntimeColumnReorderProperty.Instance.GetValue(this.Attributes); }
			set { AllowRuntimeColumnReorderProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(FreezeColumnTitlesProperty))]
		public FreezeColumnTitlesEnum FreezeColumnTitles
		{
			get { return FreezeColumnTitlesProperty.Instance.GetValue(this.Attributes); }
			set { FreezeColumnTitlesProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(HorizontalScrollProperty))]
		public HorizontalScrollEnum HorizontalScroll
		{
			get { return HorizontalScrollProperty.Instance.GetValue(this.Attributes); }
			set { HorizontalScrollProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition]
		public ConditionalThemeClasses ConditionalRowClasses
		{
			get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalRowClasses"); }
			set { SetPropertyValue("ConditionalRowClasses", value); }
		}

        /// <summary>
        /// Returns null when the parent is not a BaseGridNode, because it uses an "as" cast.
        /// </summary>
        public BaseGridNode GetParentBaseGridNode()
        {
            return this.Parent as BaseGridNode;
        }

		/// <summary>
		/// Returns true only when a default was produced. For AllowRuntimeColumnSelection, the
		/// default is the designer settings value of the model, and the result is whether value
		/// ended up non-null. The four paging names return the shared helper's own result. Any
		/// other name leaves value null and returns false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{ 
			value = null;
			
			switch (propertyName) 
			{
				case "AllowRuntimeColumnSelection":
					value = WebPanelDesignerSettings.Get(this.FormDesignerPart.Model).AllowRuntimeColumnSelection;
					break;
				case "Page":
				case "PageOptions":
				case "ScrollBar":
				case "PagingMode":
					return ContentPagePropertiesBasicFunctions.GetDefaultValue(propertyName, this, out value);	
			}
			return value != null;
		}
		/// <summary>
		/// Any property name not listed here throws a WebPanelDesignerException that carries the
		/// name and this node's path. A new property that relies on this resolver needs its own
		/// case.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName) 
			{
				case "Page":
				case "PageOptions":
				case "PagingMode":
				case "ScrollBar":
					return ContentPagePropertiesBasicFunctions.IsVisibleProperty(propertyName, this);
				case "AllowRuntimeColumnSelection":
					// Column selection is shown whenever the parent grid generates grid settings.
					// Otherwise it is shown only when the root web form uses the WPSDTGenerator.
					if (GetParentBaseGridNode().GenerateGridSettings)
						return true;
					else
						return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WPSDTGenerator;
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}
		/// <summary>
		/// True only when the grid has no infinite scroll inside its own scrollbar and the root
		/// form uses WPOutsideSDTGenerator.
		/// </summary>
		public bool ISEnabledFreezeColumnTitlesProperty()
		{
			return (!this.HasInfiniteScrollInGrid()
					&& (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WPOutsideSDTGenerator
			);
		}
		/// <summary>
		/// Both conditions must hold. InfiniteScrolling with ScrollBar.Grid gives true, while
		/// InfiniteScrolling with any other scrollbar gives false.
		/// </summary>
		public bool HasInfiniteScrollInGrid()
		{
			return this.PagingMode == PagingMode.InfiniteScrolling && this.ScrollBar == ScrollBar.Grid;
		}
		public override string ImageName
		{
			get
			{
				return "GridColumns";
			}
		}
		/// <summary>
		/// Splits the comma-separated AvailableConditionalClasses setting and trims each entry, so
		/// "A, B" yields ["A","B"]. An empty setting yields a single empty entry.
		/// </summary>
		public string[] GetAvailableClasses()
		{
			return (((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses).Split(',')
							.Select(s => s.Trim()).ToArray();
		}
		/// <summary>
		/// Casts Parent directly, so it throws when the parent is not a GridNode.
		/// GetParentBaseGridNode returns null in that case instead.
		/// </summary>
		GridNode GridNode
		{
			get { return (GridNode)this.Parent; }
		}
		/// <summary>
		/// Under a MultipleSelectionNode grandparent, only actions, action groups and variables are
		/// allowed. Otherwise the grid adds AttributeNode children when it has no GridSDT and
		/// SDTVariableNode children when it does, plus variables, actions and action groups.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (this.Parent.Parent is MultipleSelectionNode)
			{
				yield return typeof(ActionNode);
				yield return typeof(ActionGroupNode);
				yield return typeof(VariableNode);
				yield break;
			}
			if ((this.Parent as GridNode).GridSDT == null)
				yield return typeof(AttributeNode);
			else
				yield return typeof(SDTVariableNode);
			yield return typeof(VariableNode);
			yield return typeof(ActionNode);
			yield return typeof(ActionGroupNode);
		}

		#region Metodo infiere atributos de grilla
		/// <summary>
		/// A null or empty list adds nothing. Otherwise each attribute is added in list order.
		/// </summary>
		internal void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				foreach (AbstractAttribute att in candidateAttributes)
				{
					AddAttribute(att, useAttributes);
				}
			}
		}
		/// <summary>
		/// A parent grid with a GridSDT takes precedence: every attribute becomes an SDT field
		/// column, whatever useAttributes is.
		/// </summary>
		private void AddAttribute(AbstractAttribute att, bool useAttributes)
		{
            SDTVariableNode c;
			VariableNode v;
			AttributeNode a;

            if ((this.Parent as BaseGridNode).GridSDT != null)
            {
                c = new SDTVariableNode(this, (FormDesignerPart)this.FormDesignerPart);
                c.SDT = (this.Parent as BaseGridNode).GridSDT;
                c.CandidateInternalName = att.CandidateInternalName;
                c.Field = att.Field;
                this.AddNewChild(c);
            }
            else if (useAttributes)
            {
                // With useAttributes set, only attributes based on a KB attribute produce a child.
                // Other kinds are skipped without adding anything.
                if (att.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    a = new AttributeNode(this, (FormDesignerPart)this.FormDesignerPart);
                    a.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                    a.Visible = att.VisibleDefault;
                    this.AddNewChild(a);
                }
            }
            else
            {
                v = new VariableNode(this, (FormDesignerPart)this.FormDesignerPart);
                v.BasedOn = att.BasedOn;
                v.Visible = att.VisibleDefault;
                v.CandidateInternalName = att.Name;
                // The two load flags are independent, so a grid with both a BaseTrn and a
                // DataProvider sets both.
                if ((this.Parent as BaseGridNode).BaseTrn != null)
                    v.LoadFromAttribute = true;
                if ((this.Parent as BaseGridNode).DataProvider != null)
                    v.LoadFromDataProvider = true;
                this.AddNewChild(v);
            }
		}
		#endregion Metodo infiere atributos de grilla
		/// <summary>
		/// Every child must implement IWebFormGenerator, because the foreach casts each one. A
		/// child that does not throws an InvalidCastException.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;

			sb = new StringBuilder();

            foreach (IWebFormGenerator generator in this.Children)
			{
				sb.Append(generator.GetWebForm(webFormPart));
			}
			return sb.ToString();
		}
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb;

			sb = new StringBuilder();

			// Unlike GetWebForm, children that do not implement IAbstractWebFormGenerator are
			// skipped.
			foreach (var generator in this.Children.OfType<IAbstractWebFormGenerator>())
			{
				sb.Append(generator.GetAbstractWebForm(webFormPart));
			}
			return sb.ToString();
		}
        public override int GetHelpPageId()
        {
            return 20551;
        }

        /// <summary>
        /// The grid columns content carries no security condition of its own.
        /// </summary>
        bool IGridElementContent.HasSecurity()
        {
            return false;
        }

        string IGridElementContent.GetOnActiveViewSecurityCondition()
        {
            return null;
        }

        /// <summary>
        /// The code is the parent grid's internal name, so it matches the one used by
        /// GetContainerTableName.
        /// </summary>
        string IGridElementContent.GetCode()
        {
            return this.GridNode.InternalName;
        }

        Image IGridElementContent.GetButtonImage()
        {
            return Jalnora.SELDAZO.Common.Entities.GlobalSettings.GridViewImage;
        }

        string IGridElementContent.GetContainerTableName()
        {
            return ControlNames.GetMainGridContainer(this.GridNode.InternalName);
        }

        /// <summary>
        /// Yields names in a fixed order: the paging container, the settings container, then the
        /// left and right action regions. When the grid has no actions container, enumeration stops
        /// after the first two.
        /// </summary>
        IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
        {
            if (this.GridNode.ShouldGeneratePaging())
                yield return IGridExtensions.PagingControlContainerName(this.GridNode.InternalName);

            if (this.GridNode.ShouldGenerateGridSettings())
                yield return IGridExtensions.SettingsControlContainerName(this.GridNode.InternalName);

            if (this.GridNode.IWebFormActionsContainer == null)
                yield break;

            if (this.HasActionWithPosition("Grid-Associated (Left)"))
                yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Left)"));

            if (this.HasActionWithPosition("Grid-Associated (Right)"))
                yield return this.GridNode.GetControlNameFromId(this.GridNode.GetInternalNameForActionRegion("Grid-Associated (Right)"));
        }

		/// <summary>
		/// Expects GridNode.IWebFormActionsContainer to be non-null, which the caller above checks
		/// first. Also returns true when any export generator marked ShouldBeGenerated sits at the
		/// given region.
		/// </summary>
		public bool HasActionWithPosition(string region)
		{
			if (this.GridNode.IWebFormActionsContainer.HasActionWithPosition(region))
				return true;
			return this.GridNode.ExportGenerators.List
				.Where(g => g.ShouldBeGenerated)
				.FirstOrDefault(x => x.Position == region) != null;
		}


		/// <summary>
		/// Appends nothing to sb.
		/// </summary>
		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
		}


		/// <summary>
		/// This node declares no variables of its own.
		/// </summary>
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varPart)
		{
			return Enumerable.Empty<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable>();
		}

		/// <summary>
		/// Each child is cast to IStandardGridColumn only as the sequence is enumerated, so a
		/// non-column child throws at that point.
		/// </summary>
		IEnumerable<IStandardGridColumn> IStandardGridContent.Columns
		{
			get { return this.Children.Cast<IStandardGridColumn>(); }
		}
		/// <summary>
		/// Exposes the base FormDesignerPart cast to the concrete FormDesignerPart type for
		/// IContentPageProperties consumers.
		/// </summary>
		FormDesignerPart IContentPageProperties.FormDesignerPart
		{
			get { return (FormDesignerPart)this.FormDesignerPart; }
		}
	}
}
