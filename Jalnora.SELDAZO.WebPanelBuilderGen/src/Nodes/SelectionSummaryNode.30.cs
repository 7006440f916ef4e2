/*
 * Defines a designer node that shows the items picked in a parent grid, rendered either as a plain
 * grid or through a referenced web panel layout, chosen by GridSummaryRender. That render mode
 * drives which properties are shown, which defaults apply, which abstract web form is produced and
 * whether load code and a remove-action variable are needed. In DynamicLayout mode,
 * UpdateLayoutContent adds one SelectionSummaryFieldNode child per unmapped layout variable and
 * picks a grid field for each. The layout then reads this node through the slot, transformation
 * and invisible-variable methods further down. Most members reach the parent BaseGridNode through
 * GetParent, so the node expects to sit beneath a grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.ComponentModel;
using Artech.Genexus.Common.Helpers;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SelectionSummary",
		false,
		"LanviRa.Resources.Icons, SelectionSummary",
		typeof(LanviRa.Resources.Icons),
		ManagesChildrenSet = true,
		InternalNameVisible = false,
		ImageProperties = "GridSummaryRender"
	)]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands, ICanDeleteChildNode
	{
		/// <summary>
		/// Fixed values: paging and scrollbar don't depend on any property of this node.
		/// </summary>
		public string GetPagingMode()
		{
			return "OnePageAtATime";
		}

		public string GetScrollBar()
		{
			return "Grid";
		}
		public override string ImageName
		{
			get
			{
				// Only DynamicLayout gets the "SelectionSummary" icon; Grid and any other enum
				// value fall back to "Columns".
				GridSummaryRender_Enum grsr =  GridSummaryRender;
				if(grsr == GridSummaryRender_Enum.Grid)
				{
					return "Columns";
				}
				else if(grsr == GridSummaryRender_Enum.DynamicLayout)
				{
					return "SelectionSummary";
				}
				else
				{
					return "Columns";
				}
			}

		}

		/// <summary>
		/// Every child is refused deletion, whatever its type.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return false;
		}

		/// <summary>
		/// Render mode switch read by ImageName, IsVisibleProperty, GetAbstractWebForm,
		/// RequiresDeleteActionVariable, UpdateLayoutContent and
		/// AppendSelectionSummaryGridLoadCode.
		/// </summary>
		[NodePropertyDefinition]
		public GridSummaryRender_Enum GridSummaryRender
		{
			get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
			set { SetPropertyValue("GridSummaryRender", value); }
		}

		/// <summary>
		/// The default is supplied by GetDefaultValue from the WebPanelDesignerSettings captions.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string NoItemsSelectedCaption
		{
			get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
			set { SetPropertyValue("NoItemsSelectedCaption", value); }
		}

		/// <summary>
		/// Shown only when the parent grid's responsive layout object supports an "all" tab or
		/// textblock; see IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string AllItemsCaption
		{
			get { return GetPropertyValue<string>("AllItemsCaption"); }
			set { SetPropertyValue("AllItemsCaption", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string SelectedItemsCaption
		{
			get { return GetPropertyValue<string>("SelectedItemsCaption"); }
			set { SetPropertyValue("SelectedItemsCaption", value); }
		}

		/// <summary>
		/// Shown only in Grid mode; it defaults to the "Image_Action" class and styles the remove
		/// column built in GetGridAbstractWebForm.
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

		/// <summary>
		/// Every DynamicLayout-mode path checks this reference for null first and then yields a
		/// column count of 1, a null web form, no remove action or no new fields.
		/// </summary>
		[NodePropertyDefinition]
		[Category("DynamicLayout")]
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = ReferenceType.Hard)]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set
			{
				SetPropertyValue("DynamicLayout", value);
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1); // "will be different from its real hash so that the system recognizes there are changes to be aplied
			}
		}


		/// <summary>
		/// Never shown in the property grid, because IsVisibleProperty returns false for it.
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
		/// The four column counts default through GetColumnsForScreenSize, using the keys
		/// multi_columns_xs, _sm, _md and _lg read from the layout's grid.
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
		[BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		[Category("DynamicLayout")]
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
		/// Any name not listed stays visible. The caption cases look up the layout object of the
		/// parent grid's ResponsiveLayoutObject, so they need a BaseGridNode parent with that
		/// object set.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "RemoveItemActionClass":
					return GridSummaryRender == GridSummaryRender_Enum.Grid;
				case "DynamicLayout":
				case "ColumnsExtraSmall":
				case "ColumnsSmall":
				case "ColumnsMedium":
				case "ColumnsLarge":
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "LastDynamicLayoutStructureVersionNumber":
					return false;
				case "AllItemsCaption":
					// AllItemsCaption is visible if the layout offers either form of the "all"
					// display; SelectedItemsCaption below follows the same rule for the "selected"
					// display.
					var layoutANSA = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, (KBModel)FormDesignerPart.Model);
					return layoutANSA.SupportsSelectionSummaryAllTab || layoutANSA.SupportsSelectionSummaryAllTextblock;
				case "SelectedItemsCaption":
					var layoutSICA = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, (KBModel)FormDesignerPart.Model);
					return layoutSICA.SupportsSelectionSummarySelectedTab || layoutSICA.SupportsSelectionSummarySelectedTextblock;
			}
			return true;
		}

		/// <summary>
		/// A true return hands back a computed default. For unlisted names it returns false with a
		/// null value, so the caller keeps its own default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "NoItemsSelectedCaption":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
					return true;
				case "RemoveItemActionClass":
					value = new ClassType((KBModel)FormDesignerPart.Model, "Image_Action");
					return true;
				case "AllItemsCaption":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
					return true;
				case "SelectedItemsCaption":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
					return true;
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
			}
			value = null;
			return false;
		}

		/// <summary>
		/// Get columns for screen size.
		/// </summary>
		/// <returns>A <see cref="System.Int32" />.</returns>
		/// <param name="propName">A <see cref="System.String" />.</param>
		private int GetColumnsForScreenSize(string propName)
		{
			if (DynamicLayout != null)
			{
				// Reads the layout web panel's form XML and takes the
				// PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute of its first grid element. That
				// attribute's value is itself an XML document, which is parsed again.
				string layoutObjectXml = DynamicLayout.GetKBObject((KBModel)FormDesignerPart.Model).Parts.Get<Jalnora.Genexus.Common.Parts.WebFormPart>().EditableContent;
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(layoutObjectXml);
				// "//grid" matches the first grid element in document order. If no grid exists,
				// SelectSingleNode returns null and the Attributes access throws.
				XmlAttribute xmlCustomPropertiesAttribute = (XmlAttribute)xmlDocument.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (xmlCustomPropertiesAttribute != null)
				{
					string xmlString = xmlCustomPropertiesAttribute.Value;
					XmlDocument xmlPatternDoc = new XmlDocument();
					xmlPatternDoc.LoadXml(xmlString);
					// Finds the Name element whose text equals the key and reads its sibling
					// Value. For example, Name "multi_columns_md" with Value "3" returns 3; a
					// non-numeric Value makes int.Parse throw FormatException.
					XmlNode propertyValueNode = xmlPatternDoc.SelectSingleNode($"//Property/Name[text()='{propName}']");
					if (propertyValueNode != null)
					{
						XmlNode valueNode = propertyValueNode.ParentNode.SelectSingleNode("./Value");
						return int.Parse(valueNode.InnerText);
					}
				}
			}
			// Returned when no layout is set, the custom-properties attribute is absent or the key
			// is not listed.
			return 1;
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Grid and DynamicLayout each have their own builder; any other mode yields null.
			GridSummaryRender_Enum gsr =  GridSummaryRender;
			if(gsr == GridSummaryRender_Enum.Grid)
			{
				return GetGridAbstractWebForm(webFormPart);
			}
			else if(gsr == GridSummaryRender_Enum.DynamicLayout)
			{
				return GetDynamicLayoutAbstractWebForm(webFormPart);
			}
			return null;
		}

		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			if (DynamicLayout == null)
				return null;
			// Loads the referenced layout's designer root and lets it build the grid form. It
			// passes this node as the content source and this panel's root WebFormNode; the map
			// from GetMethodNameTransformationMap is always empty here.
			LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)DynamicLayout.GetKBObject((KBModel)FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
			Dictionary<string, string> methodNameTransformationMap = GetMethodNameTransformationMap(layoutRootNode);
			return layoutRootNode.GetGridAbstractWebForm(this, FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, methodNameTransformationMap);
		}

		private string GetGridAbstractWebForm(WebFormPart webFormPart)
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();
            StringBuilder abstractWebform = new StringBuilder();
			// A GridNode parent supplies its theme as the grid class; any other BaseGridNode gets
			// "Grid_WorkWith".
			string gridName = gridNode is GridNode ? gridNode.Theme.ToString() : "Grid_WorkWith";
			abstractWebform.Append(WebLayoutHelper.BeginSimpleGrid(gridNode.GetControlNameFromId("SelectedItemsGrid"), gridName));
			// Column order is the remove-action variable first, then one column per summary field
			// in child order, then hidden key columns.
			abstractWebform.Append(WebLayoutHelper.SimpleGridVariable(gridNode.GetVariableNameFromId("SelectedItemRemoveAction"), RemoveItemActionClass.ToString(), string.Empty));
			foreach (SelectionSummaryFieldNode f in GetChildrenByType<SelectionSummaryFieldNode>())
			{
				f.AppendAbstractGridWebForm(abstractWebform, webFormPart);
			}

            // Keeps only selected key items that no summary field already shows. For example, with
            // keys A and B and a field bound to A, only B gets a hidden column.
            // GetInvisibleVariables uses the same filter, so both must change together.
            var orderedList = gridNode.GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k));
            foreach (var key in orderedList)
            {
				Dictionary<string, object> dict = new Dictionary<string, object>();
                dict["ColVisible"] = false;
                abstractWebform.AppendLine(WebLayoutHelper.SimpleGridVariable(key.SelectionSummaryVariableName, null, null, null, dict));
            }

			abstractWebform.Append(WebLayoutHelper.EndSimpleGrid());
			return abstractWebform.ToString();
		}

		/// <summary>
		/// Grid mode always needs the remove-action variable; DynamicLayout mode needs it only when
		/// the layout declares an action named "Remove".
		/// </summary>
		internal bool RequiresDeleteActionVariable()
		{
			return GridSummaryRender == GridSummaryRender_Enum.Grid ||
					(GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && LayoutHasRemoveAction());
		}

		private bool LayoutHasRemoveAction()
		{
			if (DynamicLayout != null)
			{
				var rootNode = ((LayoutDefinitionRootNode)DynamicLayout.GetKBObject((KBModel)FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement);
				// Only direct LayoutDefinitionActionNode children of the layout's UI elements node
				// are searched.
				return rootNode.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Any(a => a.InternalName == "Remove");
			}
			return false;
		}

		/// <summary>
		/// Existing fields are never removed or rebound. Only layout variables without a matching
		/// field get a new one, so repeated calls don't duplicate fields.
		/// </summary>
		internal void UpdateLayoutContent()
		{
			BaseGridNode grid;
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && DynamicLayout != null)
			{
				grid = GetParent<BaseGridNode>();
				var uiElementsNode = GetUIElementsNode();
				var model = (KBModel)FormDesignerPart.Model;

				foreach (LayoutDefinitionVariableNode layoutVariable in uiElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
				{
					// Layout variables already mapped to a summary field are skipped
					if (!GetChildrenByType<SelectionSummaryFieldNode>().All(sf => sf.LayoutSlotName != layoutVariable.InternalName))
						continue;

					SelectionSummaryFieldNode f = new SelectionSummaryFieldNode(this, FormDesignerPart);
					f.LayoutSlotName = layoutVariable.InternalName;

					// Lookups run in the order primary key, description, image, domain. Each later
					// step runs only while GridFieldName is still empty. First() throws if the
					// grid has no selected key items.
					if (layoutVariable.PreferPrimaryKey)
					{
						f.GridFieldName = grid.GetSelectedKeyItems().First().InternalName;
					}
					else if (layoutVariable.PreferDescriptionAttribute)
					{
						// With a base table, the match is the grid attribute equal to the
						// transaction's description attribute. Without one, it is a grid variable
						// based on that attribute. Otherwise the first character-typed item
						// (CHARACTER, VARCHAR or LONGVARCHAR) is used.
						if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable && grid.BaseTrn != null)
						{
							Transaction baseTrn = grid.BaseTrn.GetKBObject(model) as Transaction;
							Attribute descriptionAttribute = (Attribute)baseTrn.Structure.Root.DescriptionAttribute;
							var sourceNode = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == descriptionAttribute.Key);
							f.GridFieldName = sourceNode != null ? sourceNode.InternalName : null;
						}
						else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && grid.BaseTrn != null)
						{
							Transaction baseTrn = grid.BaseTrn.GetKBObject(model) as Transaction;
							Attribute descriptionAttribute = (Attribute)baseTrn.Structure.Root.DescriptionAttribute;
							var sourceNode = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == descriptionAttribute.Key);
							f.GridFieldName = sourceNode != null ? sourceNode.InternalName : null;
						}
						if (string.IsNullOrEmpty(f.GridFieldName))
						{
							var sourceNode = grid.GridItems.FirstOrDefault(item => item.DataType == eDBType.CHARACTER || item.DataType == eDBType.VARCHAR || item.DataType == eDBType.LONGVARCHAR);
							f.GridFieldName = sourceNode != null ? sourceNode.InternalName : null;
						}
					}

					// Runs for an image preference even after a description lookup has failed. For
					// example, with no description match and no character item, a variable
					// preferring both still gets the first BITMAP item.
					if (string.IsNullOrEmpty(f.GridFieldName) && layoutVariable.PreferImageAttribute)
					{
						if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable && grid.BaseTrn != null)
						{
							Transaction baseTrn = grid.BaseTrn.GetKBObject(model) as Transaction;
							Attribute imageAttribute = (Attribute)baseTrn.Structure.Root.ImageAttribute;
							if (imageAttribute != null)
							{
								var sourceNode = grid.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == imageAttribute.Key);
								f.GridFieldName = sourceNode != null ? sourceNode.InternalName : null;
							}
						}
						else if (grid.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && grid.BaseTrn != null)
						{
							Transaction baseTrn = grid.BaseTrn.GetKBObject(model) as Transaction;
							Attribute imageAttribute = (Attribute)baseTrn.Structure.Root.ImageAttribute;
							if (imageAttribute != null)
							{
								var sourceNode = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Attribute && v.BasedOn.ObjKey == imageAttribute.Key);
								f.GridFieldName = sourceNode != null ? sourceNode.InternalName : null;
							}
						}
						if (string.IsNullOrEmpty(f.GridFieldName))
						{
							var sourceNode = grid.GridItems.FirstOrDefault(item => item.DataType == eDBType.BITMAP);
							f.GridFieldName = sourceNode != null ? sourceNode.InternalName : null;
						}
					}

					// Domain matching tries a grid attribute whose domain is this domain, then a
					// variable based on the domain, then any item whose data type equals the
					// domain's type.
					if (string.IsNullOrEmpty(f.GridFieldName) && layoutVariable.PreferAttributesBasedOnDomain != null)
					{
						Domain domain = layoutVariable.PreferAttributesBasedOnDomain.GetTypedObject(model) as Domain;
						if (domain != null)
						{
							var attributeNode = grid.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Attribute).DomainBasedOn == domain);
							f.GridFieldName = attributeNode != null ? attributeNode.InternalName : null;
							if (string.IsNullOrEmpty(f.GridFieldName))
							{
								var variableNode = grid.GridVariables.FirstOrDefault(v => v.BasedOn.BasedOn == BasedOnType.Domain && v.BasedOn.ObjKey == layoutVariable.PreferAttributesBasedOnDomain.ObjKey);
								f.GridFieldName = variableNode != null ? variableNode.InternalName : null;
							}
							if (string.IsNullOrEmpty(f.GridFieldName))
							{
								var itemNode = grid.GridItems.FirstOrDefault(item => item.DataType == domain.Type);
								f.GridFieldName = itemNode != null ? itemNode.InternalName : null;
							}
						}
					}
					// The field is added even if no lookup matched, leaving GridFieldName null.
					AddNewChild(f);
				}
			}
		}

		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			// Needs DynamicLayout to be set. It returns null when the layout root isn't a
			// LayoutDefinitionRootNode.
			return (DynamicLayout.GetKBObject((KBModel)FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode)?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		/// <summary>
		/// Binds this node to the layout's "Remove" slot, the same name that ApplyTransformation
		/// and AddControlsToTransformationMap look up.
		/// </summary>
		public string LayoutSlotName { get { return "Remove"; } }

		public string GetGridControlName()
		{
			// Uses the same "SelectedItemsGrid" id as GetGridAbstractWebForm, so both render modes
			// give the grid control the same name.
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
		/// For example, a parent named "Grid1" and a layout name "Card" give
		/// "Grid1_SelectionSummary_Card".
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
		/// The selected key variables that no summary field shows, matching the hidden columns of
		/// the Grid render.
		/// </summary>
		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			var orderedList = GetParent<BaseGridNode>().GetSelectedKeyItems().Where(k => GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.GetRelatedGridField() != k));
			return orderedList.Select(o => o.SelectionSummaryVariableName);
		}

		public string GetInvisibleControlsSectionName()
		{
			return GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}

		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			// Children with a non-empty slot name, followed by this node itself, which is always
			// last.
			return this.Children.Where(c => c is IDynamicLayoutContentNode && !string.IsNullOrEmpty((c as IDynamicLayoutContentNode).LayoutSlotName)).Append(this).Cast<IDynamicLayoutContentNode>();
		}

		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}

		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			// Always empty, so method names from the layout are not renamed for this node.
			return new Dictionary<string, string>();
		}

		/// <summary>
		/// These getters pass the column properties, possibly defaulted from the layout, to the
		/// layout builder.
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
			// The summary has no data selector of its own, so this and its parameters are null.
			return null;
		}

		public string[] GetDataSelectorParameters()
		{
			return null;
		}

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// The cast requires that a child named "Remove", if present, is a
			// LayoutDefinitionActionNode. Each XML node matched by that action's variable XPath is
			// rebound to the parent grid's remove-action variable, prefixed with "&".
			LayoutDefinitionActionNode removeActionNode = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");
			if (removeActionNode != null)
			{
				foreach (XmlNode actionNode in xml.SelectNodes(removeActionNode.VariableXpathSearchExpression))
				{
					actionNode.Attributes["attribute"].Value = "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			// Maps the layout action's "Action" variable to the grid's remove-action variable.
			// Dictionary.Add throws if that key is already in the map, so it must be added only
			// once per map.
			var layoutRemoveActionToGridNode = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
			if (layoutRemoveActionToGridNode != null)
			{
				var gridNode = GetParent<BaseGridNode>();
				variableNameMap.Add("&" + layoutRemoveActionToGridNode.GetVariableNameFromId("Action"), "&" + gridNode.GetVariableNameFromId("SelectedItemRemoveAction"));
			}
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The only command offered is opening the layout.
			yield return new CommandOpenLayout();
		}

		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			// Grid mode appends nothing. DynamicLayout mode first clears the empty variable of
			// each field not tied to a grid field.
			if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
			{
				foreach (var f in GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
				{
					sb.AppendLine($"&{f.GetVariableNameFromId("EmptyVariable")}.SetEmpty()");
				}
				var layoutNode = GetUIElementsNode();
				var rootLayoutNode = (LayoutDefinitionRootNode)layoutNode.FormDesignerPart.RootElement;
				// Takes the layout's Load event source mapped for this node. Because
				// GetUIElementsNode dereferences DynamicLayout, this path needs a layout to be
				// set.
				var loadCode = (layoutNode.Parent as LayoutDefinitionRootNode).GetMappedSource(rootLayoutNode.GetStandardEventNameSourceFromId("Load"), this);
				// Blank load code is skipped; otherwise it is wrapped between start and end
				// comment lines naming the layout.
				if (!string.IsNullOrEmpty(loadCode.Trim()))
				{
					sb.AppendLine();
					sb.AppendLine($"//+ Code inherited form layout {((KBObjectReference)this.DynamicLayout).GetName((KBModel)this.FormDesignerPart.Model)} start");
					sb.AppendLine(loadCode);
					sb.AppendLine($"//- Code inherited form layout {((KBObjectReference)this.DynamicLayout).GetName((KBModel)this.FormDesignerPart.Model)} end");
				}
			}
		}

		public override int GetHelpPageId()
		{
			return 21512;
		}
	}
}
