/*
 * Describes a grid's selection summary in the web panel designer and produces its generated form
 * and code. GridSummaryRender chooses between a simple grid and a referenced dynamic layout web
 * panel, and that choice drives property visibility, the icon, the abstract web form and the Load
 * code. Property defaults come from the designer settings or from custom properties stored in the
 * layout's grid XML. UpdateLayoutContent fills each unfilled layout variable slot with a new
 * SelectionSummaryFieldNode and guesses its grid field. Selected key items that no field shows are
 * emitted as hidden variables, and GetInvisibleVariables reports that same set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Attributes;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(Icons), InternalNameVisible = false, ImageProperties = "GridSummaryRender", ManagesChildrenSet = true)]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator,
		INodeIsVisibleProperty, INodeGetDefaultValue,
		ILayoutContent, IDynamicLayoutContentNode,
		IGetCommands, ICanDeleteChildNode
	{
		/// <summary>
		/// Paging mode and scroll bar are fixed strings and do not depend on any property of the
		/// node.
		/// </summary>
		public string GetPagingMode()
		{
			return "OnePageAtATime";
		}

		public string GetScrollBar()
		{
			return "Grid";
		}

		/// <summary>
		/// Only DynamicLayout mode uses the "SelectionSummary" image; Grid and any other value fall
		/// back to "Columns".
		/// </summary>
		public override string ImageName
		{
			get
			{
				if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
					return "SelectionSummary";
				else
					return "Columns";
			}
		}

		/// <summary>
		/// Returns false for every child, so fields can't be deleted one by one;
		/// UpdateLayoutContent creates them from layout slots instead.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return false;
		}

		#region Designer properties

		/// <summary>
		/// Render mode that IsVisibleProperty, GetAbstractWebForm, UpdateLayoutContent and
		/// AppendSelectionSummaryGridLoadCode all switch on.
		/// </summary>
		[NodePropertyDefinition]
		public GridSummaryRender_Enum GridSummaryRender
		{
			get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
			set { SetPropertyValue("GridSummaryRender", value); }
		}

		/// <summary>
		/// Default comes from WebPanelDesignerSettings through GetDefaultValue.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public string NoItemsSelectedCaption
		{
			get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
			set { SetPropertyValue("NoItemsSelectedCaption", value); }
		}

		/// <summary>
		/// Visible only when the parent grid's layout object supports an "all" tab or textblock
		/// (see IsVisibleProperty).
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public string AllItemsCaption
		{
			get { return GetPropertyValue<string>("AllItemsCaption"); }
			set { SetPropertyValue("AllItemsCaption", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public string SelectedItemsCaption
		{
			get { return GetPropertyValue<string>("SelectedItemsCaption"); }
			set { SetPropertyValue("SelectedItemsCaption", value); }
		}

		/// <summary>
		/// Grid mode only; its default is a ClassType built in GetDefaultValue.
		/// </summary>
		[Category("Grid")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public ClassType RemoveItemActionClass
		{
			get { return GetPropertyValue<ClassType>("RemoveItemActionClass"); }
			set { SetPropertyValue("RemoveItemActionClass", value); }
		}

        [Category("DynamicLayout")]
		[NodePropertyDefinition]        
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Udm.Framework.References.ReferenceType.Part)]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			// Every assignment also writes -1 to LastDynamicLayoutStructureVersionNumber, even
			// when the same reference is assigned again.
			set
			{
				SetPropertyValue("DynamicLayout", value);
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

		/// <summary>
		/// IsVisibleProperty always returns false for this one, so it never shows in the designer.
		/// </summary>
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
			set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}

		/// <summary>
		/// The four column counts default to values read from the referenced layout's grid through
		/// GetColumnsForScreenSize, and they are shown only in DynamicLayout mode.
		/// </summary>
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[NodePropertyDefinition]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[NodePropertyDefinition]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[NodePropertyDefinition]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[Category("DynamicLayout")]
        [BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[NodePropertyDefinition]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		/// <summary>
		/// The caption cases assume the node sits under a BaseGridNode that has a
		/// ResponsiveLayoutObject. Its cached LayoutObject then says whether the layout supports a
		/// tab or a textblock.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "AllItemsCaption":
					LayoutObject layoutObject2 = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
					return layoutObject2.SupportsSelectionSummaryAllTab || layoutObject2.SupportsSelectionSummaryAllTextblock;

				case "SelectedItemsCaption":
					LayoutObject layoutObject3 = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
					return layoutObject3.SupportsSelectionSummarySelectedTab || layoutObject3.SupportsSelectionSummarySelectedTextblock;

				// Only Grid mode uses the class. In DynamicLayout mode, ApplyTransformation binds
				// the layout's "Remove" action to the remove variable instead.
				case "RemoveItemActionClass":
					return GridSummaryRender == GridSummaryRender_Enum.Grid;

				case "LastDynamicLayoutStructureVersionNumber":
					return false;

                // The layout reference and column counts only apply to DynamicLayout mode;
                // properties not listed here stay visible.
                case "DynamicLayout":
				case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;

				default:
					return true;
			}
		}

		/// <summary>
		/// Returns true with a value for the listed properties; for any other name, value is null
		/// and false tells the caller no default exists.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "NoItemsSelectedCaption":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
					return true;

				case "AllItemsCaption":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
					return true;

				case "SelectedItemsCaption":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
					return true;

				case "RemoveItemActionClass":
					value = new ClassType(FormDesignerPart.Model, "K2BT_RemoveSelectedItemAction");
					return true;

                // Each column default is read again from the current layout and falls back to 1
                // when nothing is found.
                case "ColumnsExtraSmall":
					value = this.GetColumnsForScreenSize("multi_columns_xs");
					return true;

				case "ColumnsSmall":
					value = this.GetColumnsForScreenSize("multi_columns_sm");
					return true;

				case "ColumnsMedium":
					value = this.GetColumnsForScreenSize("multi_columns_md");
					return true;

				case "ColumnsLarge":
					value = this.GetColumnsForScreenSize("multi_columns_lg");
					return true;
			}

			value = null;
			return false;
		}

		/// <summary>
		/// Loads the layout web panel's web form as XML and reads PATTERN_ELEMENT_CUSTOM_PROPERTIES
		/// from its first grid element. That attribute holds its own XML list of Property elements.
		/// A Property whose Name equals propName gives its Value: a Property named multi_columns_md
		/// with Value 3 makes ColumnsMedium default to 3.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (DynamicLayout != null)
			{
				string webForm = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent;
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(webForm);

				// Only the first grid element in document order is consulted.
				XmlAttribute customProps = doc.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (customProps != null)
				{
                    string cp = customProps.Value;
                    XmlDocument listProps = new XmlDocument();
                    listProps.LoadXml(cp);
                    // Names must match exactly. The Value sibling is parsed with int.Parse, so a
                    // non-numeric value raises FormatException.
                    XmlNode success = listProps.SelectSingleNode("//Property/Name[text()='" + propName + "']");
                    if (success != null)
                    {
                        return int.Parse(success.ParentNode.SelectSingleNode("./Value").InnerText);
                    }

				}
			}

			// The value is 1 when there is no layout, no custom properties attribute or no
			// matching property name.
			return 1;
		}

		#endregion

		/// <summary>
		/// Any render value other than Grid or DynamicLayout yields null.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (GridSummaryRender == GridSummaryRender_Enum.Grid)
				return GetGridAbstractWebForm(webFormPart);
			else if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
				return GetDynamicLayoutAbstractWebForm(webFormPart);
			else
				return null;
		}


		#region Grid SummaryRender

		/// <summary>
		/// Requires DynamicLayout to reference a WebPanel whose FormDesignerPart root is a
		/// LayoutDefinitionRootNode, or the casts fail. The layout's root node then builds the
		/// form, with this node as content under the designer's root WebFormNode. The map it gets
		/// is empty.
		/// </summary>
		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			Dictionary<string, string> transformationMap = GetMethodNameTransformationMap(layoutDefinitionRootNode);
			return layoutDefinitionRootNode.GetGridAbstractWebForm(this, FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, transformationMap);
		}

		/// <summary>
		/// Builds the summary grid from these parts in order: an opening, a remove-action variable
		/// typed by RemoveItemActionClass, one column per field child, a hidden column for each
		/// uncovered key, and the closing.
		/// </summary>
		private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{
			BaseGridNode grid = GetParent<BaseGridNode>();
			StringBuilder sb = new StringBuilder();
			// Only a plain GridNode supplies its own theme; other BaseGridNode kinds get
			// "Grid_WorkWith".
			string theme = grid is GridNode ? grid.Theme.ToString() : "Grid_WorkWith";
			sb.Append(WebLayoutHelper.BeginSimpleGrid(grid.GetControlNameFromId("SelectedItemsGrid"), theme));
			sb.Append(WebLayoutHelper.SimpleGridVariable(grid.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));
			foreach (SelectionSummaryFieldNode selectionSummaryField in GetChildrenByType<SelectionSummaryFieldNode>())
			{
				selectionSummaryField.AppendAbstractGridWebForm(sb, webFormPart);
			}
			// Construye las variables para la selección de keys //
			foreach (var k in grid.GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)))
			{
				Dictionary<string, object> parameterDefinitions = new Dictionary<string, object>();
				parameterDefinitions["ColVisible"] = false;
				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(k.SelectionSummaryVariableName, null, null, (ControlInfo)null, parameterDefinitions));
			}
			sb.Append(WebLayoutHelper.EndSimpleGrid());
			return sb.ToString();
		}

		/// <summary>
		/// Slot name this node itself fills when GetContentNodes offers it as layout content.
		/// </summary>
		public string LayoutSlotName
		{ get { return "Remove"; } }

		/// <summary>
		/// Grid mode always needs the remove-action variable; DynamicLayout mode needs it only when
		/// the layout defines a "Remove" action.
		/// </summary>
		internal bool RequiresDeleteActionVariable()
		{
			return GridSummaryRender == GridSummaryRender_Enum.Grid || (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());
		}

		/// <summary>
		/// Searches only the action nodes directly under the layout's UI elements node; the result
		/// is false when no layout is set.
		/// </summary>
		private bool LayoutHasRemoveAction()
		{
			if (DynamicLayout != null)
			{
				return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>()
					.GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
			}
			return false;
		}

		/// <summary>
		/// Does nothing unless the mode is DynamicLayout and a layout is set. For each layout
		/// variable slot without a field, it creates a field and tries, in order, the primary key,
		/// the description attribute, the image attribute, then domain-based attributes. Each later
		/// preference is tried only while GridFieldName is still empty.
		/// </summary>
		internal void UpdateLayoutContent()
		{
			switch (GridSummaryRender)
			{
				case GridSummaryRender_Enum.DynamicLayout:
					if (DynamicLayout != null)
					{
						BaseGridNode grid = GetParent<BaseGridNode>();
						LayoutDefinitionUIElementsNode layoutDefinition = GetUIElementsNode();
						KBModel model = FormDesignerPart.Model;
						foreach (LayoutDefinitionVariableNode var in layoutDefinition.GetChildrenByType<LayoutDefinitionVariableNode>())
						{
							// Skips slots that any existing field already fills, so repeated calls
							// add only missing slots and keep earlier choices.
							if (!GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != var.InternalName))
								continue;

							SelectionSummaryFieldNode field = new SelectionSummaryFieldNode(this, FormDesignerPart);
							field.LayoutSlotName = var.InternalName;
							if (var.PreferPrimaryKey)
							{
								// Uses the first selected key item; First throws
								// InvalidOperationException when the grid has no selected keys.
								field.GridFieldName = grid.GetSelectedKeyItems().First().InternalName;
							}
							else if (var.PreferDescriptionAttribute)
							{
								// With a base table, the transaction's description attribute is
								// matched by key among grid attributes; without one, among grid
								// variables based on that attribute.
								if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
								{
									if (grid.BaseTrn != null)
									{
										Jalnora.Genexus.Common.Objects.Attribute trnDA = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
										if (trnDA != null)
											field.GridFieldName = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnDA.Key)?.InternalName;
									}
								}
								else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && grid.BaseTrn != null)
								{
									Jalnora.Genexus.Common.Objects.Attribute trnDA = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
									field.GridFieldName = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == trnDA.Key)?.InternalName;
								}

								// Fallback: the first grid item of CHARACTER, VARCHAR or
								// LONGVARCHAR type.
								if (string.IsNullOrEmpty(field.GridFieldName))
								{
									field.GridFieldName = grid.GridItems.FirstOrDefault(a => a.DataType == Jalnora.Genexus.Common.eDBType.CHARACTER || a.DataType == Jalnora.Genexus.Common.eDBType.VARCHAR ||   a.DataType == Jalnora.Genexus.Common.eDBType.LONGVARCHAR)?.InternalName;
								}
							}

							// Image preference follows the same base-table and variable matching
							// as the description, using the transaction's image attribute.
							if (string.IsNullOrEmpty(field.GridFieldName) && var.PreferImageAttribute)
							{
								if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
								{
									if (grid.BaseTrn != null)
									{
										Jalnora.Genexus.Common.Objects.Attribute trnIA = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
										if (trnIA != null)
											field.GridFieldName = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnIA.Key)?.InternalName;
									}
								}
								else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && grid.BaseTrn != null)
								{
									Jalnora.Genexus.Common.Objects.Attribute trnIA = (Jalnora.Genexus.Common.Objects.Attribute)(grid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
									if (trnIA != null)
										field.GridFieldName = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == trnIA.Key)?.InternalName;
								}

								// Fallback: the first grid item of BITMAP type.
								if (string.IsNullOrEmpty(field.GridFieldName))
								{
									field.GridFieldName = grid.GridItems.FirstOrDefault(a => a.DataType == Jalnora.Genexus.Common.eDBType.BITMAP)?.InternalName;
								}
							}

							// Domain preference tries, in turn, a grid attribute whose domain is
							// that domain, then a variable based on the domain's key, then any
							// item with the domain's data type.
							if (string.IsNullOrEmpty(field.GridFieldName) && var.PreferAttributesBasedOnDomain != null)
							{
								Jalnora.Genexus.Common.Objects.Domain domain = var.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
								if (domain != null)
								{
									field.GridFieldName = grid.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == domain)?.InternalName;
									if (string.IsNullOrEmpty(field.GridFieldName))
										field.GridFieldName = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Domain && v.BasedOn.ObjKey == var.PreferAttributesBasedOnDomain.ObjKey)?.InternalName;
									if (string.IsNullOrEmpty(field.GridFieldName))
										field.GridFieldName = grid.GridItems.FirstOrDefault(v => v.DataType == domain.Type)?.InternalName;
								}
							}

							// The field is added even when no preference matched and GridFieldName
							// is still null or empty.
							this.AddNewChild(field);
						}
					}

					break;
			}
		}
		/// <summary>
		/// The null-conditional covers only a root that is not a LayoutDefinitionRootNode; callers
		/// check DynamicLayout first.
		/// </summary>
		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			return (DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		/// <summary>
		/// Same control name that GetGridAbstractWebForm passes to BeginSimpleGrid.
		/// </summary>
		public string GetGridControlName()
		{
			return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGrid");
		}
		/// <summary>
		/// Fixed answers for the generator: no multirow selection variable, a grid is implemented,
		/// and there is neither row selection nor actions.
		/// </summary>
		public string GetMultirowIsSelectedVariableName()
		{
			return null;
		}

		public bool ImplementsGrid()
		{
			return true;
		}

		public bool HasRowSelection()
		{
			return false;
		}

		public bool HasActions()
		{
			return false;
		}

		public string GetUserRegionControlName()
		{
			return InternalName + "_UserRegion";
		}

		/// <summary>
		/// For a parent named Grid1 and layout name Card, the result is
		/// "Grid1_SelectionSummary_Card".
		/// </summary>
		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			//No puedo usar ni el Guid ni el control name especifico del nodo porque usando formula no estan generados y no se pueden obtener desde el layout que los esta pidiendo.
			//Como las ahi de estar generadas cuando se ejecuta el codigo de acyion lo obtengo en tiempo de EJECUCION
			return Parent.InternalName + "_SelectionSummary_" + layoutName;
		}

		public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
		{
			return Enumerable.Empty<string>();
		}

		/// <summary>
		/// Uses the same filter as the hidden columns in GetGridAbstractWebForm, so both report the
		/// same uncovered key variables.
		/// </summary>
		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			return
				GetParent<BaseGridNode>().GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k))
				.Select(a => a.SelectionSummaryVariableName);
		}

		public string GetInvisibleControlsSectionName()
		{
			return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}

		/// <summary>
		/// Returns children that are layout content and have a non-empty slot name, followed by
		/// this node itself under slot "Remove".
		/// </summary>
		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			return Children.Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName)).Cast<IDynamicLayoutContentNode>().Append(this);
		}

        public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}

		/// <summary>
		/// Returns a new empty map on every call, so no method names are renamed for this node.
		/// </summary>
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			Dictionary<string, string> transformationMap = new Dictionary<string, string>();
			return transformationMap;
		}


		/// <summary>
		/// The column getters return the property values, which fall back to the layout-derived
		/// defaults.
		/// </summary>
		public int GetColumnsExtraSmall()
		{
			return ColumnsExtraSmall;
		}
		public int GetColumnsSmall()
		{
			return ColumnsSmall;
		}

		public int GetColumnsMedium()
		{
			return ColumnsMedium;
		}

		public int GetColumnsLarge()
		{
			return ColumnsLarge;
		}

		public DataSelector GetDataSelector()
		{
			return null;
		}

		public string[] GetDataSelectorParameters()
		{
			return null;
		}

		/// <summary>
		/// Every XML node matched by the layout's "Remove" action search expression gets its
		/// "attribute" value replaced with the grid's SelectedItemRemoveAction variable, prefixed
		/// with "&amp;". Nothing changes when the layout has no child named "Remove".
		/// </summary>
		public void ApplyTransformation(System.Xml.XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionActionNode actionNode = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");
			if (actionNode != null)
			{
				foreach (XmlNode node in xml.SelectNodes(actionNode.VariableXpathSearchExpression))
				{
					node.Attributes["attribute"].Value = "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}
		}

		/// <summary>
		/// Not supported here; any call throws.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Maps the layout action's "Action" variable to the grid's remove-action variable, both
		/// prefixed with "&amp;". Dictionary.Add throws ArgumentException if the key is already
		/// present.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			DynamicLayoutActionNode actionNode = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
			if (actionNode != null)
			{
				variableNameMap.Add("&" + actionNode.GetVariableNameFromId("Action"), "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
			}
		}

		#endregion

		/// <summary>
		/// The only command offered is opening the layout.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandOpenLayout();
		}

		#region AppendCode

		/// <summary>
		/// Writes Load code only in DynamicLayout mode with a layout set. It first adds a SetEmpty
		/// call for each field not tied to a grid field, then appends the layout's Load source as
		/// mapped for this node.
		/// </summary>
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			switch (GridSummaryRender)
			{
				case GridSummaryRender_Enum.DynamicLayout:
					{
						if (DynamicLayout == null)
							break;
						foreach (SelectionSummaryFieldNode field in GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
						{
							sb.AppendLine("&" + field.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
						}
						LayoutDefinitionUIElementsNode layoutDefinition = GetUIElementsNode();
						LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)layoutDefinition.FormDesignerPart.RootElement;
						string codeInheritedFromLayout = (layoutDefinition.Parent as LayoutDefinitionRootNode).GetMappedSource(layoutDefinitionRootNode.GetStandardEventNameSourceFromId("Load"), this);
						// Whitespace-only inherited code is dropped, so no empty marker block is
						// written.
						if (!string.IsNullOrEmpty(codeInheritedFromLayout.Trim()))
						{
							sb.AppendLine();
							sb.AppendLine("//+ Code inherited form layout " + DynamicLayout.GetName(FormDesignerPart.Model) + " start");
							sb.AppendLine(codeInheritedFromLayout);
							sb.AppendLine("//- Code inherited form layout " + DynamicLayout.GetName(FormDesignerPart.Model) + " end");
						}
					}
					break;
			} 
		}

		#endregion


		/// <summary>
		/// Fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 21512;
		}
	}
}
