/*
 * A designer node for the selection summary of a grid, which is rendered either as a plain grid or
 * through a referenced layout web panel, depending on GridSummaryRender. Its settings live in the
 * node's property bag, and IsVisibleProperty and GetDefaultValue decide which of them are shown
 * and what values they start with. GetAbstractWebForm picks the render path. Grid mode builds a
 * simple grid from the field children and hidden key columns. Layout mode hands this node to the
 * layout definition, which calls back into the content-node methods and transformation hooks
 * below. UpdateLayoutContent creates field children for layout slots that are still unmapped, and
 * AppendSelectionSummaryGridLoadCode writes the matching load code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Controls.KBForm.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Declares the designer node; ManagesChildrenSet is set together with CanDeleteChild refusing
	/// deletion, and field children are added by UpdateLayoutContent.
	/// </summary>
	[NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "GridSummaryRender", ManagesChildrenSet = true)]
	public class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
	{
		/// <summary>
		/// The two render modes; ImageName, IsVisibleProperty, GetAbstractWebForm and the load-code
		/// writer all branch on this value.
		/// </summary>
		public enum GridSummaryRender_Enum
		{
			Grid,
			DynamicLayout
		}

		public string GetPagingMode()
		{
			return "OnePageAtATime";
		}
		public string GetScrollBar()
		{
			return "Grid";
		}
		/// <summary>
		/// Grid mode shows "Columns" and DynamicLayout shows "SelectionSummary"; any other value
		/// cast into the enum falls back to "Columns".
		/// </summary>
		public override string ImageName
		{
			get
			{
				GridSummaryRender_Enum aux = GridSummaryRender;
				if (aux == GridSummaryRender_Enum.Grid)
				{
					return "Columns";
				}
				else if (aux == GridSummaryRender_Enum.DynamicLayout)
				{
					return "SelectionSummary";
				}
				return "Columns";
			}
		}
		/// <summary>
		/// Returns false for every child, so no single field node can be removed from the summary
		/// through this check.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return false;
		}


		[NodePropertyDefinition]
		public GridSummaryRender_Enum GridSummaryRender
		{
			get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
			set	{ SetPropertyValue("GridSummaryRender", value); }
		}

		/// <summary>
		/// The default comes from the designer settings through GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string NoItemsSelectedCaption
		{
			get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
			set { SetPropertyValue("NoItemsSelectedCaption", value); }
		}
		
		/// <summary>
		/// Shown only when the parent grid's responsive layout supports an all-items tab or
		/// textblock; see IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string AllItemsCaption
		{
			get { return GetPropertyValue<string>("AllItemsCaption"); }
			set { SetPropertyValue("AllItemsCaption", value); }
		}
		
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string SelectedItemsCaption
		{
			get { return GetPropertyValue<string>("SelectedItemsCaption"); }
			set { SetPropertyValue("SelectedItemsCaption", value); }
		}

		/// <summary>
		/// Visible only in Grid mode; its default class is built in GetDefaultValue, and grid
		/// generation uses it as the theme class of the remove-action column.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Grid")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType RemoveItemActionClass
		{
			get { return GetPropertyValue<ClassType>("RemoveItemActionClass"); }
			set { SetPropertyValue("RemoveItemActionClass", value); }
		}

		#region Dynamic Layout properties

		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Soft)]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			// Changing the referenced layout also resets LastDynamicLayoutStructureVersionNumber
			// to -1, so the version recorded for the previous layout is not kept for the new one.
			set { 
				SetPropertyValue("DynamicLayout", value);
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

		/// <summary>
		/// Stored but never shown, because IsVisibleProperty returns false for it.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
			set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}

		/// <summary>
		/// The default for each column count is read from the layout's grid custom properties by
		/// GetColumnsForScreenSize and falls back to 1.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		#endregion

		/// <summary>
		/// Property names that are not listed are visible; the layout-specific settings appear only
		/// in DynamicLayout mode, and RemoveItemActionClass only in Grid mode.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "GridSummaryRender":
					return true;
				case "DynamicLayout":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "ColumnsExtraSmall":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "ColumnsSmall":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "ColumnsMedium":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "ColumnsLarge":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "RemoveItemActionClass":
					return GridSummaryRender == GridSummaryRender_Enum.Grid;
				case "AllItemsCaption":
					// This needs a BaseGridNode ancestor whose ResponsiveLayoutObject is set,
					// because the capability flags are read from the cached layout object of that
					// grid.
					LayoutObject layout = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
					return layout.SupportsSelectionSummaryAllTab || layout.SupportsSelectionSummaryAllTextblock;
				case "SelectedItemsCaption":
					// Reuses the local declared in the previous case, since all switch sections
					// share one scope.
					layout = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
					return layout.SupportsSelectionSummarySelectedTab || layout.SupportsSelectionSummarySelectedTextblock;
				case "LastDynamicLayoutStructureVersionNumber":
					return false;
				default:
					return true;
			}
		}

		/// <summary>
		/// Returns true with a value for the names it knows; for any other name it sets value to
		/// null and returns false, so the caller uses its own default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ColumnsExtraSmall":
					value = GetColumnsForScreenSize("multi_columns_xs");
					return true;
				case "ColumnsSmall":
					value = GetColumnsForScreenSize("multi_columns_sm");
					return true;
				case "ColumnsMedium":
					value = GetColumnsForScreenSize("multi_columns_md");
					return true;
				case "ColumnsLarge":
					value = GetColumnsForScreenSize("multi_columns_lg");
					return true;
				case "NoItemsSelectedCaption":
					value = FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().
						NoItemsSelectedCaption;
					return true;
				case "AllItemsCaption":
					value = FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().
						AllItemsCaption;
					return true;
				case "SelectedItemsCaption":
					value = FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().
						SelectedItemsCaption;
					return true;
				case "RemoveItemActionClass":
					value = new ClassType(FormDesignerPart.Model,
						"K2BT_RemoveSelectedItemAction");
					return true;
				default:
					value = null;
					return false;
			}
		}

		/// <summary>
		/// Parses the referenced layout's web form source as XML and takes the first grid element;
		/// its PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute holds a second XML document. In that
		/// document it finds the Property whose Name text equals propName and parses the sibling
		/// Value. For example, Name multi_columns_md with Value 3 gives 3. It returns 1 when there
		/// is no layout, no such attribute or no matching property.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (DynamicLayout != null)
			{
				string layoutDefinitionCode = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent;
				XmlAttribute customPropertiesNode = null;
				{
					string layoutPatern = null;
					XmlDocument htmlForm1 = new XmlDocument();
					{
						htmlForm1.LoadXml(layoutDefinitionCode);
						customPropertiesNode = htmlForm1.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
						if (customPropertiesNode != null)
						{
							layoutPatern = customPropertiesNode.Value;
						}
					}
					if (customPropertiesNode != null)
					{
						XmlDocument htmlForm = new XmlDocument();
						{
							htmlForm.LoadXml(layoutPatern);
							// The XPath matches the Name text exactly, so a different case or
							// extra whitespace gives no match and the result falls back to 1.
							XmlNode propNode = htmlForm.SelectSingleNode("//Property/Name[text()='" + propName + "']");
							if (propNode != null)
							{
								// The Value text must parse as an integer, or int.Parse throws.
								return int.Parse(propNode.ParentNode.SelectSingleNode("./Value").InnerText);
							}
						}
					}
				}
			}
			return 1;
		}

		#region generation of code

		/// <summary>
		/// Returns null for a render value that is neither Grid nor DynamicLayout.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			GridSummaryRender_Enum grdSummayRender = GridSummaryRender;
			if (grdSummayRender == GridSummaryRender_Enum.Grid)
			{
				return GetGridAbstractWebForm(webFormPart);
			}
			else if (grdSummayRender == GridSummaryRender_Enum.DynamicLayout)
			{
				return GetDynamicLayoutAbstractWebForm(webFormPart);
			}
			return null;
		}

		/// <summary>
		/// Loads the designer root of the referenced layout panel and lets it generate the grid,
		/// with this node as content provider and the current form root as context. The name map
		/// passed in comes from GetMethodNameTransformationMap.
		/// </summary>
		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			LayoutDefinitionRootNode layoutDef = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			Dictionary<string, string> controlAndVariableNameMap = GetMethodNameTransformationMap(layoutDef);
			return layoutDef.GetGridAbstractWebForm(this, FormDesignerPart.RootElement as WebFormNode,
				null, null, 0, null, false, controlAndVariableNameMap);
		}

		private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();

			StringBuilder abstractWebForm = new StringBuilder();

			// A GridNode uses its Theme as the grid's class; other grid node types use the fixed
			// "Grid_WorkWith" class.
			string gridControlName;
			if (gridNode is GridNode)
				gridControlName = gridNode.Theme.ToString();
			else
				gridControlName = "Grid_WorkWith";

			abstractWebForm.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSimpleGrid(
				gridNode.GetControlNameFromId("SelectedItemsGrid"), gridControlName));

			// The first column is the remove-action variable, styled with RemoveItemActionClass.
			abstractWebForm.Append(
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(
					gridNode.GetVariableNameFromId("SelectedItemRemoveAction"),
					RemoveItemActionClass.ToString(),
					string.Empty));

			// Each field child appends its own column after the remove action, in child order.
			foreach (SelectionSummaryFieldNode sfNode in GetChildrenByType<SelectionSummaryFieldNode>())
			{
				sfNode.AppendAbstractGridWebForm(abstractWebForm, webFormPart);
			}

			// Selected key items that no field child already shows are added as columns with
			// ColVisible false. GetInvisibleVariables applies the same filter for layout mode.
			IEnumerable<IGridItem> selectedKeyItems = gridNode.GetSelectedKeyItems()
				.Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k));
			foreach (IGridItem gridKey in selectedKeyItems)
			{
				Dictionary<string, object> properties = new Dictionary<string, object>();

				properties["ColVisible"] = false;

				abstractWebForm.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(gridKey.SelectionSummaryVariableName, null, null, null, properties));
			}

			abstractWebForm.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSimpleGrid());

			return abstractWebForm.ToString();
		}

		/// <summary>
		/// Grid mode always needs the remove-action variable; layout mode needs it only when the
		/// layout defines an action named "Remove".
		/// </summary>
		internal bool RequiresDeleteActionVariable()
		{
			return (this.GridSummaryRender == GridSummaryRender_Enum.Grid)
				|| (this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());
		}

		private bool LayoutHasRemoveAction()
		{
			if (DynamicLayout != null)
			{
				return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).
					GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().
					Any(a => a.InternalName == "Remove");
			}
			return false;
		}

		/// <summary>
		/// Works only in DynamicLayout mode with a layout set. For each variable slot in the
		/// layout's UI elements that has no field child yet, it creates one and chooses a grid
		/// field by the slot's preferences: primary key, then description attribute, then image
		/// attribute, then domain. Each later preference runs only while GridFieldName is still
		/// empty.
		/// </summary>
		internal void UpdateLayoutContent()
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
			{
				if (DynamicLayout != null)
				{
					BaseGridNode gridNode = GetParent<BaseGridNode>();
					LayoutDefinitionUIElementsNode uiElementsNode = GetUIElementsNode();
					{
						KBModel model = FormDesignerPart.Model;
						foreach (LayoutDefinitionVariableNode uiNode in uiElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
						{
							// Slots already mapped by a field child are skipped, so calling this
							// again keeps earlier mappings and adds no duplicates.
							if (GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != uiNode.InternalName))
							{
								SelectionSummaryFieldNode newSummaryFieldNode = new SelectionSummaryFieldNode(this, FormDesignerPart);
								newSummaryFieldNode.LayoutSlotName = uiNode.InternalName;

								if (uiNode.PreferPrimaryKey)
								{
									// First() requires at least one selected key item on the grid,
									// since it throws on an empty sequence.
									newSummaryFieldNode.GridFieldName = gridNode.GetSelectedKeyItems().First().InternalName;
								}
								else if (uiNode.PreferDescriptionAttribute)
								{
									// A grid with a base table matches its attributes by the
									// transaction's description attribute key; a grid without one
									// matches variables based on that attribute.
									if (gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
									{
										if (gridNode.BaseTrn != null)
										{
											Attribute trnDescriptionAttribute = (Attribute)(gridNode.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
											newSummaryFieldNode.GridFieldName = gridNode.GridAttributes
												.FirstOrDefault(att => trnDescriptionAttribute != null && att.Attribute.EntityKey == trnDescriptionAttribute.Key)?.InternalName;
										}
									}
									else if (gridNode.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
									{
										if (gridNode.BaseTrn != null)
										{
											Attribute trnDescriptionAttribute = (Attribute)(gridNode.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
											newSummaryFieldNode.GridFieldName = gridNode.GridVariables
												.FirstOrDefault(variable => variable.BasedOn.BasedOn == BasedOnType.Attribute
																			&& trnDescriptionAttribute != null && variable.BasedOn.ObjKey == trnDescriptionAttribute.Key)?.InternalName;
										}
									}
									// If no description match is found, the first NUMERIC, VARCHAR
									// or DECIMAL grid item is used instead.
									if (string.IsNullOrEmpty(newSummaryFieldNode.GridFieldName))
									{
										newSummaryFieldNode.GridFieldName = gridNode.GridItems
											.FirstOrDefault(a => a.DataType == Jalnora.Genexus.Common.eDBType.NUMERIC
																|| a.DataType == Jalnora.Genexus.Common.eDBType.VARCHAR
																|| a.DataType == Jalnora.Genexus.Common.eDBType.DECIMAL)?.InternalName;
									}
								}

								// Also runs after a primary-key preference, but only if that
								// preference left GridFieldName empty.
								if (string.IsNullOrEmpty(newSummaryFieldNode.GridFieldName) && uiNode.PreferImageAttribute)
								{
									if (gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
									{
										if (gridNode.BaseTrn != null)
										{
											Attribute trnImageAttribute = (Attribute)(gridNode.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
											if (trnImageAttribute != null)
											{
												newSummaryFieldNode.GridFieldName = gridNode.GridAttributes
													.FirstOrDefault(att => att.Attribute.EntityKey == trnImageAttribute.Key)?.InternalName;
											}
										}
									}
									else if (gridNode.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
									{
										if (gridNode.BaseTrn != null)
										{
											Attribute trnImageAttribute = (Attribute)(gridNode.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
											if (trnImageAttribute != null)
											{
												newSummaryFieldNode.GridFieldName = gridNode.GridVariables
													.FirstOrDefault(variable => variable.BasedOn.BasedOn == BasedOnType.Attribute
																				&& variable.BasedOn.ObjKey == trnImageAttribute.Key)?.InternalName;
											}
										}
									}
									if (string.IsNullOrEmpty(newSummaryFieldNode.GridFieldName))
									{
										// If no image attribute match is found, the first
										// CHARACTER grid item is used.
										newSummaryFieldNode.GridFieldName = gridNode.GridItems
											.FirstOrDefault(a => a.DataType == Jalnora.Genexus.Common.eDBType.CHARACTER)?.InternalName;
									}
								}

								// Domain matching tries, in order, grid attributes based on the
								// domain, then variables based on it, then the first item whose
								// data type equals the domain's type.
								if (string.IsNullOrEmpty(newSummaryFieldNode.GridFieldName) && uiNode.PreferAttributesBasedOnDomain != null)
								{
									Domain uiNodeDomainBasedOn = uiNode.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
									if (uiNodeDomainBasedOn != null)
									{
										newSummaryFieldNode.GridFieldName = gridNode.GridAttributes
											.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Attribute).DomainBasedOn == uiNodeDomainBasedOn)?.InternalName;

										if (string.IsNullOrEmpty(newSummaryFieldNode.GridFieldName))
										{
											newSummaryFieldNode.GridFieldName = gridNode.GridVariables
												.FirstOrDefault(variable => variable.BasedOn.BasedOn == BasedOnType.Domain
																			&& variable.BasedOn.ObjKey == uiNode.PreferAttributesBasedOnDomain.ObjKey)?.InternalName;
										}

										if (string.IsNullOrEmpty(newSummaryFieldNode.GridFieldName))
										{
											newSummaryFieldNode.GridFieldName = gridNode.GridItems
												.FirstOrDefault(item => item.DataType == uiNodeDomainBasedOn.Type)?.InternalName;
										}
									}
								}
								// The new field is added even when every preference failed and
								// GridFieldName is still empty.
								AddNewChild(newSummaryFieldNode);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns null when the layout's root is not a LayoutDefinitionRootNode; DynamicLayout
		/// must be set before calling.
		/// </summary>
		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			return (DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().
				RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		/// <summary>
		/// This node fills the "Remove" slot, which is the same action name that
		/// ApplyTransformation and AddControlsToTransformationMap look for.
		/// </summary>
		public string LayoutSlotName { get { return "Remove"; } }

		public string GetGridControlName()
		{
			return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGrid");
		}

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
			return this.InternalName + "_UserRegion";
		}

		/// <summary>
		/// For example, a parent named Grid1 and a layout name Main give
		/// "Grid1_SelectionSummary_Main".
		/// </summary>
		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			return Parent.InternalName + "_SelectionSummary_" + layoutName;
		}

		public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
		{
			return Enumerable.Empty<string>();
		}

		/// <summary>
		/// The hidden variables are the summary variables of the selected keys that no field child
		/// covers; slotsInWebForm is not consulted.
		/// </summary>
		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			return gridNode.GetSelectedKeyItems()
			.Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k))
			.Select(gk => gk.SelectionSummaryVariableName);
		}

		public string GetInvisibleControlsSectionName()
		{
			return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}

		/// <summary>
		/// Returns the children that have a non-empty LayoutSlotName, followed by this node last as
		/// the provider of the "Remove" slot.
		/// </summary>
		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			return Children.Where(c => c is IDynamicLayoutContentNode && !string.
					IsNullOrEmpty(((IDynamicLayoutContentNode)c).LayoutSlotName)).Append(this).Cast<IDynamicLayoutContentNode>();
		}

		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}

		#endregion

		/// <summary>
		/// A new empty dictionary is returned on each call, so this map renames nothing.
		/// </summary>
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			Dictionary<string, string> controlAndVariableNameMap = new Dictionary<string, string>();
			return controlAndVariableNameMap;
		}

		/// <summary>
		/// These getters return the column properties, which resolve to their defaults when they
		/// have not been set.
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

		public Jalnora.Genexus.Common.Objects.DataSelector GetDataSelector()
		{
			return null;
		}

		public bool ShouldSetUniqueInGridControl()
		{
			return false;
		}

		public Jalnora.Genexus.Common.CustomTypes.UniqueType GetUnique()
		{
			return null;
		}

		public string[] GetDataSelectorParameters()
		{
			return null;
		}
		/// <summary>
		/// Every node matched by the Remove action's XPath gets its "attribute" value set to the
		/// grid's remove-action variable, with the &amp; prefix that marks a variable reference.
		/// </summary>
		public void ApplyTransformation(System.Xml.XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionActionNode actionNode = (LayoutDefinitionActionNode)layoutNode.
							Children.FirstOrDefault(n => n.InternalName == "Remove");
			if (actionNode != null)
			{
				foreach (XmlNode varNode in xml.SelectNodes(actionNode.VariableXpathSearchExpression))
				{
					varNode.Attributes["attribute"].Value = "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}
		}

		public void ApplyTransformationToHtmlForm(System.Xml.XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
		}

		/// <summary>
		/// Maps the layout Remove action's own Action variable to the grid's remove-action
		/// variable; Dictionary.Add throws if that key is already in the map.
		/// </summary>
		public void AddControlsToTransformationMap(
			LayoutDefinitionUIElementsNode layoutNode,
			Dictionary<string, string> controlNameMap,
			Dictionary<string, string> variableNameMap,
			Dictionary<string, string> varAsControlNameMap)
		{
			DynamicLayoutActionNode actionNode = layoutNode.GetChildrenByType<DynamicLayoutActionNode>()
				.FirstOrDefault(a => a.InternalName == "Remove");
			if (actionNode != null)
			{
				variableNameMap.Add("&" + actionNode.GetVariableNameFromId("Action"), "&" +
					this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
			}
		}

		#region IGetCommands Members

		/// <summary>
		/// The only command offered is opening the layout.
		/// </summary>
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Commands.IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandOpenLayout();
		}

		#endregion

		/// <summary>
		/// Writes code only in DynamicLayout mode. First it clears the EmptyVariable of each field
		/// that is not tied to a grid field. Then it appends the layout's Load event source, mapped
		/// for this node, between start and end marker comments that carry the layout name. The
		/// block is left out when the mapped source is blank or whitespace.
		/// </summary>
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
			{
				foreach (SelectionSummaryFieldNode f in GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
				{
					sb.AppendLine("&" + f.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
				}

				LayoutDefinitionUIElementsNode uiElementsNode = GetUIElementsNode();
				LayoutDefinitionRootNode layoutDef = (LayoutDefinitionRootNode)uiElementsNode.FormDesignerPart.RootElement;
				string eventInstruction = (uiElementsNode.Parent as LayoutDefinitionRootNode).GetMappedSource(
					layoutDef.GetStandardEventNameSourceFromId("Load"),
					this);

				if (!string.IsNullOrEmpty(eventInstruction.Trim()))
				{
					sb.AppendLine();
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", DynamicLayout.GetName(FormDesignerPart.Model)));
					sb.AppendLine(eventInstruction);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", DynamicLayout.GetName(FormDesignerPart.Model)));
				}
			}
		}

		public override int GetHelpPageId()
		{
			return 21512;
		}
	}
}
