/*
 * Models a designer node that shows the rows selected in its parent grid, either as a simple grid
 * or through a web panel used as a dynamic layout. Property values live in the node's property
 * bag, and IsVisibleProperty and GetDefaultValue decide which ones are shown and what they start
 * as; the column defaults are read from the layout's XML. GetAbstractWebForm picks the output by
 * GridSummaryRender. In dynamic-layout mode, UpdateLayoutContent builds field children for the
 * layout's variable slots, and the container members map the layout's Remove action onto the
 * grid's SelectedItemRemoveAction variable. AppendSelectionSummaryGridLoadCode writes the matching
 * load code.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using LanviRa.Resources;
using System.ComponentModel;
using System.Text;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Xml;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(Icons), InternalNameVisible = false, ImageProperties = "GridSummaryRender", ManagesChildrenSet = true)]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
	{
		/// <summary>
		/// The icon follows the render mode: "SelectionSummary" for DynamicLayout and "Columns" for
		/// every other value.
		/// </summary>
		public override string ImageName => GridSummaryRender == GridSummaryRender_Enum.DynamicLayout ? "SelectionSummary" : "Columns";

		/// <summary>
		/// Reports false for every child passed in, so no child of this node can be removed this
		/// way.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child) => false;

		/// <summary>
		/// This value drives property visibility in IsVisibleProperty, the choice of output in
		/// GetAbstractWebForm, and whether UpdateLayoutContent and the load code do anything.
		/// </summary>
		[NodePropertyDefinition]
		public GridSummaryRender_Enum GridSummaryRender
		{
			get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
			set { SetPropertyValue("GridSummaryRender", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string NoItemsSelectedCaption
		{
			get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
			set { SetPropertyValue("NoItemsSelectedCaption", value); }
		}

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

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Grid")]
		public ClassType RemoveItemActionClass
		{
			get { return GetPropertyValue<ClassType>("RemoveItemActionClass"); }
			set { SetPropertyValue("RemoveItemActionClass", value); }
		}

		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Udm.Framework.References.ReferenceType.TypeHint)]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			// Choosing a layout also resets the stored structure version to -1 in the same step,
			// so a version number recorded for the previous layout never carries over.
			set { SetPropertyValue("DynamicLayout", value); SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1); }
		}

		/// <summary>
		/// IsVisibleProperty always hides this property; it is kept only as stored state.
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
		/// The default comes from GetColumnsForScreenSize("multi_columns_xs"); the other three
		/// column properties work the same way with their own keys.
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

		/// <summary>
		/// Answers per property name; any name not listed is visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "RemoveItemActionClass":
					// The remove-action class is used only by the simple-grid output, so it is
					// shown only in Grid mode.
					return GridSummaryRender == GridSummaryRender_Enum.Grid;

				case "DynamicLayout":
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;

				// Always hidden, whatever the render mode.
				case "LastDynamicLayoutStructureVersionNumber":
					return false;

				case "SelectedItemsCaption":
					// Needs a BaseGridNode ancestor. The caption is shown when the grid's
					// responsive layout supports the selected items either as a tab or as a
					// textblock.
					LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
					return layoutObject.SupportsSelectionSummarySelectedTab || layoutObject.SupportsSelectionSummarySelectedTextblock;

				case "AllItemsCaption":
					// Reuses the local declared in the previous case, with the same lookup but the
					// "All" capabilities.
					layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
					return layoutObject.SupportsSelectionSummaryAllTab || layoutObject.SupportsSelectionSummaryAllTextblock;

				default:
					return true;
			}
		}

		/// <summary>
		/// Returns true and sets value for the eight names listed below. For any other name it
		/// returns false with value null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// The three caption defaults are read from the WebPanelDesignerSettings of the
				// designer part.
				case "NoItemsSelectedCaption": value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption; return true;
				case "AllItemsCaption": value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption; return true;
				case "SelectedItemsCaption": value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption; return true;
				// A fresh ClassType bound to this model is built on every call.
				case "RemoveItemActionClass": value = new ClassType(FormDesignerPart.Model, "Image_Action"); return true;
				case "ColumnsExtraSmall": value = GetColumnsForScreenSize("multi_columns_xs"); return true;
				case "ColumnsSmall": value = GetColumnsForScreenSize("multi_columns_sm"); return true;
				case "ColumnsMedium": value = GetColumnsForScreenSize("multi_columns_md"); return true;
				case "ColumnsLarge": value = GetColumnsForScreenSize("multi_columns_lg"); return true;
			}
			value = null;
			return false;
		}

		/// <summary>
		/// Reads a column count from the grid element of the chosen layout. That element's
		/// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute holds a second XML document, which is
		/// searched for a Property whose Name equals propName. Example: if that document has a
		/// Property with Name multi_columns_md and Value 3,
		/// GetColumnsForScreenSize("multi_columns_md") returns 3. A Value that is not an integer
		/// makes Int32.Parse throw.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (DynamicLayout != null)
			{
				string layout = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent;
				XmlDocument xDoc = new XmlDocument();
				xDoc.LoadXml(layout);
				// Expects the layout's editable web form to contain a grid element.
				XmlAttribute customProps = xDoc.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (customProps != null)
				{
					string pattern = customProps.Value;
					XmlDocument patternDoc = new XmlDocument();
					patternDoc.LoadXml(pattern);
					// The XPath is built by inserting propName directly; callers in this class
					// pass fixed literals only.
					XmlNode nodeWithProperty = patternDoc.SelectSingleNode($"//Property/Name[text()='{propName}']");
					if (nodeWithProperty != null)
					{
						XmlNode property = nodeWithProperty.ParentNode;
						return Int32.Parse(property.SelectSingleNode("./Value").InnerText);
					}
				}
			}
			// Returns 1 when no layout is chosen, the attribute is absent, or no Property matches.
			return 1;
		}

		/// <summary>
		/// Any render value other than DynamicLayout or Grid produces null.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			var summaryRender = GridSummaryRender;
			switch (summaryRender)
			{
				case GridSummaryRender_Enum.DynamicLayout:
					return GetDynamicLayoutAbstractWebForm(webFormPart);

				case GridSummaryRender_Enum.Grid:
					return GetGridAbstractWebForm(webFormPart);

				default: break;
			}
			return null;
		}

		/// <summary>
		/// Takes the root of the layout web panel's designer part and lets it generate the grid
		/// form, passing this node as the content provider. The name map passed along is always
		/// empty, because GetMethodNameTransformationMap returns a new empty dictionary.
		/// </summary>
		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)(((KBObject)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>()).RootElement;
			Dictionary<string, string> methodNameTransformationMap = GetMethodNameTransformationMap(layoutDefinitionRootNode);
			return layoutDefinitionRootNode.GetGridAbstractWebForm(this, this.FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, methodNameTransformationMap);
		}

		#region Grid render
		/// <summary>
		/// Builds the form as one simple grid. It adds the remove-action column first, then one
		/// column for each field child, then hidden key columns.
		/// </summary>
		private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			StringBuilder sb = new StringBuilder();
			// A GridNode passes its own theme; every other BaseGridNode uses the fixed
			// "Grid_WorkWith" class.
			if (gridNode is GridNode)
			{
				sb.Append(WebLayoutHelper.BeginSimpleGrid(gridNode.GetControlNameFromId("SelectedItemsGrid"), gridNode.Theme.ToString()));
			}
			else
				sb.Append(WebLayoutHelper.BeginSimpleGrid(gridNode.GetControlNameFromId("SelectedItemsGrid"), "Grid_WorkWith"));

			// The remove-action variable takes its class from RemoveItemActionClass and is given
			// an empty third argument.
			sb.Append(WebLayoutHelper.SimpleGridVariable(gridNode.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));

			foreach (SelectionSummaryFieldNode field in GetChildrenByType<SelectionSummaryFieldNode>())
				field.AppendAbstractGridWebForm(sb, webFormPart);

			// Each selected key item that no field child points to is still added as a grid
			// variable, hidden with ColVisible false. GetInvisibleVariables uses the same filter
			// to report these names.
			foreach (IGridItem k in gridNode.GetSelectedKeyItems().Where((k) => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)))
			{
				Dictionary<string, object> extraVariableProperties = new Dictionary<string, object>();
				extraVariableProperties["ColVisible"] = false;
				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(k.SelectionSummaryVariableName, null, null, null, extraVariableProperties));
			}

			sb.Append(WebLayoutHelper.EndSimpleGrid());
			return sb.ToString();
		}

		/// <summary>
		/// True in Grid mode. In DynamicLayout mode it is true only when the chosen layout defines
		/// an action named "Remove". It is false in any other mode.
		/// </summary>
		internal bool RequiresDeleteActionVariable()
		{
			return (GridSummaryRender == GridSummaryRender_Enum.Grid) || ((GridSummaryRender == GridSummaryRender_Enum.DynamicLayout) && LayoutHasRemoveAction());
		}

		/// <summary>
		/// Searches only the direct action children of the layout's UI elements node, matching the
		/// name "Remove" exactly.
		/// </summary>
		private bool LayoutHasRemoveAction()
		{
			if (DynamicLayout != null)
				return ((LayoutDefinitionRootNode)(((KBObject)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>()).RootElement)
					.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>()
					.Any(a => (a.InternalName == "Remove"));

			return false;
		}
		#endregion Grid render

		#region Dynamic layout para comportarse como si fuera un container
		/// <summary>
		/// Creates one SelectionSummaryFieldNode for each variable in the layout that has no field
		/// yet. It picks the grid field by the variable's preferences, in this order: primary key,
		/// description attribute, image attribute, domain.
		/// </summary>
		internal void UpdateLayoutContent()
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
			{
				if (DynamicLayout != null)
				{
					BaseGridNode gridNode = GetParent<BaseGridNode>();
					LayoutDefinitionUIElementsNode uir = GetUIElementsNode();
					KBModel model = FormDesignerPart.Model;

					foreach (LayoutDefinitionVariableNode variable in uir.GetChildrenByType<LayoutDefinitionVariableNode>())
					{
						// Skips variables whose slot name some existing field already uses, so
						// running this again does not duplicate fields.
						if (!GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != variable.InternalName))
							continue;

						SelectionSummaryFieldNode f = new SelectionSummaryFieldNode(this, FormDesignerPart);
						f.LayoutSlotName = variable.InternalName;

						// Takes the first selected key item; First throws if the grid has no
						// selected keys.
						if (variable.PreferPrimaryKey)
							f.GridFieldName = gridNode.GetSelectedKeyItems().First().InternalName;
						else if (variable.PreferDescriptionAttribute)
						{
							// With a base table, it looks for a grid attribute that is the
							// transaction's description attribute. Without one, it looks for a
							// grid variable based on that attribute.
							if (gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
							{
								if (gridNode.BaseTrn != null)
								{
									Attribute trnDA = (Attribute)((gridNode.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute);
									IGridAttributeNode ig = gridNode.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnDA.Key);
									f.GridFieldName = ig?.InternalName;
								}
							}
							else if (gridNode.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && gridNode.BaseTrn != null)
							{
								Attribute trnDA = (Attribute)((gridNode.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute);
								IGridVariableNode v = gridNode.GridVariables.FirstOrDefault(gv => gv.BasedOn.BasedOn == BasedOnType.Attribute && gv.BasedOn.ObjKey == trnDA.Key);
								f.GridFieldName = v?.InternalName;
							}

							// Fallback: the first grid item of character, varchar or long varchar
							// type.
							if (String.IsNullOrEmpty(f.GridFieldName))
							{
								IGridItem k = gridNode.GridItems.FirstOrDefault(a => (a.DataType == eDBType.CHARACTER || a.DataType == eDBType.VARCHAR || a.DataType == eDBType.LONGVARCHAR));
								f.GridFieldName = k?.InternalName;
							}
						}

						// The image preference is tried only when no earlier preference found a
						// field.
						if (String.IsNullOrEmpty(f.GridFieldName) && variable.PreferImageAttribute)
						{
							if (gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
							{
								if (gridNode.BaseTrn != null)
								{
									Attribute trnIA = (Attribute)((gridNode.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute);
									if (trnIA != null)
									{
										IGridAttributeNode ig = gridNode.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnIA.Key);
										f.GridFieldName = ig?.InternalName;
									}
								}
							}
							else if (gridNode.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && gridNode.BaseTrn != null)
							{
								Attribute trnIA = (Attribute)((gridNode.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute);
								if (trnIA != null)
								{
									IGridVariableNode v = gridNode.GridVariables.FirstOrDefault(gv => gv.BasedOn.BasedOn == BasedOnType.Attribute && gv.BasedOn.ObjKey == trnIA.Key);
									f.GridFieldName = v?.InternalName;
								}
							}

							if (String.IsNullOrEmpty(f.GridFieldName))
							{
								// Fallback: the first grid item of BITMAP type.
								IGridItem k = gridNode.GridItems.FirstOrDefault(a => a.DataType == eDBType.BITMAP);
								f.GridFieldName = k?.InternalName;
							}
						}

						// The domain preference tries grid attributes based on the domain, then
						// grid variables based on the domain, then any grid item with the domain's
						// data type.
						if (String.IsNullOrEmpty(f.GridFieldName) && variable.PreferAttributesBasedOnDomain != null)
						{
							Domain md = variable.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
							if (md != null)
							{
								IGridAttributeNode ig = gridNode.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Attribute).DomainBasedOn == md);
								f.GridFieldName = ig?.InternalName;

								if (String.IsNullOrEmpty(f.GridFieldName))
								{
									IGridVariableNode v = gridNode.GridVariables.FirstOrDefault(gv => gv.BasedOn.BasedOn == BasedOnType.Domain && gv.BasedOn.ObjKey == variable.PreferAttributesBasedOnDomain.ObjKey);
									f.GridFieldName = v?.InternalName;
								}

								if (String.IsNullOrEmpty(f.GridFieldName))
								{
									IGridItem k = gridNode.GridItems.FirstOrDefault(gi => gi.DataType == md.Type);
									f.GridFieldName = k?.InternalName;
								}
							}
						}

						// The field is added even if GridFieldName is still null or empty after
						// every preference has been tried.
						AddNewChild(f);
					}
				}
			}
		}

		/// <summary>
		/// Returns null when the layout's designer root is not a LayoutDefinitionRootNode. It
		/// expects DynamicLayout to be set.
		/// </summary>
		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			FormDesignerPart formDesignerPart = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>();
			LayoutDefinitionRootNode layoutRootNode = formDesignerPart.RootElement as LayoutDefinitionRootNode;

			return layoutRootNode?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		/// <summary>
		/// This node itself fills the layout's "Remove" slot; GetContentNodes lists it after the
		/// field children.
		/// </summary>
		public string LayoutSlotName => "Remove";

		public string GetGridControlName() => GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGrid");

		public string GetMultirowIsSelectedVariableName() => null;

		public bool ImplementsGrid() => true;

		public bool HasRowSelection() => false;

		public bool HasActions() => false;

		/// <summary>
		/// Control names are built from this node's or its parent's InternalName. Example: a parent
		/// named "Grid1" with layout name "Main" gives "Grid1_SelectionSummary_Main".
		/// </summary>
		public string GetUserRegionControlName() => InternalName + "_UserRegion";

		public string GetGeneratedPanelControlNameFromLayoutName(String layoutName) => this.Parent.InternalName + "_SelectionSummary_" + layoutName;

		public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm) => Enumerable.Empty<string>();

		/// <summary>
		/// Lists the same hidden key variables that GetGridAbstractWebForm adds with ColVisible
		/// false.
		/// </summary>
		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm) => GetParent<BaseGridNode>().GetSelectedKeyItems().Where((k) => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)).Select(k => k.SelectionSummaryVariableName);

		public string GetInvisibleControlsSectionName() => GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");

		/// <summary>
		/// Children that are content nodes and have a non-empty slot name, followed by this node as
		/// the last item.
		/// </summary>
		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes() => Children.Where((c) => c is IDynamicLayoutContentNode && !String.IsNullOrEmpty(((IDynamicLayoutContentNode)c).LayoutSlotName)).Append(this).Cast<IDynamicLayoutContentNode>();

		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id) => GetParent<BaseGridNode>().GetVariableNameFromId(id);

		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode) => new Dictionary<string, string>();

		public int GetColumnsExtraSmall() => ColumnsExtraSmall;

		public int GetColumnsSmall() => ColumnsSmall;

		public int GetColumnsMedium() => ColumnsMedium;

		public int GetColumnsLarge() => ColumnsLarge;

		/// <summary>
		/// Rewrites the attribute of every node that the Remove action's XPath matches, pointing it
		/// to the grid's SelectedItemRemoveAction variable with an "&amp;" prefix. It does nothing
		/// when the layout has no child named "Remove".
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionActionNode removeActionNode = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");
			if (removeActionNode != null)
				foreach (XmlNode node in xml.SelectNodes(removeActionNode.VariableXpathSearchExpression))
					node.Attributes["attribute"].Value = "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
		}

		/// <summary>
		/// Maps the layout Remove action's variable onto the grid's SelectedItemRemoveAction
		/// variable. Dictionary.Add throws if that key is already in variableNameMap.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			DynamicLayoutActionNode dynamicLayoutActionRemoveNode = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
			if (dynamicLayoutActionRemoveNode != null)
				variableNameMap.Add("&" + dynamicLayoutActionRemoveNode.GetVariableNameFromId("Action"), "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
		}

		#endregion Dynamic layout para comportarse como si fuera un container

		/// <summary>
		/// Offers exactly one command, CommandOpenLayout.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandOpenLayout();
		}

		public override int GetHelpPageId()
		{
			return 21512;
		}

		#region Fuentes Abstract Web Form
		/// <summary>
		/// Does nothing unless the mode is DynamicLayout and a layout is chosen.
		/// </summary>
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && DynamicLayout != null)
			{
				// For each field not related to a grid field, it emits a SetEmpty call on that
				// field's EmptyVariable.
				foreach (SelectionSummaryFieldNode f in GetChildrenByType<SelectionSummaryFieldNode>().Where((f) => !f.IsRelatedToGridField()))
					sb.AppendLine("&" + f.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");

				LayoutDefinitionUIElementsNode uiElementsNode = GetUIElementsNode();
				LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)uiElementsNode.FormDesignerPart.RootElement;
				// Gets the layout's Load event source, mapped through this node, so the layout's
				// names are replaced by this grid's names.
				string layoutLoadCode = (uiElementsNode.Parent as LayoutDefinitionRootNode).GetMappedSource(layoutDefinitionRootNode.GetStandardEventNameSourceFromId("Load"), this);
				// Load code that is only whitespace is skipped.
				if (!String.IsNullOrEmpty(layoutLoadCode.Trim()))
				{
					sb.AppendLine();
					// Start and end marker comments name the layout around the inherited code.
					sb.AppendLine($"//+ Code inherited form layout { DynamicLayout.GetName(FormDesignerPart.Model) } start");
					sb.AppendLine(layoutLoadCode);
					sb.AppendLine($"//- Code inherited form layout { DynamicLayout.GetName(FormDesignerPart.Model) } end");
				}
			}
		}
		#endregion
	}
}
