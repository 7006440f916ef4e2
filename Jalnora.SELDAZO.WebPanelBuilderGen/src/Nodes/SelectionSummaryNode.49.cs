/*
 * Defines a designer node that summarizes the rows selected in its parent grid. GridSummaryRender
 * chooses how the summary is drawn: as a generated simple grid, or through a referenced dynamic
 * layout web panel. Property accessors keep their values in the node's property bag.
 * IsVisibleProperty and GetDefaultValue decide which properties appear and what they start with,
 * using the parent grid's layout object, designer settings and the layout's grid. In layout mode,
 * UpdateLayoutContent creates a SelectionSummaryFieldNode for each layout variable slot that no
 * child fills yet, and the layout definition then builds the form through this node's
 * IDynamicLayoutContentNode methods.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;

using System.ComponentModel;

using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;

using LanviRa.Resources;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Helpers;

using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using Jalnora.Genexus.Common.Helpers;

using Jalnora.Genexus.Common.Parts;
using System.Xml;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinitionAttribute("SelectionSummary", false, "LanviRa.Resources.Icons, SelectionSummary", typeof(Icons), InternalNameVisible = false, ImageProperties = "GridSummaryRender")]
	public partial class SelectionSummaryNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, ILayoutContent, IDynamicLayoutContentNode, IGetCommands
	{
		/// <summary>
		/// Only the DynamicLayout render gets the SelectionSummary icon; Grid and any other enum
		/// value fall back to Columns.
		/// </summary>
		public override string ImageName
		{
			get
			{
				if (GridSummaryRender != GridSummaryRender_Enum.Grid)
				{
					if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
					{
						return "SelectionSummary";
					}
				}
				return "Columns";
			}
		}

		/// <summary>
		/// GetAbstractWebForm, IsVisibleProperty, RequiresDeleteActionVariable, UpdateLayoutContent
		/// and the load code all branch on this value.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		public GridSummaryRender_Enum GridSummaryRender
		{
			get { return GetPropertyValue<GridSummaryRender_Enum>("GridSummaryRender"); }
			set { SetPropertyValue("GridSummaryRender", value); }
		}

		/// <summary>
		/// Its default comes from WebPanelDesignerSettings through GetDefaultValue.
		/// </summary>
		[NodePropertyDefinitionAttribute, BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public string NoItemsSelectedCaption
		{
			get { return GetPropertyValue<string>("NoItemsSelectedCaption"); }
			set { SetPropertyValue("NoItemsSelectedCaption", value); }
		}

		/// <summary>
		/// IsVisibleProperty shows this caption only when the parent grid's layout object supports
		/// an All tab or an All textblock.
		/// </summary>
		[NodePropertyDefinitionAttribute, BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string AllItemsCaption
		{
			get { return GetPropertyValue<string>("AllItemsCaption"); }
			set { SetPropertyValue("AllItemsCaption", value); }
		}

		[NodePropertyDefinitionAttribute, BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string SelectedItemsCaption
		{
			get { return GetPropertyValue<string>("SelectedItemsCaption"); }
			set { SetPropertyValue("SelectedItemsCaption", value); }
		}

		[NodePropertyDefinitionAttribute, BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Grid"), BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public ClassType RemoveItemActionClass
		{
			get { return GetPropertyValue<ClassType>("RemoveItemActionClass"); }
			set { SetPropertyValue("RemoveItemActionClass", value); }
		}

		/// <summary>
		/// The referenced web panel's form designer root is read as a LayoutDefinitionRootNode by
		/// the layout-mode methods below.
		/// </summary>
		[KBObjectReferenceSettings(typeof(WebPanel), DeclareReferences = Jalnora.Udm.Framework.References.ReferenceType.Hard)]
		[NodePropertyDefinitionAttribute, Category("DynamicLayout"), BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set
			{
				// Setting a layout also stores -1 in LastDynamicLayoutStructureVersionNumber, so
				// the value recorded for the earlier layout is not kept.
				SetPropertyValue("DynamicLayout", value);
				SetPropertyValue("LastDynamicLayoutStructureVersionNumber", -1);
			}
		}

		/// <summary>
		/// IsVisibleProperty always hides this property; here only the DynamicLayout setter writes
		/// it.
		/// </summary>
		[NodePropertyDefinitionAttribute, Category("DynamicLayout"), BaseDesignerNodeVisibleResolver("")]
		public int LastDynamicLayoutStructureVersionNumber
		{
			get { return GetPropertyValue<int>("LastDynamicLayoutStructureVersionNumber"); }
			set { SetPropertyValue("LastDynamicLayoutStructureVersionNumber", value); }
		}

		/// <summary>
		/// GetDefaultValue fills the four column counts from the layout's grid through
		/// GetColumnsForScreenSize, and GetColumnsExtraSmall and its siblings return them.
		/// </summary>
		[NodePropertyDefinitionAttribute, Category("DynamicLayout"), BaseDesignerNodeDefaultValueResolver("DynamicLayout"), BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public int ColumnsExtraSmall
		{
			get { return GetPropertyValue<int>("ColumnsExtraSmall"); }
			set { SetPropertyValue("ColumnsExtraSmall", value); }
		}

		[NodePropertyDefinitionAttribute, Category("DynamicLayout"), BaseDesignerNodeDefaultValueResolver("DynamicLayout"), BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public int ColumnsSmall
		{
			get { return GetPropertyValue<int>("ColumnsSmall"); }
			set { SetPropertyValue("ColumnsSmall", value); }
		}

		[NodePropertyDefinitionAttribute, Category("DynamicLayout"), BaseDesignerNodeDefaultValueResolver("DynamicLayout"), BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public int ColumnsMedium
		{
			get { return GetPropertyValue<int>("ColumnsMedium"); }
			set { SetPropertyValue("ColumnsMedium", value); }
		}

		[NodePropertyDefinitionAttribute, Category("DynamicLayout"), BaseDesignerNodeDefaultValueResolver("DynamicLayout"), BaseDesignerNodeVisibleResolver("GridSummaryRender")]
		public int ColumnsLarge
		{
			get { return GetPropertyValue<int>("ColumnsLarge"); }
			set { SetPropertyValue("ColumnsLarge", value); }
		}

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
					// The layout reference and column counts only matter in DynamicLayout mode,
					// just as the remove action class only matters in Grid mode.
					return GridSummaryRender == GridSummaryRender_Enum.DynamicLayout;
				case "LastDynamicLayoutStructureVersionNumber":
					return false;
				case "AllItemsCaption":
					{
						// GetParent<BaseGridNode> must find a grid ancestor, because its
						// ResponsiveLayoutObject is dereferenced without a check.
						LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
						return layoutObject.SupportsSelectionSummaryAllTab || layoutObject.SupportsSelectionSummaryAllTextblock;
					}
				case "SelectedItemsCaption":
					{
						LayoutObject layoutObject = LayoutObjectCache.GetLayoutObject(GetParent<BaseGridNode>().ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
						return layoutObject.SupportsSelectionSummarySelectedTab || layoutObject.SupportsSelectionSummarySelectedTextblock;
					}
				default:
					return true;
			}
		}

		/// <summary>
		/// For each known name this returns true with a computed value; for any other name it
		/// returns false with a null value.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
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
				case "RemoveItemActionClass":
					// The remove action column uses the Image_Action theme class unless the user
					// changes it.
					value = new ClassType(FormDesignerPart.Model, "Image_Action");
					return true;
				case "NoItemsSelectedCaption":
					value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().NoItemsSelectedCaption;
					return true;
				case "AllItemsCaption":
					value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AllItemsCaption;
					return true;
				case "SelectedItemsCaption":
					value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().SelectedItemsCaption;
					return true;
				default:
					value = null;
					return false;
			}
		}

		/// <summary>
		/// Reads one column count from the layout's grid custom properties. It returns 1 when no
		/// layout is set, the form has no grid element, the grid lacks
		/// PATTERN_ELEMENT_CUSTOM_PROPERTIES, or no Property has the given Name. For example, with
		/// the value
		/// &lt;Properties&gt;&lt;Property&gt;&lt;Name&gt;multi_columns_md&lt;/Name&gt;&lt;Value&gt;3&lt;/Value&gt;&lt;/Property&gt;&lt;/Properties&gt;
		/// and propName multi_columns_md, the result is 3. Malformed XML makes LoadXml throw, and a
		/// non-integer Value makes int.Parse throw.
		/// </summary>
		private int GetColumnsForScreenSize(string propName)
		{
			if (this.DynamicLayout != null)
			{
				// The layout's web form XML is taken from the EditableContent of its WebFormPart.
				string strAbstractWebForm = ((WebFormPart)((KBObject)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<WebFormPart>()).EditableContent;
				System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
				xmlDocument.LoadXml(strAbstractWebForm);

				// //grid matches the first grid element anywhere in the form.
				var grid = xmlDocument.SelectSingleNode("//grid");
				if (grid != null)
				{
					// The attribute value is itself an XML document, so it is parsed a second
					// time.
					var patternElement = grid.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];

					if (patternElement != null)
					{
						string strPatternCustomProperties = patternElement.Value;

						System.Xml.XmlDocument xmlPatternCustomProperties = new System.Xml.XmlDocument();
						xmlPatternCustomProperties.LoadXml(strPatternCustomProperties);

						// The Property is found by its Name text, and the sibling Value of that
						// same Property holds the count.
						var screenSize = xmlPatternCustomProperties.SelectSingleNode("//Property/Name[text()='" + propName + "']");

						if (screenSize != null)
						{
							return int.Parse(screenSize.ParentNode.SelectSingleNode("./Value").InnerText);
						}
					}
				}
			}
			return 1;
		}

		/// <summary>
		/// Grid builds the simple grid markup, DynamicLayout delegates to the layout definition,
		/// and any other enum value yields null.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (GridSummaryRender != GridSummaryRender_Enum.Grid)
			{
				if (GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
				{
					return GetDynamicLayoutAbstractWebForm(webFormPart);
				}
			}
			else
			{
				return GetGridAbstractWebForm(webFormPart);
			}
			return null;
		}

		/// <summary>
		/// Returns null when no layout is set; otherwise the layout definition generates the form
		/// with this node as the content provider, the current form root, and the empty map from
		/// GetMethodNameTransformationMap.
		/// </summary>
		public string GetDynamicLayoutAbstractWebForm(WebFormPart webFormPart)
		{
			if (DynamicLayout == null)
				return null;
			var definition = ((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
			Dictionary<string, string> methodNameTransformationMap = GetMethodNameTransformationMap(definition);
			return definition.GetGridAbstractWebForm(this, this.FormDesignerPart.RootElement as WebFormNode, null, null, 0, null, false, methodNameTransformationMap);
		}

		/// <summary>
		/// Writes the markup in this order: begin, the remove action column, one column per child
		/// field, hidden columns for uncovered key items, end.
		/// </summary>
		private string GetGridAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();
			StringBuilder sb = new StringBuilder();

			// Parents that are GridNode use their own theme; other BaseGridNode types get
			// Grid_WorkWith.
			string gridClass = gridNode is GridNode ? gridNode.Theme.ToString() : "Grid_WorkWith";
			sb.Append(WebLayoutHelper.BeginSimpleGrid(gridNode.GetControlNameFromId("SelectedItemsGrid"), gridClass));

			// The remove action variable is always the first column and is styled with
			// RemoveItemActionClass.
			sb.Append(WebLayoutHelper.SimpleGridVariable(gridNode.GetVariableNameFromId("SelectedItemRemoveAction"), this.RemoveItemActionClass.ToString(), string.Empty));

			foreach (var field in this.GetChildrenByType<SelectionSummaryFieldNode>())
			{
				field.AppendAbstractGridWebForm(sb, webFormPart);
			}

			// A selected key item gets a hidden column only when no child field relates to it. For
			// example, with keys A and B and one field bound to A, only B is added, with
			// ColVisible false.
			foreach (var k in gridNode.GetSelectedKeyItems()
				.Where(k => this.GetChildrenByType<SelectionSummaryFieldNode>().All<SelectionSummaryFieldNode>((SelectionSummaryFieldNode f) => f.GetRelatedGridField() != k)))
			{
				var columnProperties = new Dictionary<string, object>();
				columnProperties["ColVisible"] = false;

				sb.AppendLine(WebLayoutHelper.SimpleGridVariable(k.SelectionSummaryVariableName, null, null, null, columnProperties));
			}

			sb.Append(WebLayoutHelper.EndSimpleGrid());

			return sb.ToString();
		}

		/// <summary>
		/// Grid mode always needs the remove action variable. DynamicLayout mode needs it only when
		/// the layout defines an action named Remove.
		/// </summary>
		internal bool RequiresDeleteActionVariable()
		{
			if (this.GridSummaryRender == GridSummaryRender_Enum.Grid || (this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && this.LayoutHasRemoveAction()))
				return true;

			return false;
		}

		/// <summary>
		/// Looks among the action children of the layout's UI elements node for one whose
		/// InternalName is Remove; it returns false when no layout is set.
		/// </summary>
		private bool LayoutHasRemoveAction()
		{
			if (this.DynamicLayout != null)
			{
				var definition = ((WebPanel)DynamicLayout.GetKBObject(FormDesignerPart.Model)).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;

				return definition.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>()
					.Any(a => a.InternalName == "Remove");
			}
			return false;
		}

		/// <summary>
		/// This only runs in DynamicLayout mode with a layout set. For each unfilled variable slot
		/// it picks a grid field in order: primary key, description attribute, image attribute,
		/// then domain. The description rule is an alternative to the primary key rule, while the
		/// image and domain rules run only if GridFieldName is still empty.
		/// </summary>
		internal void UpdateLayoutContent()
		{
			if (this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout && this.DynamicLayout != null)
			{
				BaseGridNode gridNode = this.GetParent<BaseGridNode>();
				LayoutDefinitionUIElementsNode uiElementsNode = this.GetUIElementsNode();
				KBModel model = FormDesignerPart.Model;

				foreach (var v in uiElementsNode.GetChildrenByType<LayoutDefinitionVariableNode>())
				{
					// A slot that any existing field already names is skipped, so repeated calls
					// do not add duplicate fields.
					if (!this.GetChildrenByType<SelectionSummaryFieldNode>().All(f => f.LayoutSlotName != v.InternalName))
						continue;

					var sf = new SelectionSummaryFieldNode(this, FormDesignerPart);

					sf.LayoutSlotName = v.InternalName;

					if (v.PreferPrimaryKey)
					{
						// GetSelectedKeyItems must not be empty here, since First throws on an
						// empty sequence.
						sf.GridFieldName = gridNode.GetSelectedKeyItems().First().InternalName;
					}
					else if (v.PreferDescriptionAttribute)
					{
						// With a base table, the match is the grid attribute whose entity key is
						// the transaction's description attribute. Without a base table, it is a
						// grid variable based on that attribute.
						if (gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
						{
							if (gridNode.BaseTrn != null)
							{
								var trnDA = (Jalnora.Genexus.Common.Objects.Attribute)(gridNode.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
								if (trnDA != null) sf.GridFieldName = gridNode.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnDA.Key)?.InternalName;
							}
						}
						else if (gridNode.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
						{
							if (gridNode.BaseTrn != null)
							{
								var trnDA = (Jalnora.Genexus.Common.Objects.Attribute)(gridNode.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.DescriptionAttribute;
								if (trnDA != null) sf.GridFieldName = gridNode.GridVariables.FirstOrDefault(gv => gv.BasedOn.BasedOn == BasedOnType.Attribute && gv.BasedOn.ObjKey == trnDA.Key)?.InternalName;
							}
						}

						// If no description match is found, the first grid item of any character
						// type is used instead.
						if (string.IsNullOrEmpty(sf.GridFieldName))
						{
							sf.GridFieldName = gridNode.GridItems.FirstOrDefault(g => g.DataType == eDBType.CHARACTER || g.DataType == eDBType.LONGVARCHAR || g.DataType == eDBType.VARCHAR)?.InternalName;
						}
					}

					if (string.IsNullOrEmpty(sf.GridFieldName) && v.PreferImageAttribute)
					{
						// The image rule works like the description rule: an attribute or
						// attribute-based variable first, then the first BITMAP grid item.
						if (gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable && gridNode.BaseTrn != null)
						{
							var trnIA = (Jalnora.Genexus.Common.Objects.Attribute)(gridNode.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;

							if (trnIA != null)
							{
								sf.GridFieldName = gridNode.GridAttributes.FirstOrDefault(att => att.Attribute.EntityKey == trnIA.Key)?.InternalName;
							}
						}
						else if (gridNode.GridType == BaseGridNode.GridType_Enum.WithoutBaseTable && gridNode.BaseTrn != null)
						{
							var trnIA = (Jalnora.Genexus.Common.Objects.Attribute)(gridNode.BaseTrn.GetKBObject(model) as Transaction).Structure.Root.ImageAttribute;

							if (trnIA != null)
							{
								sf.GridFieldName = gridNode.GridVariables.FirstOrDefault(gv => gv.BasedOn.BasedOn == BasedOnType.Attribute && gv.BasedOn.ObjKey == trnIA.Key)?.InternalName;
							}
						}

						if (string.IsNullOrEmpty(sf.GridFieldName))
						{
							sf.GridFieldName = gridNode.GridItems.FirstOrDefault(g => g.DataType == eDBType.BITMAP)?.InternalName;
						}
					}

					if (string.IsNullOrEmpty(sf.GridFieldName) && v.PreferAttributesBasedOnDomain != null)
					{
						// For a domain, the order is: a grid attribute in that domain, then a grid
						// variable based on the domain, then the first grid item with the domain's
						// data type.
						var d = v.PreferAttributesBasedOnDomain.GetTypedObject(model) as Jalnora.Genexus.Common.Objects.Domain;

						if (d != null)
						{
							sf.GridFieldName = gridNode.GridAttributes.FirstOrDefault(att => (att.Attribute.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute).DomainBasedOn == d)?.InternalName;

							if (string.IsNullOrEmpty(sf.GridFieldName))
							{
								sf.GridFieldName = gridNode.GridVariables.FirstOrDefault(gv => gv.BasedOn.BasedOn == BasedOnType.Domain && gv.BasedOn.ObjKey == v.PreferAttributesBasedOnDomain.ObjKey)?.InternalName;
							}

							if (string.IsNullOrEmpty(sf.GridFieldName))
							{
								sf.GridFieldName = gridNode.GridItems.FirstOrDefault(g => g.DataType == d.Type)?.InternalName;
							}
						}
					}

					// The field is added even when no rule found a grid field. Its slot name still
					// marks the slot as filled on later calls.
					this.AddNewChild(sf);
				}
			}
		}

		/// <summary>
		/// DynamicLayout must be set, since it is dereferenced directly. The result is null when
		/// the panel's root is not a LayoutDefinitionRootNode.
		/// </summary>
		private LayoutDefinitionUIElementsNode GetUIElementsNode()
		{
			LayoutDefinitionRootNode layoutDefinitionRootNode = DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;
			return layoutDefinitionRootNode?.GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		/// <summary>
		/// The node itself fills the layout slot named Remove, the same name ApplyTransformation
		/// and AddControlsToTransformationMap look for.
		/// </summary>
		public string LayoutSlotName
		{
			get
			{
				return "Remove";
			}
		}

		/// <summary>
		/// This matches the control name GetGridAbstractWebForm gives the generated grid.
		/// </summary>
		public string GetGridControlName()
		{
			return base.GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGrid");
		}

		public string GetMultirowIsSelectedVariableName()
		{
			return null;
		}

		/// <summary>
		/// The summary describes itself as a grid with no row selection, no actions, and no
		/// is-selected variable.
		/// </summary>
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
		/// For a parent named Grid1 and layout Cards, the result is Grid1_SelectionSummary_Cards.
		/// </summary>
		public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
		{
			return this.Parent.InternalName + "_SelectionSummary_" + layoutName;
		}

		public IEnumerable<string> GetInvisibleAttributes(IEnumerable<string> slotsInWebForm)
		{
			// No attributes are hidden, and slotsInWebForm is ignored.
			return Enumerable.Empty<string>();
		}

		public IEnumerable<string> GetInvisibleVariables(IEnumerable<string> slotsInWebForm)
		{
			// This uses the same filter as the hidden key columns in GetGridAbstractWebForm.
			// Because the LINQ query is deferred, the children are read again each time the result
			// is enumerated.
			var invisVarNames = this.GetParent<BaseGridNode>().GetSelectedKeyItems()
				.Where(k => this.GetChildrenByType<SelectionSummaryFieldNode>().All<SelectionSummaryFieldNode>(f => f.GetRelatedGridField() != k))
				.Select<IGridItem, string>(k => k.SelectionSummaryVariableName);

			return invisVarNames;
		}

		public string GetInvisibleControlsSectionName()
		{
			return this.GetParent<BaseGridNode>().GetControlNameFromId("SelectedItemsGridInvisibleControlsSection");
		}

		public IEnumerable<IDynamicLayoutContentNode> GetContentNodes()
		{
			// Children that fill a named slot come first, and this node, which fills Remove, is
			// appended last.
			IEnumerable<BaseDesignerNode> children = Children.Where(c => c is IDynamicLayoutContentNode && !String.IsNullOrEmpty(((IDynamicLayoutContentNode)c).LayoutSlotName));
			return children.Append(this).Cast<IDynamicLayoutContentNode>();
		}

		public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
		{
			return GetParent<BaseGridNode>().GetVariableNameFromId(id);
		}

		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			// No method names are renamed: a new empty map is returned on every call, and the
			// argument is not read.
			Dictionary<string, string> methodNameTransformationMap = new Dictionary<string, string>();
			return methodNameTransformationMap;
		}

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

		/// <summary>
		/// Each XML node matched by the layout Remove action's XPath gets its attribute value
		/// rewritten to the grid's SelectedItemRemoveAction variable. This is the same variable the
		/// grid path uses for its remove column. Nothing changes if the layout has no Remove child.
		/// </summary>
		public void ApplyTransformation(System.Xml.XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			var action = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == "Remove");
			if (action != null)
			{
				foreach (System.Xml.XmlNode variableReference in xml.SelectNodes(action.VariableXpathSearchExpression))
				{
					variableReference.Attributes["attribute"].Value = "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction");
				}
			}
		}

		public void ApplyTransformationToHtmlForm(System.Xml.XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Every call throws, so callers must not send this node down the HTML form path.
			throw new NotSupportedException();
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			// Maps the layout Remove action's variable to the grid's SelectedItemRemoveAction
			// variable. Dictionary.Add throws if that key is already in variableNameMap.
			var action = layoutNode.GetChildrenByType<DynamicLayoutActionNode>().FirstOrDefault(a => a.InternalName == "Remove");
			if (action != null)
			{
				variableNameMap.Add("&" + action.GetVariableNameFromId("Action"), "&" + GetParent<BaseGridNode>().GetVariableNameFromId("SelectedItemRemoveAction"));
			}
		}

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // The only command offered is the one that opens the layout.
            yield return new CommandOpenLayout();
        }

		internal void AppendSelectionSummaryGridLoadCode(StringBuilder sb)
		{
			// Only DynamicLayout mode emits code. Fields not tied to a grid field have their
			// EmptyVariable cleared, and this happens even when no layout is set.
			if (this.GridSummaryRender == GridSummaryRender_Enum.DynamicLayout)
			{
				foreach (var field in this.GetChildrenByType<SelectionSummaryFieldNode>().Where(f => !f.IsRelatedToGridField()))
				{
					sb.AppendLine("&" + field.GetVariableNameFromId("EmptyVariable") + ".SetEmpty()");
				}

				if (this.DynamicLayout == null)
					return;

				// GetUIElementsNode must return a node here, since its FormDesignerPart is
				// dereferenced directly.
				var uiElementsNode = this.GetUIElementsNode();
				var layoutRoot = (LayoutDefinitionRootNode)uiElementsNode.FormDesignerPart.RootElement;

				// The layout's Load event source is mapped to this node's names before it is
				// copied.
				var codeBlock = (uiElementsNode.Parent as LayoutDefinitionRootNode).GetMappedSource(layoutRoot.GetStandardEventNameSourceFromId("Load"), this);

				// A block that is blank or whitespace is skipped, so no empty marker pair is
				// written.
				if (!string.IsNullOrEmpty(codeBlock.Trim()))
				{
					sb.AppendLine();
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", this.DynamicLayout.GetName(FormDesignerPart.Model)));
					sb.AppendLine(codeBlock);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", this.DynamicLayout.GetName(FormDesignerPart.Model)));
				}
			}
		}

		public override int GetHelpPageId()
		{
			return 21512;
		}
	}
}
