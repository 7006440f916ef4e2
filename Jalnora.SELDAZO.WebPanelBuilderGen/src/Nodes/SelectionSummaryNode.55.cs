/*
 * Configures and generates a grid's selection summary, which lists the rows a user has selected.
 * It can render in one of two ways, chosen by GridSummaryRender. In Grid mode,
 * GetGridAbstractWebForm builds a simple grid with a remove-action column, the child field columns
 * and hidden key columns. In DynamicLayout mode, a referenced web panel supplies the layout.
 * UpdateLayoutContent creates one child field per unfilled layout variable slot, and the
 * transformation methods rewire the layout's Remove action to the parent grid's
 * SelectedItemRemoveAction variable. Most lookups go through the parent BaseGridNode and the
 * FormDesignerPart model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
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
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using LanviRa.Utils;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(Icons), InternalNameVisible = false, ImageProperties = "GridSummaryRender")]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands
	{
		/// <summary>
		/// Picks the designer icon from the render mode: DynamicLayout shows "SelectionSummary",
		/// and every other mode falls back to "Columns".
		/// </summary>
		public override string ImageName
		{
			//Image name depends on the GridSummaryRender property value
			get
			{
				switch (GridSummaryRender)
				{
					case GridSummaryRender_Enum.DynamicLayout:
						{
							return "SelectionSummary";
						}
					default:
						{
							return "Columns";
						}
				}
			}
		}

		[NodePropertyDefinition]
		public GridSummaryRender_Enum GridSummaryRender
		{
			get { return GetPropertyValue<GridSummaryRender_Enum>(); }
			set { SetPropertyValue("GridSummaryRender", value); }
		}


		/// <summary>
		/// The value is seeded from WebPanelDesignerSettings by GetDefaultValue when the node is
		/// added or removed.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public string NoItemsSelectedCaption
		{
			get { return GetPropertyValue<string>(); }
			set { SetPropertyValue("NoItemsSelectedCaption", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string AllItemsCaption
		{
			get { return GetPropertyValue<string>(); }
			set { SetPropertyValue("AllItemsCaption", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string SelectedItemsCaption
		{
			get { return GetPropertyValue<string>(); }
			set { SetPropertyValue("SelectedItemsCaption", value); }
		}

		[NodePropertyDefinition]
		[Category("Grid")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public ClassType RemoveItemActionClass
		{
			get { return GetPropertyValue<ClassType>(); }
			set { SetPropertyValue("RemoveItemActionClass", value); }
		}

		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = ReferenceType.Weak)]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>(); }
			set
			{
				SetPropertyValue("DynamicLayout", value);
				// Sets the value to -1 through SetPropertyValue directly rather than through the
				// property setter.
				this.SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}


		/// <summary>
		/// Hidden in the property grid: IsVisibleProperty always returns false for it.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get { return GetPropertyValue<int>(); }
			set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}

		/// <summary>
		/// Defaults are recomputed from the referenced layout through GetColumnsForScreenSize with
		/// the "multi_columns_xs" key, falling back to 1.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>(); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>(); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>(); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[BaseDesignerNodeDefaultValueResolver("DynamicLayout")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>(); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

		/// <summary>
		/// Visibility depends on two things: whether the parent grid's responsive layout object
		/// supports the "all" and "selected" captions (as a tab or a textblock), and the current
		/// render mode. Unlisted properties stay visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "AllItemsCaption":
					{
						// Needs a BaseGridNode ancestor with a ResponsiveLayoutObject, because the
						// cache lookup is keyed on its EntityKey.
						LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
						if (layoutObject.SupportsSelectionSummaryAllTab)
						{
							return true;
						}
						return layoutObject.SupportsSelectionSummaryAllTextblock;
					}
				case "SelectedItemsCaption":
					{
						LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(this.GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
						if (layoutObject.SupportsSelectionSummarySelectedTab)
						{
							return true;
						}
						return layoutObject.SupportsSelectionSummarySelectedTextblock;
					}
				case "RemoveItemActionClass":
					{
						return GridSummaryRender == GridSummaryRender_Enum.Grid;
					}
				case "DynamicLayout":
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					{
						return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
					}
				// The version number is internal bookkeeping for the dynamic layout, so it is
				// never shown.
				case "LastDynamicLayoutStructureVersionNumber":
					{
						return false;
					}
				default:
					{
						return true;
					}
			}
		}

		/// <summary>
		/// Returning false tells the caller no default is supplied and leaves value null. Every
		/// handled property returns true with its computed value.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "NoItemsSelectedCaption":
					{
						// Caption defaults come from the web panel designer settings of the form
						// that owns this node.
						value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
						return true;
					}
				case "AllItemsCaption":
					{
						value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
						return true;
					}
				case "SelectedItemsCaption":
					{
						value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
						return true;
					}
				case "RemoveItemActionClass":
					{
						// The remove-item column gets the "Image_Action" theme class of the
						// current model by default.
						value = new ClassType(this.FormDesignerPart.Model, "Image_Action");
						return true;
					}
				// The four column defaults differ only in the custom-property key looked up in the
				// layout, from xs to lg.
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
					{
						value = null;
						return false;
					}
			}
		}

		/// <summary>
		/// Reads a column count from the referenced layout. It loads the layout web panel's
		/// WebFormPart XML, takes the first grid element's PATTERN_ELEMENT_CUSTOM_PROPERTIES
		/// attribute and parses that attribute's value as a second XML document. It then returns
		/// the Value next to the Name equal to propName. For example, Name "multi_columns_md" with
		/// Value "3" makes ColumnsMedium default to 3.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (this.DynamicLayout != null)
			{
				string layoutContent = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<WebFormPart>().EditableContent;
				XmlDocument layout = new XmlDocument();
				layout.LoadXml(layoutContent);
				XmlAttribute layoutAttribute = layout.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];

				//If we found the attribute get the value
				if (layoutAttribute != null)
				{
					string defaultValues = layoutAttribute.Value;

					//Find the value for the property we want
					XmlDocument doc = new XmlDocument();
					doc.LoadXml(defaultValues);
					XmlNode propValue = doc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
					if (propValue != null)
					{
						return int.Parse(propValue.ParentNode.SelectSingleNode("./Value").InnerText);
					}
				}
			}

			// The value is 1 when no layout is referenced, the grid has no custom properties
			// attribute, or the key is not present.
			return 1;
		}

		/// <summary>
		/// Dispatches on render mode. Any mode other than Grid or DynamicLayout produces no web
		/// form and returns null.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			switch (this.GridSummaryRender)
			{
				case GridSummaryRender_Enum.Grid:
					{
						return GetGridAbstractWebForm(webFormPart);
					}
				case GridSummaryRender_Enum.DynamicLayout:
					{
						return GetDynamicLayoutAbstractWebForm(webFormPart);
					}

			}
			return null;
		}

        /// <summary>
        /// Delegates generation to the layout's root node, passing this node as the content
        /// provider and the current form's root as the target. The method-name map built here is
        /// always empty.
        /// </summary>
        public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
        {
            LayoutDefinitionRootNode root = (LayoutDefinitionRootNode)((FormDesignerPart)((WebPanel)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>()).RootElement;
            Dictionary<string, string> methodNameMap = this.GetMethodNameTransformationMap(root);
            return root.GetGridAbstractWebForm(this, this.FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, methodNameMap);
        }

		/// <summary>
		/// Builds the Grid-mode form in a fixed order: begin grid, remove-action column, one block
		/// per child field, hidden key columns, end grid. The begin and end calls must bracket
		/// everything else.
		/// </summary>
		private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{
			BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
			string gridControlName;

			StringBuilder generatedArrays = new StringBuilder();

			//Generate the "main" code
			if (parentGrid is GridNode)
			{
				// A plain GridNode reuses its theme class for the summary grid, while other grid
				// kinds use "Grid_WorkWith".
				gridControlName = parentGrid.Theme.ToString();
			}
			else
			{
				gridControlName = "Grid_WorkWith";
			}

			generatedArrays.Append(WebLayoutHelper.BeginSimpleGrid(parentGrid.GetControlNameFromId("SelectedItemsGrid"), gridControlName));

			//Remove item action
			generatedArrays.Append(WebLayoutHelper.SimpleGridVariable(parentGrid.GetVariableNameFromId("SelectedItemRemoveAction"), this.RemoveItemActionClass.ToString(), string.Empty));

			//Get the generated code for the inner arrays
			foreach (SelectionSummaryFieldNode field in this.GetChildrenByType<SelectionSummaryFieldNode>())
			{
				// Each field writes its own columns into the shared builder, so the child order
				// decides the column order.
				field.AppendAbstractGridWebForm(generatedArrays, webFormPart);
			}

			//The selected key items that are not shown by any field are added as hidden columns
			IEnumerable<IGridItem> gridItems = parentGrid.GetSelectedKeyItems().Where(k => {
				// Keeps a key item only when no field is related to it. With no fields, All is
				// true for every key, so every key becomes hidden. For example, with keys A and B
				// and one field related to A, only B is added as a hidden column.
				return this.GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k);
			});

			foreach (IGridItem k in gridItems)
			{
				Dictionary<string, object> additionalAttributes = new Dictionary<string, object>();
				// ColVisible false keeps the key value in the row without showing it.
				additionalAttributes["ColVisible"] = false;
				generatedArrays.AppendLine(WebLayoutHelper.SimpleGridVariable(k.SelectionSummaryVariableName, null, null, null, additionalAttributes));
			}

			generatedArrays.Append(WebLayoutHelper.EndSimpleGrid());
			return generatedArrays.ToString();
		}

		/// <summary>
		/// The delete-action variable is needed in Grid mode, which always has a remove column, and
		/// in DynamicLayout mode only when the layout defines a Remove action.
		/// </summary>
		internal bool RequiresDeleteActionVariable()
		{
			return GridSummaryRender == GridSummaryRender_Enum.Grid ||
				(GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());
		}

		/// <summary>
		/// Looks for an action node named "Remove" among the layout's UI elements, and returns
		/// false when no layout is referenced.
		/// </summary>
		private bool LayoutHasRemoveAction()
		{
            if (this.DynamicLayout != null)
            {
                //Get the layout from the dynamic layout reference
                LayoutDefinitionRootNode layout = (LayoutDefinitionRootNode)((FormDesignerPart)((WebPanel)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model)).Parts.Get<FormDesignerPart>()).RootElement;

                //Return true if it has the remove action
                return layout.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any(a => (a.InternalName == "Remove"));
            }

			return false;
		}

		/// <summary>
		/// Adds a child field for each variable slot of the referenced layout that has no field
		/// yet. Existing fields are never changed or removed, so running it again only fills new
		/// slots. It does nothing outside DynamicLayout mode or without a layout.
		/// </summary>
		internal void UpdateLayoutContent()
		{
			if (this.GridSummaryRender != GridSummaryRender_Enum.DynamicLayout)
			{
				return;
			}

			if (this.DynamicLayout == null)
			{
				return;
			}

			BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
			LayoutDefinitionUIElementsNode uiElementsNode = GetUIElementsNode();
			KBModel model = this.FormDesignerPart.Model;

			foreach (LayoutDefinitionVariableNode v in uiElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				//Slots that already have a field are kept as they are
				if (!this.GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != v.InternalName))
				{
					continue;
				}

				// A new field is added even if no grid field is found for it. Its GridFieldName
				// then stays empty.
				SelectionSummaryFieldNode field = new SelectionSummaryFieldNode(this, (FormDesignerPart)this.FormDesignerPart);
				field.LayoutSlotName = v.InternalName;

				//Priority is Id
				if (v.PreferPrimaryKey)
				{
					// A primary-key preference takes the first selected key item and skips the
					// description step. The image and domain steps still run but find the name
					// already set.
					field.GridFieldName = parentGrid.GetSelectedKeyItems().First().InternalName;
				}
				//Try to use the description
				else if (v.PreferDescriptionAttribute)
				{
					// With a base table, the transaction's description attribute is matched
					// against the grid's attributes. Without one, it is matched against grid
					// variables based on that attribute.
					if (parentGrid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
					{
						if (parentGrid.BaseTrn != null)
						{
							// The "as Transaction" cast yields null for a non-transaction BaseTrn,
							// which then throws on Structure. A transaction with no description
							// attribute leaves the field name unset here.
							Attribute trnDescriptionAttribute = (Attribute)(parentGrid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
							if (trnDescriptionAttribute != null)
							{
								// When no grid attribute matches, the null-conditional leaves the
								// name null, so the character-type fallback below applies.
								field.GridFieldName = parentGrid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnDescriptionAttribute.Key)?.InternalName;
							}
						}
					}
					else if (parentGrid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
					{
						if (parentGrid.BaseTrn != null)
						{
							Attribute trnDescriptionAttribute = (Attribute)(parentGrid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
							if (trnDescriptionAttribute != null)
							{
								field.GridFieldName = parentGrid.GridVariables.FirstOrDefault(variable => variable.BasedOn.BasedOn == BasedOnType.Attribute && variable.BasedOn.ObjKey == trnDescriptionAttribute.Key)?.InternalName;
							}
						}
					}

					// The fallback is the first grid item of type CHARACTER, VARCHAR or
					// LONGVARCHAR.
					if (String.IsNullOrEmpty(field.GridFieldName))
					{
						field.GridFieldName = parentGrid.GridItems.FirstOrDefault(a => {
							return a.DataType == eDBType.CHARACTER || a.DataType == eDBType.VARCHAR || a.DataType == eDBType.LONGVARCHAR;
						})?.InternalName;
					}
				}

				//Priority is Image
				if (String.IsNullOrEmpty(field.GridFieldName) && v.PreferImageAttribute)
				{
					if (parentGrid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
					{
						if (parentGrid.BaseTrn != null)
						{
							Attribute trnImageAttribute = (Attribute)(parentGrid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
							if (trnImageAttribute != null)
							{
								field.GridFieldName = parentGrid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnImageAttribute.Key)?.InternalName;
							}
						}
					}
					else if (parentGrid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
					{
						if (parentGrid.BaseTrn != null)
						{
							Attribute trnImageAttribute = (Attribute)(parentGrid.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;
							if (trnImageAttribute != null)
							{
								field.GridFieldName = parentGrid.GridVariables.FirstOrDefault(variable => variable.BasedOn.BasedOn == BasedOnType.Attribute && variable.BasedOn.ObjKey == trnImageAttribute.Key)?.InternalName;
							}
						}
					}

					if (String.IsNullOrEmpty(field.GridFieldName))
					{
						field.GridFieldName = parentGrid.GridItems.FirstOrDefault(a => {
							return a.DataType == eDBType.BITMAP;
						})?.InternalName;
					}
				}

				//Prefer based on domain
				if (String.IsNullOrEmpty(field.GridFieldName) && v.PreferAttributesBasedOnDomain != null)
				{
					Domain domain = v.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
					if (domain != null)
					{
						//Check attributes with this domain
						field.GridFieldName = parentGrid.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Attribute).DomainBasedOn == domain)?.InternalName;

						//Check variables with this domain
						field.GridFieldName = !String.IsNullOrEmpty(field.GridFieldName) ? field.GridFieldName : parentGrid.GridVariables.FirstOrDefault(variable => {
							return variable.BasedOn.BasedOn == BasedOnType.Domain && variable.BasedOn.ObjKey == v.PreferAttributesBasedOnDomain.ObjKey;
						})?.InternalName;

						//Check grid items with the type of the domain
						field.GridFieldName = !String.IsNullOrEmpty(field.GridFieldName) ? field.GridFieldName : parentGrid.GridItems.FirstOrDefault(item => item.DataType == domain.Type)?.InternalName;
					}
				}

				// The field is attached only after its slot and grid field name are set.
				this.AddNewChild(field);
			}
		}

		/// <summary>
		/// Returns the UI elements node of the referenced layout, or null when the layout's root is
		/// not a LayoutDefinitionRootNode.
		/// </summary>
		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			return (((FormDesignerPart)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>()).RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		/// <summary>
		/// This node itself fills the layout slot named "Remove", which matches the action name
		/// used by the transformation methods.
		/// </summary>
		public string LayoutSlotName
		{
			get
			{
				return "Remove";
			}
		}

		/// <summary>
		/// Uses the same control id as the Grid-mode summary grid, so both render modes share one
		/// control name.
		/// </summary>
		public string GetGridControlName()
		{
			return this.GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGrid");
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
		/// The panel name is prefixed with the parent's internal name and "_SelectionSummary_" to
		/// keep it distinct from other generated panels on the form.
		/// </summary>
		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			return this.Parent.InternalName + "_SelectionSummary_" + layoutName;
		}

		public IEnumerable<string> GetInvisibleAttributes()
		{
			return Enumerable.Empty<string>();
		}

		/// <summary>
		/// Uses the same filter as the hidden key columns in GetGridAbstractWebForm, so the hidden
		/// variables and hidden columns stay in step.
		/// </summary>
		public IEnumerable<string> GetInvisibleVariables()
		{
			return this.GetParent<BaseGridNode>().GetSelectedKeyItems().Where(k => {
				return this.GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k);
			}).Select(k => { return k.SelectionSummaryVariableName; });
		}

		public string GetInvisibleControlsSectionName()
		{
			return this.GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}

		//IDynamicLayoutContentNode
		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			return this.Children.Where(c =>
			{
				//Get the nodes that implements IDynamicLayoutContentNode and that have a layout slot name specified.
				return c is IDynamicLayoutContentNode && !String.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName);
			}).Append(this).Cast<IDynamicLayoutContentNode>();
		}

		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return this.GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}

		/// <summary>
		/// This node renames no methods, so the map is always empty.
		/// </summary>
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

		/// <summary>
		/// Rewrites the "attribute" value of every XML node the remove action's XPath selects,
		/// pointing it at the parent grid's SelectedItemRemoveAction variable with the "&amp;"
		/// prefix.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			//Remove action
			LayoutDefinitionActionNode removeAction = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => (n.InternalName == "Remove"));

			if (removeAction != null)
			{
				//Get all nodes of the remove action
				foreach (XmlNode node in xml.SelectNodes(removeAction.VariableXpathSearchExpression))
				{
					node.Attributes["attribute"].Value = "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}
		}

		/// <summary>
		/// HTML form transformation is not supported for a selection summary, and calling it
		/// throws.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Maps the layout action's own "&amp;" variable to the grid's remove-action variable.
		/// Dictionary.Add throws if that key is already in the map, so each map can receive this
		/// entry only once.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			//Remove action
			DynamicLayoutActionNode removeAction = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => (a.InternalName == "Remove"));

			if (removeAction != null)
			{
				variableNameMap.Add("&" + removeAction.GetVariableNameFromId("Action"), "&" + this.GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
			}
		}

		/// <summary>
		/// Offers a single designer command, which opens the layout.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandOpenLayout();
		}

		/// <summary>
		/// Emits load-time code only in DynamicLayout mode. It first empties the variables of
		/// fields with no related grid field, then appends the layout's Load event source, mapped
		/// for this node.
		/// </summary>
		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			if (this.GridSummaryRender != GridSummaryRender_Enum.DynamicLayout)
			{
				return;
			}

			//We need to clear the variables of the fields that are not related to a grid field
			foreach (SelectionSummaryFieldNode field in this.GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
			{
				// Fields with no grid field would otherwise keep a value from a previous row.
				sb.AppendLine("&" + field.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
			}

			//We need to use the layout where the "load" method is defined
			LayoutDefinitionUIElementsNode uiElementsNode = this.GetUIElementsNode();
			LayoutDefinitionRootNode layout = (LayoutDefinitionRootNode)uiElementsNode.FormDesignerPart.RootElement;
			// The Load source is resolved against the layout's own root, and GetMappedSource
			// adapts it to this node.
			String loadMethod = (uiElementsNode.Parent as LayoutDefinitionRootNode).GetMappedSource(layout.GetStandardEventNameSourceFromId("Load"), this);

			// Blank or whitespace-only sources are skipped, so no empty marker block is written.
			if (!String.IsNullOrEmpty(loadMethod.Trim()))
			{
				sb.AppendLine();
				// The marker comments carry the layout name, so the inherited code can be located
				// in the generated source.
				sb.AppendLine(String.Format("//+ Code inherited form layout {0} start", DynamicLayout.GetName(this.FormDesignerPart.Model)));
				sb.AppendLine(loadMethod);
				sb.AppendLine(String.Format("//- Code inherited form layout {0} end", DynamicLayout.GetName(this.FormDesignerPart.Model)));
			}
		}

		public override int GetHelpPageId()
		{
			return 21512;
		}
	}
}
