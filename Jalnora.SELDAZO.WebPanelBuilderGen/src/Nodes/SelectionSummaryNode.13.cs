/*
 * Builds the selection summary part of a parent grid in a web panel designer, either as a simple
 * grid of the selected rows or by embedding a referenced dynamic layout web panel.
 * GridSummaryRender picks the path: GetAbstractWebForm dispatches on it, IsVisibleProperty shows
 * only the properties of the chosen mode, and GetDefaultValue fills captions from designer
 * settings and column counts from the layout's grid custom properties. In layout mode,
 * UpdateLayoutContent adds a SelectionSummaryFieldNode child for each unbound layout variable
 * slot. The transformation methods then wire the layout's Remove action and Load code to the
 * parent grid's variables. Selected key items that no child field shows are emitted as hidden
 * variables.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Xml;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Context;
using Artech.Common.Framework.Services;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Environment;
using Artech.Common.Helpers.Structure;
using Artech.Core.MVP;
using Artech.Core.UI.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Graph;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(Icons), InternalNameVisible = false, ImageProperties = "GridSummaryRender", ManagesChildrenSet=true)]
	public partial class SelectionSummaryNode : 
		BaseDesignerNode,
		IAbstractWebFormGenerator
		,INodeIsVisibleProperty
		,INodeGetDefaultValue
		,ILayoutContent
		,IDynamicLayoutContentNode
		,IGetCommands
		,ICanDeleteChildNode
	{

		/// <summary>
		/// Fixed values that do not depend on any property of this node.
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
		/// The designer icon follows the render mode. Only DynamicLayout gets the layout icon; Grid
		/// and any other value get "Columns".
		/// </summary>
		public override string ImageName 
		{
			get 
			{ 
				GridSummaryRender_Enum gridSummaryRendered = GridSummaryRender;
				if (gridSummaryRendered == GridSummaryRender_Enum.DynamicLayout)
				{
					return "SelectionSummary";
				}
				return "Columns";
			}
		}


		/// <summary>
		/// The user can never delete a child here, because this node manages its own child set
		/// through UpdateLayoutContent.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return false;
		}


		/// <summary>
		/// Selects between GetGridAbstractWebForm and GetDynamicLayoutAbstractWebForm. Several
		/// properties below name it in their visible resolver, and IsVisibleProperty decides their
		/// visibility from its current value.
		/// </summary>
		[NodePropertyDefinition]
		public GridSummaryRender_Enum GridSummaryRender
		{
			get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
			set { SetPropertyValue("GridSummaryRender", value); }
		}
		
		/// <summary>
		/// Its default is the NoItemsSelectedCaption of the form's WebPanelDesignerSettings,
		/// supplied by GetDefaultValue.
		/// </summary>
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
		[Category("Grid")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public ClassType RemoveItemActionClass
		{
			get { return GetPropertyValue<ClassType>("RemoveItemActionClass"); }
			set { SetPropertyValue("RemoveItemActionClass", value); }
		}
		
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.WebPanel), DeclareReferences=Jalnora.Udm.Framework.References.ReferenceType.Weak)]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			// Every assignment resets the stored structure version to -1, even when the same
			// reference or null is assigned again.
			set 
			{ 
				SetPropertyValue("DynamicLayout", value);
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}
		
		/// <summary>
		/// Kept hidden in every case, because IsVisibleProperty returns false for it.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("DynamicLayout")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
			set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}
		
		/// <summary>
		/// The default is read from the referenced layout by GetColumnsForScreenSize using the key
		/// "multi_columns_xs", and it is 1 when no value is found. The three properties below
		/// follow the same rule with the sm, md and lg keys.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[Category("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}
		
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[Category("DynamicLayout")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}
		
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[Category("DynamicLayout")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}
		
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[Category("DynamicLayout")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		/// <summary>
		/// The two caption cases read the layout object of the parent grid's responsive layout.
		/// That requires a BaseGridNode ancestor whose ResponsiveLayoutObject is set. A caption is
		/// shown only if the layout supports either the tab or the textblock form of it. Any
		/// property name not listed is visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			LayoutObject dynamicLayoutObject = null;
			switch(propertyName)
			{
				case "AllItemsCaption":
				{
					dynamicLayoutObject = LayoutObjectCache.GetLayoutObject(((BaseGridNode)GetParent<BaseGridNode>()).ResponsiveLayoutObject.EntityKey, (KBModel)FormDesignerPart.Model);
					return dynamicLayoutObject.SupportsSelectionSummaryAllTab || dynamicLayoutObject.SupportsSelectionSummaryAllTextblock;
				}
				case "SelectedItemsCaption":
				{
					dynamicLayoutObject = LayoutObjectCache.GetLayoutObject(((BaseGridNode)GetParent<BaseGridNode>()).ResponsiveLayoutObject.EntityKey, (KBModel)FormDesignerPart.Model);
					return dynamicLayoutObject.SupportsSelectionSummarySelectedTab || dynamicLayoutObject.SupportsSelectionSummarySelectedTextblock;
				}
				case "RemoveItemActionClass":
					return GridSummaryRender == GridSummaryRender_Enum.Grid;
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
				case "DynamicLayout":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "LastDynamicLayoutStructureVersionNumber":
					return false;
				default:
					return true;
			}
		}

		/// <summary>
		/// Returns true with a value for each listed property. For any other name it returns false
		/// and sets value to null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
		 	switch (propertyName)
			{
				case "NoItemsSelectedCaption":
				{
					value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).NoItemsSelectedCaption;
					return true;
				}
				case "AllItemsCaption":
				{
					value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).AllItemsCaption;
					return true;
				}
				case "SelectedItemsCaption":
				{
					value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).SelectedItemsCaption;
					return true;
				}
				case "RemoveItemActionClass":
				{
					// Each call builds a new ClassType that names the fixed class
					// "K2BT_RemoveSelectedItemAction" in the current model.
					value = new ClassType((KBModel)FormDesignerPart.Model, "K2BT_RemoveSelectedItemAction");
					return true;
				}
				case "ColumnsExtraSmall":
				{
					value = GetColumnsForScreenSize("multi_columns_xs");
					return true;
				}
				case "ColumnsSmall":
				{
					value = GetColumnsForScreenSize("multi_columns_sm");
					return true;
				}
				case "ColumnsMedium":
				{
					value = GetColumnsForScreenSize("multi_columns_md");
					return true;
				}
				case "ColumnsLarge":
				{
					value = GetColumnsForScreenSize("multi_columns_lg");
					return true;
				}
				default:
					value = null;
					return false;
			}
		}

		/// <summary>
		/// Reads the referenced layout's editable web form XML and takes the first grid element's
		/// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute, which itself holds XML. It then parses the
		/// Value next to the Property whose Name matches propName. Example: a Property with Name
		/// multi_columns_md and Value 3 makes the ColumnsMedium default 3. The result is 1 when
		/// there is no layout, no such attribute or no matching property.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (DynamicLayout != null)
			{
				string layoutString = DynamicLayout.GetKBObject((KBModel)FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent;
				XmlDocument xmlLayout = new System.Xml.XmlDocument();
				xmlLayout.LoadXml(layoutString);
				XmlAttribute customPropertiesAttribute = xmlLayout.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (customPropertiesAttribute != null)
				{
					XmlDocument xmlProperties = new System.Xml.XmlDocument();
					xmlProperties.LoadXml(customPropertiesAttribute.Value);
					// propName goes straight into the XPath literal; GetDefaultValue passes only
					// the four fixed keys.
					XmlNode propertyNameNode = xmlProperties.SelectSingleNode("//Property/Name[text()='" + propName + "']");
					if (propertyNameNode != null)
					{
						string extraSmallString = propertyNameNode.ParentNode.SelectSingleNode("./Value").InnerText;
						return int.Parse(extraSmallString);
					}
				}
			}
			return 1;
		}

		/// <summary>
		/// Any render mode other than Grid or DynamicLayout fails the assert in debug builds and
		/// returns null.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			GridSummaryRender_Enum gridSummaryRender = GridSummaryRender;
			switch (gridSummaryRender)
			{
				case GridSummaryRender_Enum.Grid:
					return GetGridAbstractWebForm(webFormPart);
				case GridSummaryRender_Enum.DynamicLayout:
					return GetDynamicLayoutAbstractWebForm(webFormPart);
			}
			Debug.Assert(false, "Invalid layout mode!");
			return null; 
		}

		/// <summary>
		/// Returns null when no layout is referenced. Otherwise it loads the root node of the
		/// referenced web panel's designer part and lets that node generate the form. It passes
		/// this node as the content provider, together with the always empty name map from
		/// GetMethodNameTransformationMap.
		/// </summary>
		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			if (DynamicLayout == null)
				return null;
			LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject((KBModel)FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement;
			var methodNameTransformationMap = GetMethodNameTransformationMap(layoutDefinitionRootNode);
			return layoutDefinitionRootNode.GetGridAbstractWebForm(this, FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, methodNameTransformationMap);
		}


		/// <summary>
		/// Builds the grid in a fixed order: the grid start, then the remove action column styled
		/// with RemoveItemActionClass, then the columns of each child field, then hidden key
		/// columns and the grid end. The control theme is taken from the parent when it is a
		/// GridNode; any other grid kind uses "Grid_WorkWith".
		/// </summary>
		private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{
			BaseGridNode baseGridNode = GetParent<BaseGridNode>();
			StringBuilder sb = new StringBuilder();

			string controlWebTo = baseGridNode is GridNode ? ((GridNode)baseGridNode).Theme.ToString() : "Grid_WorkWith";
			sb.Append(WebLayoutHelper.BeginSimpleGrid(baseGridNode.GetControlNameFromId("SelectedItemsGrid"), controlWebTo));

			sb.Append(WebLayoutHelper.SimpleGridVariable(baseGridNode.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));

			foreach (SelectionSummaryFieldNode child in GetChildrenByType<SelectionSummaryFieldNode>())
				child.AppendAbstractGridWebForm(sb, webFormPart);

			// Adds one hidden column for each selected key item that no child field is related to.
			// Example: with keys A and B and a child related to A, only B's
			// SelectionSummaryVariableName is added, with ColVisible false.
			foreach (IGridItem k in System.Linq.Enumerable.Where(baseGridNode.GetSelectedKeyItems(), k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)))
			{
				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(k.SelectionSummaryVariableName, null, null, null, new Dictionary<string, object>() { {"ColVisible",false} }));
			}
			sb.Append(WebLayoutHelper.EndSimpleGrid());

			return sb.ToString();
		}

		/// <summary>
		/// Grid mode always needs the remove action variable. Layout mode needs it only when the
		/// layout declares an action named "Remove".
		/// </summary>
		internal bool RequiresDeleteActionVariable()
		{
			return (GridSummaryRender == GridSummaryRender_Enum.Grid || (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction()));
		}

		private bool LayoutHasRemoveAction()
		{
			if (DynamicLayout != null)
			{
				// The search looks only at direct action children of the layout's UI elements
				// node.
				return ((LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject((KBModel)FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
			}
			return false;
		}

		/// <summary>
		/// Runs only in layout mode with a layout set. Each layout variable slot without a child of
		/// the same LayoutSlotName gets a new SelectionSummaryFieldNode. Slots that already have a
		/// child are left as they are, so a repeated call adds nothing for them. Its grid field is
		/// picked by the slot's preferences in this order: primary key or description attribute,
		/// then image attribute, then domain. Each later step runs only while GridFieldName is
		/// still empty.
		/// </summary>
		internal void UpdateLayoutContent()
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && DynamicLayout != null)
			{
				BaseGridNode gridNode = GetParent<BaseGridNode>();
				var uiElementsNode = GetUIElementsNode();
				KBModel model = (KBModel)FormDesignerPart.Model;
				foreach (var layoutVariableNode in uiElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
				{
					// Skips the slot when an existing child already fills it, which keeps repeated
					// calls from adding duplicates.
					if (!GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != layoutVariableNode.InternalName))
						continue;

					SelectionSummaryFieldNode summaryFieldNode = new SelectionSummaryFieldNode(this, FormDesignerPart);
					summaryFieldNode.LayoutSlotName = layoutVariableNode.InternalName;

					if (layoutVariableNode.PreferPrimaryKey)
					{
						// First() requires the parent grid to have at least one selected key item.
						// The first key wins even when there are several.
						summaryFieldNode.GridFieldName = gridNode.GetSelectedKeyItems().First().InternalName;
					}
					else if (layoutVariableNode.PreferDescriptionAttribute)
					{
						// With a base table the transaction's description attribute is searched
						// among grid attributes. Without one it is searched among grid variables
						// based on that attribute.
						if (gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable && gridNode.BaseTrn != null)
						{
							var transaction = gridNode.BaseTrn.GetKBObject(model) as Transaction;
							Jalnora.Genexus.Common.Objects.Attribute trnDA = (Jalnora.Genexus.Common.Objects.Attribute)transaction.Structure.Root.DescriptionAttribute;
							summaryFieldNode.GridFieldName = gridNode.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnDA.Key)?.InternalName;
						}
						else if (gridNode.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && gridNode.BaseTrn != null)
						{
							var transaction = gridNode.BaseTrn.GetKBObject(model) as Transaction;
							Jalnora.Genexus.Common.Objects.Attribute trnDA = (Jalnora.Genexus.Common.Objects.Attribute)transaction.Structure.Root.DescriptionAttribute;
							summaryFieldNode.GridFieldName = gridNode.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == trnDA.Key)?.InternalName;
						}

						// Falls back to the first character, varchar or longvarchar grid item.
						// This also covers grids without a base transaction, and the result is
						// null when there is none.
						if (string.IsNullOrEmpty(summaryFieldNode.GridFieldName))
						{
							summaryFieldNode.GridFieldName = gridNode.GridItems.FirstOrDefault(i => i.DataType == Jalnora.Genexus.Common.eDBType.CHARACTER || i.DataType == Jalnora.Genexus.Common.eDBType.LONGVARCHAR || i.DataType == Jalnora.Genexus.Common.eDBType.VARCHAR)?.InternalName;
						}
					}

					// This step is not exclusive with the description step. It runs only if that
					// step, or a primary key choice, left the name empty.
					if (string.IsNullOrEmpty(summaryFieldNode.GridFieldName) && layoutVariableNode.PreferImageAttribute)
					{
						if (gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable && gridNode.BaseTrn != null)
						{
							var transaction = gridNode.BaseTrn.GetKBObject(model) as Transaction;
							Jalnora.Genexus.Common.Objects.Attribute trnIA = (Jalnora.Genexus.Common.Objects.Attribute)transaction.Structure.Root.ImageAttribute;
							// A transaction without an image attribute skips straight to the
							// bitmap fallback below.
							if (trnIA != null)
							{
								summaryFieldNode.GridFieldName = gridNode.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnIA.Key)?.InternalName;
							}
						}
						else if (gridNode.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && gridNode.BaseTrn != null)
						{
							var transaction = gridNode.BaseTrn.GetKBObject(model) as Transaction;
							Jalnora.Genexus.Common.Objects.Attribute trnIA = (Jalnora.Genexus.Common.Objects.Attribute)transaction.Structure.Root.ImageAttribute;
							if (trnIA != null)
							{
								summaryFieldNode.GridFieldName = gridNode.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == trnIA.Key)?.InternalName;
							}
						}

						if (string.IsNullOrEmpty(summaryFieldNode.GridFieldName))
						{
							summaryFieldNode.GridFieldName = gridNode.GridItems.FirstOrDefault(i => i.DataType == Jalnora.Genexus.Common.eDBType.BITMAP)?.InternalName;
						}
					}

					// Tries three sources in turn: attributes whose domain is the slot's domain,
					// then variables based on that domain, then any grid item whose data type
					// equals the domain's type.
					if (string.IsNullOrEmpty(summaryFieldNode.GridFieldName) && layoutVariableNode.PreferAttributesBasedOnDomain != null)
					{
						var domain = layoutVariableNode.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
						if (domain != null)
						{
							summaryFieldNode.GridFieldName = gridNode.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == domain)?.InternalName;
							if (string.IsNullOrEmpty(summaryFieldNode.GridFieldName))
							{
								summaryFieldNode.GridFieldName = gridNode.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Domain && v.BasedOn.ObjKey == layoutVariableNode.PreferAttributesBasedOnDomain.ObjKey)?.InternalName;
							}
							if (string.IsNullOrEmpty(summaryFieldNode.GridFieldName))
							{
								summaryFieldNode.GridFieldName = gridNode.GridItems.FirstOrDefault(i => i.DataType == domain.Type)?.InternalName;
							}
						}
					}

					// The child is added even when no grid field was found, and its GridFieldName
					// then stays null or empty.
					AddNewChild(summaryFieldNode);
				}
			}
		}

		/// <summary>
		/// Returns null when the layout's designer root is not a LayoutDefinitionRootNode. Callers
		/// must have checked that DynamicLayout is set.
		/// </summary>
		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			return (DynamicLayout.GetKBObject((KBModel)FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		/// <summary>
		/// This node itself fills the layout's "Remove" slot, and GetContentNodes lists it next to
		/// its children.
		/// </summary>
		public string LayoutSlotName
		{
			get { return "Remove"; }
		}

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
			return InternalName + "_UserRegion";
		}

		/// <summary>
		/// Example: a parent named Grid1 and layout name Main give "Grid1_SelectionSummary_Main".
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
		/// Uses the same filter as the hidden columns of the grid form and ignores slotsInWebForm.
		/// The sequence is lazy, so it reflects the children at the time it is enumerated.
		/// </summary>
		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			return GetParent<BaseGridNode>().GetSelectedKeyItems().
				Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k)).Select(v => v.SelectionSummaryVariableName);
		}

		public string GetInvisibleControlsSectionName()
		{
			return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}

		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			// Children with a non-empty slot name come first and this node is always last.
			return Children.Where(c => c is IDynamicLayoutContentNode && !String.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName)).Append(this).Cast<IDynamicLayoutContentNode>();
		}

		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}

		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			return new Dictionary<string, string>();
		}

		public int GetColumnsExtraSmall()
		{
			return this.ColumnsExtraSmall;
		}

		public int GetColumnsSmall()
		{
			return this.ColumnsSmall;
		}

		public int GetColumnsMedium()
		{
			return this.ColumnsMedium;
		}

		public int GetColumnsLarge()
		{
			return this.ColumnsLarge;
		}

		public DataSelector GetDataSelector()
		{
			return null;
		}

		public bool ShouldSetUniqueInGridControl()
		{
			return false;
		}

		public UniqueType GetUnique()
		{
			return null;
		}

		public string[] GetDataSelectorParameters()
		{
			return null;
		}

		/// <summary>
		/// Finds the layout's direct child named "Remove". In every XML node matched by its
		/// variable XPath, the "attribute" value is replaced with the parent grid's remove action
		/// variable prefixed by "&amp;". Nothing changes when the layout has no such child.
		/// </summary>
		public void ApplyTransformation(System.Xml.XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionActionNode removeAction = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");
			if (removeAction != null)
			{
				foreach (XmlNode actionNode in xml.SelectNodes(removeAction.VariableXpathSearchExpression)) 
				{
					actionNode.Attributes["attribute"].Value = "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}
		}

		public void ApplyTransformationToHtmlForm(System.Xml.XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			throw new NotSupportedException();
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			// Maps the layout Remove button's action variable to the grid's remove action variable
			// so that references to it are renamed. Dictionary.Add throws if that key is already
			// in the map.
			DynamicLayoutActionNode removeButton = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
			if (removeButton != null)
			{
				variableNameMap.Add("&" + removeButton.GetVariableNameFromId("Action"), "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
			}
		}


		
		/// <summary>
		/// The single command this node offers.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandOpenLayout();
		}

		/// <summary>
		/// Works only in layout mode with a layout set. First, each child field that is not related
		/// to a grid field gets a SetEmpty call on its EmptyVariable. Then the layout's Load event
		/// source, mapped through this node, is appended between start and end marker comments that
		/// name the layout.
		/// </summary>
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && DynamicLayout != null)
			{
				foreach (SelectionSummaryFieldNode fieldNode in GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
				{
					sb.AppendLine("&" + fieldNode.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
				}

				LayoutDefinitionUIElementsNode uiElementsNode = GetUIElementsNode();
				// The root is taken from the UI elements node's own designer part, that is the
				// layout's, not this panel's.
				LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)uiElementsNode.FormDesignerPart.RootElement;
				string loadSource = (uiElementsNode.Parent as LayoutDefinitionRootNode).GetMappedSource(layoutRootNode.GetStandardEventNameSourceFromId("Load"), this);
				// Whitespace-only load code is not emitted, so no empty marker block appears.
				// loadSource must not be null here.
				if (!string.IsNullOrEmpty(loadSource.Trim()))
				{
					string layoutName = DynamicLayout.GetName((KBModel)FormDesignerPart.Model);
					sb.AppendLine();
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutName));
					sb.AppendLine(loadSource);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutName));
				}
			}
		}

		public override int GetHelpPageId()
		{
			return 21512;
		}
	}
}
