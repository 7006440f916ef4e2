/*
 * Builds a designer node for picking several rows. It puts a source grid (the child grid node)
 * next to a second grid of selected items, with add and remove image buttons between the two. The
 * node renders that layout as classic table markup through GetWebForm or as responsive markup
 * through GetAbstractWebForm. It also writes the event and subroutine code text that moves rows
 * between the grids, declares the form variables that code uses, and checks that the child grid
 * and the SDT fit together. The selected rows live in a collection variable that is kept as XML
 * text. Each generated event rebuilds the collection from that text with FromXml, changes it, and
 * writes it back with ToXml. All generated names come from ids resolved through
 * GetVariableNameFromId, GetControlNameFromId and GetEventNameFromId.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Errors;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Common.Util;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes pair each internal id used by the generator methods below (Items, XMLItems,
	// GridSelectedItems, Add, Remove and so on) with a name pattern that holds an {InternalName}
	// placeholder. The ids passed to the name lookups in this class must match these entries
	// exactly. Changing a pattern renames the generated control, variable or event everywhere it
	// is emitted.
	[NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	[MethodDef("SelectedGridDrop", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "SelectedGrid_{InternalName}.Drop", true)]
	[ControlDef("GridSelectedItems", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "SelectedGrid_{InternalName}", false)]
	[MethodDef("SelectedGridLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "SelectedGrid_{InternalName}.Load", false)]
	[MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_RemoveMultipleSelection({InternalName})'", false)]
	[MethodDef("LoadOtherColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
	[MethodDef("IsInCollection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'IsInCollection({InternalName})'", false)]
	[MethodDef("Remove", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Remove({InternalName})'", true)]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Add({InternalName})'", true)]
	[MethodDef("SelectedClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[MethodDef("CheckAll", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&SelectedCheckAll_{InternalName}.Click", true)]
	[ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "TableGridContainerMultipleSelection_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsMainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "SelectedUItemsMainTable_{InternalName}", true)]
	[ControlDef("RemoveItem", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_Add", true)]
	[ControlDef("AddItem", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_Remove", true)]
	[VariableDef("Items", VariableVisibilityType_Enum.Private, "{InternalName}Items", true)]
	[VariableDef("XMLItems", VariableVisibilityType_Enum.Private, "XMLItems_{InternalName}", false)]
	[VariableDef("Item", VariableVisibilityType_Enum.Private, "{InternalName}Item", true)]
	[VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Private, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
	[VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Private, "SelectedCheckAll_{InternalName}", false)]
	[VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Private, "Reload_{InternalName}", false)]
	[VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Private, "SelectedGridLoadCount_{InternalName}", false)]
	public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
		// Gives the type of the Items and Item variables in GetVariables. Its root must be a
		// collection: GetVariables throws otherwise, and InternalValidateData reports an error.
		// Every key variable and every shown grid variable must match a leaf item name at the root
		// level of this SDT.
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT), AllowNone = false, AllowMissingObject = false), NodePropertyDefinition(NotNull = true)]
		public KBObjectReference SDT
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("SDT");
			}
			set
			{
				base.SetPropertyValue("SDT", value);
			}
		}

		// Only the classic layout uses this, in GetSelectedGrid, where it wraps the selected grid
		// in a Section_Scroll section. IsVisibleProperty hides it when the form uses the SmoothUX
		// generator.
		[NodePropertyDefinition, Category("Appearance"), DefaultValue(false), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool Scroll
		{
			get
			{
				return GetPropertyValue<bool>("Scroll");
			}
			set
			{
				base.SetPropertyValue("Scroll", value);
			}
		}

		// Added as HEIGHT to the scroll section only when Scroll is true and the value is not
		// empty. Width is handled the same way as WIDTH.
		[Category("Appearance"), BaseDesignerNodeVisibleResolver("Scroll"), NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver)), DefaultValue("")]
		public string Height
		{
			get
			{
				return GetPropertyValue<string>("Height");
			}
			set
			{
				base.SetPropertyValue("Height", value);
			}
		}

		[Category("Appearance"), BaseDesignerNodeVisibleResolver("Scroll"), NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver)), DefaultValue("")]
		public string Width
		{
			get
			{
				return GetPropertyValue<string>("Width");
			}
			set
			{
				base.SetPropertyValue("Width", value);
			}
		}

		// Its ToString value becomes the class of the selected grid in both the classic and the
		// responsive layout.
		[NodePropertyDefinition, Category("Appearance"), DefaultValue("Grid_WorkWith"), Description("Selected Grid Class")]
		public ClassType Theme
		{
			get
			{
				return BaseDesignerNode.GetClassType(this, "Theme");
			}
			set
			{
				base.SetPropertyValue("Theme", value);
			}
		}

		// The EntityKey of this image is written into the add image control in both layouts, so
		// the reference has to resolve. When no value is set, the default comes from the designer
		// settings through GetDefaultValue. RemoveImage below works the same way.
		[KBObjectReferenceSettings(typeof(Image)), BaseDesignerNodeDefaultValueResolver(""), NodePropertyDefinition(NotNull = true)]
		public KBObjectReference AddImage
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("AddImage");
			}
			set
			{
				base.SetPropertyValue("AddImage", value);
			}
		}

		[BaseDesignerNodeDefaultValueResolver(""), KBObjectReferenceSettings(typeof(Image)), NodePropertyDefinition(NotNull = true)]
		public KBObjectReference RemoveImage
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("RemoveImage");
			}
			set
			{
				base.SetPropertyValue("RemoveImage", value);
			}
		}

		// When true, the selected grid gets AllowDrag and AllowDrop, and the SelectedGridDrop
		// event gets a body and a parameter list. When false, GenerateSelectedGridDropMethod and
		// GetMethodParameters both return null. The default is read from the designer settings.
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowDragAndDrop
		{
			get
			{
				return GetPropertyValue<bool>("AllowDragAndDrop");
			}
			set
			{
				base.SetPropertyValue("AllowDragAndDrop", value);
			}
		}

		// Only GetAbstractWebForm uses this, to size the outer responsive table. It is shown only
		// for SmoothUX forms.
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ResponsiveSizes ResponsiveSizes
		{
			get
			{
				return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
			}
			set
			{
				base.SetPropertyValue("ResponsiveSizes", value);
			}
		}

		// Decides which properties appear in the property grid. Scroll is shown for forms that do
		// not use SmoothUX. Height and Width also need Scroll to be true. ResponsiveSizes is shown
		// only for SmoothUX forms. Any other name throws. So every property tagged with a visible
		// resolver must have a branch here, or the designer will fail.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Scroll")
			{
				return (base.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.SmoothUX;
			}
			if (propertyName == "Height" || propertyName == "Width")
			{
				// Scroll is read from the property bag being edited, not from this node. That way
				// Height and Width follow the value currently shown in the grid.
				if (propertyBag.GetPropertyValue<bool>("Scroll"))
				{
					return (base.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.SmoothUX;
				}
				return false;
			}
			if (propertyName == "ResponsiveSizes")
			{
				return (base.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SmoothUX;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, base.Path));
		}

		// Supplies defaults for the properties tagged with BaseDesignerNodeDefaultValueResolver.
		// The settings are read before the name is checked, even though ResponsiveSizes does not
		// use them. A null name or any name not listed here throws instead of returning false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			WebPanelDesignerSettings settingsProperties = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			if (propertyName != null)
			{
				if (propertyName == "ResponsiveSizes")
				{
					// The default is built fresh on each call by parsing a fixed JSON string
					// through ResponsiveSizesConverter, so no two nodes share the same
					// ResponsiveSizes instance.
					value = new ResponsiveSizesConverter().ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
					return true;
				}
				if (propertyName == "AllowDragAndDrop")
				{
					// The drag-and-drop and image defaults come from the designer-wide settings at
					// the moment of the call, so changing the settings changes the defaults for
					// properties that are not yet set.
					value = settingsProperties.AllowDragAndDrop;
					return true;
				}
				if (propertyName == "AddImage")
				{
					value = settingsProperties.AddImage;
					return true;
				}
				if (propertyName == "RemoveImage")
				{
					value = settingsProperties.RemoveImage;
					return true;
				}
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, base.Path));
		}

		// Lets the node hold at most one grid and one AttributesNode. Once a grid of any kind
		// exists, none of the three grid types is offered again. For example, a node with only an
		// AttributesNode child is offered the three grid types and nothing else.
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (base.GetChildByType<BaseGridNode>() == null)
			{
				yield return typeof(GridNode);
				yield return typeof(LayoutGridNode);
				yield return typeof(FreeStyleGridNode);
			}
			if (base.GetChildByType<AttributesNode>() == null)
			{
				yield return typeof(AttributesNode);
			}
			yield break;
		}

		// A node with no children offers the three ways to create its grid. A node that has a grid
		// offers data SDT generation. A node whose only child is an AttributesNode gets no
		// commands at all, because it has children but no grid.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (base.Children.Count == 0)
			{
				yield return new CommandAddGridFromTransaction();
				yield return new CommandAddGridFromDataProvider();
				yield return new CommandAddGridFromSDT();
			}
			if (base.GetChildByType<BaseGridNode>() != null)
			{
				yield return new CommandGenerateDataSDT();
			}
			yield break;
		}

		// Returns a new dictionary on every call, because GetSelectedGrid clears and reuses the
		// one it gets. Sortable is always false. With AllowDragAndDrop on, the dictionary has
		// three entries: Sortable, AllowDrag and AllowDrop.
		private Dictionary<string, object> GetPropertiesForSelectedGrid()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("Sortable", false);
			if (this.AllowDragAndDrop)
			{
				dictionary.Add("AllowDrag", true);
				dictionary.Add("AllowDrop", true);
			}
			return dictionary;
		}

		private BaseGridNode ChildGridNode
		{
			get
			{
				// The grid is found by type, so the order of the children does not matter.
				return base.GetChildByType<BaseGridNode>();
			}
		}

		// Classic layout: a one-row table with three cells. The first holds the source grid, the
		// second holds the remove and add images, and the third holds the XML variable and the
		// selected grid. These match the labels returned by GetRowsCells. A node without a grid
		// child throws, which is the same error InternalValidateData reports.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (base.GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.Append(WebForm.BeginTable(this.InternalName, string.Empty));
				stringBuilder.Append("<TR>");
				stringBuilder.Append("<TD valign=\"top\">");
				stringBuilder.Append(this.ChildGridNode.GetWebForm(webFormPart));
				stringBuilder.Append("</TD>");
				stringBuilder.Append("<TD>");
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				WebPanelDesignerSettings settingsProperties = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				// The alt entry is added only when a tooltip exists, while the tooltip itself is
				// always passed to WebForm.Image. A new dictionary is created before the add
				// image, so the remove image's alt does not carry over to it.
				if (!string.IsNullOrEmpty(settingsProperties.RemoveImageTooltip))
				{
					dictionary.Add("alt", settingsProperties.RemoveImageTooltip);
				}
				stringBuilder.Append(WebForm.Image(string.Format("{0}_Remove", this.InternalName), "Image_Action", this.RemoveImage.EntityKey.ToString(), base.GetEventNameFromId("Remove"), settingsProperties.RemoveImageTooltip, dictionary));
				dictionary = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settingsProperties.AddImageToolTip))
				{
					dictionary.Add("alt", settingsProperties.AddImageToolTip);
				}
				stringBuilder.Append(WebForm.Image(string.Format("{0}_Add", this.InternalName), "Image_Action", this.AddImage.EntityKey.ToString(), base.GetEventNameFromId("Add"), settingsProperties.AddImageToolTip, dictionary));
				stringBuilder.Append("</TD>");
				stringBuilder.Append("<TD valign=\"top\">");
				// The XML text variable sits in the same cell as the selected grid. It is on the
				// form so its value can be read back by FromXml in each event.
				// AppendInitializationCode sets it to not visible.
				stringBuilder.Append(WebForm.Variable(base.GetVariableNameFromId("XMLItems")));
				stringBuilder.Append(this.GetSelectedGrid(webFormPart));
				stringBuilder.Append("</TD>");
				stringBuilder.Append("</TR>");
				stringBuilder.Append(WebForm.EndTable());
				return stringBuilder.ToString();
			}
			throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, base.Name));
		}

		// Builds the classic selected grid. An outer section optionally scrolls. Inside it, an
		// optional table puts the SelectedCheckAll checkbox beside the grid. The grid has a
		// checkbox column followed by read-only columns for every key or shown variable. An
		// optional nested section follows for the AttributesNode. The closing calls mirror the
		// opening ones in reverse order.
		private string GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();
			Dictionary<string, object> gridProperties = this.GetPropertiesForSelectedGrid();
			Dictionary<string, object> sectionProperties = new Dictionary<string, object>();
			string sectionClass = string.Empty;
			if (this.Scroll)
			{
				if (!string.IsNullOrEmpty(this.Width))
				{
					sectionProperties.Add("WIDTH", this.Width);
				}
				if (!string.IsNullOrEmpty(this.Height))
				{
					sectionProperties.Add("HEIGHT", this.Height);
				}
				sectionClass = "Section_Scroll";
			}
			// When Scroll is false, the section gets an empty class and no size properties.
			stringBuilder.Append(WebForm.BeginSection("", sectionClass, sectionProperties));
			WebPanelDesignerSettings settingsProperties = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			// ShouldGenerateNewCheckAll is asked again after the grid. Both answers must match, or
			// the wrapper table would be opened without being closed, or closed without being
			// opened.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				stringBuilder.Append(WebForm.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settingsProperties.CheckAllAndGridContainerClass));
				stringBuilder.Append(WebForm.BeginTableRow());
				stringBuilder.Append(WebForm.BeginTableCell());
				stringBuilder.Append(WebForm.Variable(base.GetVariableNameFromId("SelectedCheckAll"), settingsProperties.CheckAllClass));
				stringBuilder.Append(WebForm.EndTableCell());
				stringBuilder.Append(WebForm.BeginTableCell());
			}
			stringBuilder.Append(WebForm.BeginGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, 0, BackColorStyle_Enum.Uniform, null, null, gridProperties));
			stringBuilder.Append(WebForm.GridVariable(base.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));
			// The same dictionary is reused for column properties. Once the grid start is emitted,
			// it is emptied and filled with ColReadOnly only, so grid-level keys such as AllowDrag
			// do not reach the columns.
			gridProperties.Clear();
			gridProperties.Add("ColReadOnly", true);
			foreach (IGridVariableNode gridVariableNode in this.ChildGridNode.GridVariables)
			{
				if (gridVariableNode.IsSelectedKey() || gridVariableNode.ShouldShowInSelectedGrid())
				{
					// Key variables are always emitted so GenerateRemoveMethod can match lines
					// against the collection by key. The ShouldShowInSelectedGrid flag passed here
					// is what separates shown columns from key-only ones.
					stringBuilder.Append(WebForm.GridVariable(gridVariableNode.SelectedVariableName, "Attribute_Grid", gridVariableNode.Description, new bool?(gridVariableNode.ShouldShowInSelectedGrid()), null, gridProperties));
				}
			}
			stringBuilder.Append(WebForm.EndGrid());
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				stringBuilder.Append(WebForm.EndTableCell());
				stringBuilder.Append(WebForm.EndTableRow());
				stringBuilder.Append(WebForm.EndTable());
			}
			AttributesNode attributesNode = base.GetChildByType<AttributesNode>();
			if (attributesNode != null)
			{
				stringBuilder.Append(WebFormHelper.BeginSection());
				stringBuilder.Append(attributesNode.GetWebForm(webFormPart));
				stringBuilder.Append(WebFormHelper.EndSection());
			}
			// Closes the outer section opened by WebForm.BeginSection above, after the inner
			// AttributesNode section has been closed.
			stringBuilder.Append(WebFormHelper.EndSection());
			return stringBuilder.ToString();
		}

		// Responsive layout with the same three cells as GetWebForm. The outer table is sized by
		// ResponsiveSizes, and the source grid is aligned to the top. In the middle cell, a nested
		// table holds the remove image in its first row and the add image in its second. In the
		// last cell, a full-width table holds the XML variable and the selected grid side by side.
		// It throws when the node has no grid child.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (base.GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder stringBuilder = new StringBuilder();
				WebPanelDesignerSettings settingsProperties = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				stringBuilder.Append(WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settingsProperties.MultipleSelectionContainerTableClass));
				stringBuilder.Append(WebLayoutHelper.BeginTableRow());
				stringBuilder.Append(WebLayoutHelper.BeginTableCell(string.Empty, string.Empty, new int?(-1), new int?(-1), string.Empty, "top"));
				stringBuilder.Append(this.ChildGridNode.GetAbstractWebForm(webFormPart));
				stringBuilder.Append(WebLayoutHelper.EndTableCell());
				stringBuilder.Append(WebLayoutHelper.BeginTableCell());
				stringBuilder.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settingsProperties.MultipleSelectionActionsContainerTableClass));
				stringBuilder.Append(WebLayoutHelper.BeginTableRow());
				stringBuilder.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settingsProperties.RemoveImageTooltip))
				{
					dictionary.Add("alt", settingsProperties.RemoveImageTooltip);
					dictionary.Add("title", settingsProperties.RemoveImageTooltip);
				}
				// Here the event name travels in an eventGX property, while the classic layout
				// passes it as an argument. Both alt and title are set only when a tooltip exists.
				dictionary.Add("eventGX", base.GetEventNameFromId("Remove"));
				stringBuilder.Append(WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", this.RemoveImage.EntityKey.ToString(), dictionary));
				stringBuilder.Append(WebLayoutHelper.EndTableCell());
				stringBuilder.Append(WebLayoutHelper.EndTableRow());
				stringBuilder.Append(WebLayoutHelper.BeginTableRow());
				stringBuilder.Append(WebLayoutHelper.BeginTableCell());
				dictionary = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settingsProperties.AddImageToolTip))
				{
					dictionary.Add("alt", settingsProperties.AddImageToolTip);
					dictionary.Add("title", settingsProperties.AddImageToolTip);
				}
				dictionary.Add("eventGX", base.GetEventNameFromId("Add"));
				stringBuilder.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", this.AddImage.EntityKey.ToString(), dictionary));
				stringBuilder.Append(WebLayoutHelper.EndTableCell());
				stringBuilder.Append(WebLayoutHelper.EndTableRow());
				stringBuilder.Append(WebLayoutHelper.EndResponsiveTable());
				stringBuilder.Append(WebLayoutHelper.EndTableCell());
				stringBuilder.Append(WebLayoutHelper.BeginTableCell(string.Empty, string.Empty, new int?(-1), new int?(-1), string.Empty, "top"));
				stringBuilder.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));
				stringBuilder.Append(WebLayoutHelper.BeginTableRow());
				stringBuilder.Append(WebLayoutHelper.BeginTableCell());
				stringBuilder.Append(WebLayoutHelper.Variable(base.GetVariableNameFromId("XMLItems")));
				stringBuilder.Append(WebLayoutHelper.EndTableCell());
				stringBuilder.Append(WebLayoutHelper.BeginTableCell());
				stringBuilder.Append(this.GetAbstractSelectedGrid(webFormPart, settingsProperties));
				stringBuilder.Append(WebLayoutHelper.EndTableCell());
				stringBuilder.Append(WebLayoutHelper.EndTableRow());
				stringBuilder.Append(WebLayoutHelper.EndTable());
				stringBuilder.Append(WebLayoutHelper.EndTableCell());
				stringBuilder.Append(WebLayoutHelper.EndTableRow());
				stringBuilder.Append(WebLayoutHelper.EndResponsiveTable());
				return stringBuilder.ToString();
			}
			throw new WebPanelDesignerException(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, base.Name));
		}

		// Builds the responsive selected grid inside a container table. The first row holds the
		// grid, wrapped in a check-all table when the child grid asks for a new check-all. A
		// second row is added only when an AttributesNode child exists. Both rows are closed
		// before the container is closed.
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			StringBuilder stringBuilder = new StringBuilder();
			Dictionary<string, object> gridProperties = this.GetPropertiesForSelectedGrid();
			stringBuilder.Append(WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			stringBuilder.Append(WebLayout.BeginTableRow());
			stringBuilder.Append(WebLayout.BeginTableCell());
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				stringBuilder.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				stringBuilder.Append(WebLayoutHelper.BeginTableRow());
				stringBuilder.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
				checkAllProperties["labelPosition"] = "None";
				// labelPosition None keeps the check-all box without a caption next to the grid.
				stringBuilder.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, checkAllProperties));
				stringBuilder.Append(WebLayoutHelper.EndTableCell());
				stringBuilder.Append(WebLayoutHelper.BeginTableCell());
			}
			stringBuilder.Append(WebLayout.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, gridProperties));
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary["ColumnClass"] = "LanviRaGridColumn";
			// The row checkbox column is emitted first, so it stays the leftmost column ahead of
			// the key and shown columns.
			stringBuilder.Append(WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, dictionary));
			foreach (IGridVariableNode gridVariableNode in this.ChildGridNode.GridVariables)
			{
				if (gridVariableNode.IsSelectedKey() || gridVariableNode.ShouldShowInSelectedGrid())
				{
					// For a VariableNode, its own grid properties are taken first. The four keys
					// set next are written after them, so they always win. ColumnClass comes from
					// the responsive show flags, and ColVisible copies Visible.
					dictionary = new Dictionary<string, object>();
					if (gridVariableNode is VariableNode)
					{
						dictionary = (gridVariableNode as VariableNode).GetPropertiesForGridVariable();
					}
					dictionary["ReturnOnClick"] = false;
					dictionary["ColReadOnly"] = true;
					dictionary["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, gridVariableNode.ShowInExtraSmall, gridVariableNode.ShowInSmall, gridVariableNode.ShowInMedium, gridVariableNode.ShowInLarge).ToArray());
					dictionary["ColVisible"] = gridVariableNode.Visible;
					stringBuilder.Append(WebLayout.SimpleGridVariable(gridVariableNode.SelectedVariableName, "Attribute_Grid", gridVariableNode.Description, null, dictionary));
				}
			}
			stringBuilder.Append(WebLayout.EndSimpleGrid());
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				stringBuilder.Append(WebLayoutHelper.EndTableCell());
				stringBuilder.Append(WebLayoutHelper.EndTableRow());
				stringBuilder.Append(WebLayoutHelper.EndTable());
			}
			stringBuilder.Append(WebLayoutHelper.EndTableCell());
			stringBuilder.Append(WebLayoutHelper.EndTableRow());
			AttributesNode attributesNode = base.GetChildByType<AttributesNode>();
			if (attributesNode != null)
			{
				stringBuilder.Append(WebLayoutHelper.BeginTableRow());
				stringBuilder.Append(WebLayoutHelper.BeginTableCell());
				stringBuilder.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTable"), null));
				stringBuilder.Append(WebLayoutHelper.BeginTableRow());
				stringBuilder.Append(WebLayoutHelper.BeginTableCell());
				stringBuilder.Append(attributesNode.GetAbstractWebForm(webFormPart));
				stringBuilder.Append(WebLayoutHelper.EndTableCell());
				stringBuilder.Append(WebLayoutHelper.EndTableRow());
				stringBuilder.Append(WebLayoutHelper.EndResponsiveTable());
				stringBuilder.Append(WebLayoutHelper.EndTableCell());
				stringBuilder.Append(WebLayoutHelper.EndTableRow());
			}
			stringBuilder.Append(WebLayoutHelper.EndResponsiveTable());
			return stringBuilder.ToString();
		}

		// Both user subroutines get the same body, a single comment line. The Add, Remove and drop
		// code call them after the collection has been updated and serialized.
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection"), BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
			return stringBuilder.ToString();
		}

		// The drop event body. It rebuilds Items from the XML text and runs IsInCollection. When
		// the row is not already present, it fills a new Item from variables named after each
		// shown or key grid variable, adds it, and re-serializes. After that it clears the source
		// grid's ItemSelected, runs the user subroutine, and refreshes both grids on SmoothUX. The
		// variables it reads are the drop parameters produced by GetMethodParameters, so both must
		// use the same filter. For example, a key CustomerId produces the line
		// "&{Item}.CustomerId= &CustomerId".
		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			if (this.AllowDragAndDrop)
			{
				bool flag = (base.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
				StringBuilder stringBuilder = new StringBuilder();
				// The arguments are XMLItems then Items, so {1} is the collection and {0} is the
				// XML text.
				stringBuilder.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
				stringBuilder.AppendFormat("Do {0}\r\n", base.GetEventNameFromId("IsInCollection"));
				// InCollection is named by the root form element, not by this node. It is the flag
				// that the IsInCollection subroutine just set.
				stringBuilder.AppendFormat("If not &{0}\r\n", base.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
				stringBuilder.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));
				foreach (IGridVariableNode gridVariableNode in this.ChildGridNode.GridVariables)
				{
					if (gridVariableNode.ShouldShowInSelectedGrid() || gridVariableNode.IsSelectedKey())
					{
						stringBuilder.AppendFormat("\t&{0}.{1}= &{1}\r\n", this.GetVariableNameFromId("Item"), gridVariableNode.InternalName);
					}
				}
				stringBuilder.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
				stringBuilder.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
				stringBuilder.AppendLine("EndIf");
				stringBuilder.AppendFormat("&{0} = false\r\n", this.ChildGridNode.GetVariableNameFromId("ItemSelected"));
				stringBuilder.AppendFormat("Do {0}\r\n", base.GetEventNameFromId("U_AddMultipleSelection"));
				// When the child grid uses the newer row selection, the child writes its own
				// removal subroutine into this same builder.
				if (this.ChildGridNode.ShouldGenerateNewRowSelection())
				{
					this.ChildGridNode.GenerateRemoveItemSubroutine(stringBuilder);
				}
				if (flag)
				{
					stringBuilder.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
					stringBuilder.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
				}
				return stringBuilder.ToString();
			}
			return null;
		}

		// The LoadOtherColumns subroutine gets an empty body. SelectedGridLoad calls it once per
		// loaded line, after the key and shown columns are filled.
		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
			return string.Empty;
		}

		// The load event has two branches. When the Reload flag is false, it reloads the lines
		// already in the grid. When it is true, a 1-based counter walks Items, copies each item's
		// fields into the selected-grid variables, runs LoadOtherColumns and loads one line. For
		// example, with Items.Count = 2 the counter takes the values 1 and 2, loading two lines,
		// then reaches 3, which is greater than 2, and exits. AppendInitializationCode sets the
		// flag to true.
		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder stringBuilder = new StringBuilder();
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				stringBuilder.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");
			}
			stringBuilder.AppendFormat("If &{0} = False", this.GetVariableNameFromId("SelectedGrid_Reload"));
			stringBuilder.AppendFormat("\r\n\tFor Each line In {0}", this.GetControlNameFromId("GridSelectedItems"));
			stringBuilder.Append("\r\n\t\tLoad");
			stringBuilder.Append("\r\n\tEndFor");
			stringBuilder.Append("\r\nElse");
			stringBuilder.AppendFormat("\r\n\t&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			stringBuilder.Append("\r\n\tDo While True");
			stringBuilder.AppendFormat("\r\n\t\t&{0} += 1", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			stringBuilder.AppendFormat("\r\n\t\tIf &{0} > &{1}.Count", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"));
			stringBuilder.Append("\r\n\t\t\texit");
			stringBuilder.AppendLine("\r\n\t\tEndIf");
			// With the new check-all, each reloaded line starts unchecked, matching
			// SelectedCheckAll, which was set to False at the top.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				stringBuilder.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
			}
			foreach (IGridVariableNode gridVariableNode in this.ChildGridNode.GridVariables)
			{
				if (gridVariableNode.IsSelectedKey() || gridVariableNode.ShouldShowInSelectedGrid())
				{
					// Each field is copied from the item at the current counter. For example, with
					// a key CustomerId this gives "&{SelectedVariableName} =
					// &{Items}.Item(&{LoadCount}).CustomerId".
					stringBuilder.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}", new object[]
					{
						gridVariableNode.SelectedVariableName,
						this.GetVariableNameFromId("Items"),
						this.GetVariableNameFromId("SelectedGrid_LoadCount"),
						gridVariableNode.InternalName
					});
				}
			}
			stringBuilder.AppendFormat("\r\n\t\tDo {0}", base.GetEventNameFromId("LoadOtherColumns"));
			stringBuilder.Append("\r\n\t\tLoad");
			stringBuilder.AppendLine("\r\n\tEndDo");
			stringBuilder.Append("\r\nEndIf");
			return stringBuilder.ToString();
		}

		// The IsInCollection body sets InCollection to False and walks Items. The condition ANDs
		// one equality for each key variable, comparing its effective variable name to the item's
		// field. The first match sets the flag to True and exits. With keys A and B, the condition
		// reads "&A = &Item.A And &B = &Item.B". InternalValidateData reports an error when no key
		// exists, which would leave this condition empty.
		[BaseDesignerNodeMethodImplementer("IsInCollection")]
		public string GenerateIsInColletionMethod()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendFormat("&{0} = False\r\n", base.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
			stringBuilder.AppendFormat("For &{0} in &{1}\r\n", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
			stringBuilder.Append("\tIf ");
			List<string> list = new List<string>();
			foreach (IGridVariableNode gridVariableNode in this.ChildGridNode.GridVariables)
			{
				if (gridVariableNode.IsSelectedKey())
				{
					list.Add(string.Format("&{0} = &{1}.{2}", gridVariableNode.GetEffectiveVariableName(), this.GetVariableNameFromId("Item"), gridVariableNode.InternalName));
				}
			}
			stringBuilder.AppendLine(string.Join(" And ", list.ToArray()));
			stringBuilder.AppendFormat("\t\t&{0} = True\r\n", base.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
			stringBuilder.AppendLine("\t\texit");
			stringBuilder.Append("\tEndIf\r\n");
			stringBuilder.Append("EndFor\r\n");
			return stringBuilder.ToString();
		}

		// The Remove event body. For each checked line in the selected grid, it finds the item
		// whose key fields equal that line's selected-grid variables and removes it by index.
		// Afterwards it clears the row checkbox, re-serializes Items, runs the user subroutine,
		// and refreshes both grids on SmoothUX.
		[BaseDesignerNodeMethodImplementer("Remove")]
		public string GenerateRemoveMethod()
		{
			bool flag = (base.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendFormat("&{0}.FromXml(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("XMLItems"));
			stringBuilder.AppendFormat("\r\nFor Each line in {0}", this.GetControlNameFromId("GridSelectedItems"));
			stringBuilder.AppendFormat("\r\n\tIf &{0} = True", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			// The load counter variable is reused here as the found index. It is reset to 0 before
			// each search, so 0 after the inner loop means no item matched and nothing is removed.
			stringBuilder.AppendFormat("\r\n\t\t&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			stringBuilder.AppendFormat("\r\n\t\tFor &{0} in &{1}", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
			stringBuilder.Append("\r\n\t\t\tIf ");
			List<string> list = new List<string>();
			foreach (IGridVariableNode gridVariableNode in this.ChildGridNode.GridVariables)
			{
				if (gridVariableNode.IsSelectedKey())
				{
					list.Add(string.Format("&{0} = &{1}.{2}", gridVariableNode.SelectedVariableName, this.GetVariableNameFromId("Item"), gridVariableNode.InternalName));
				}
			}
			stringBuilder.Append(string.Join(" And ", list.ToArray()));
			stringBuilder.AppendFormat("\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
			stringBuilder.Append("\r\n\t\t\t\texit");
			stringBuilder.Append("\r\n\t\t\tEndIf");
			stringBuilder.Append("\r\n\t\tEndFor");
			stringBuilder.AppendFormat("\r\n\t\tIf &{0} <> 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			stringBuilder.AppendFormat("\r\n\t\t\t&{0}.Remove(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			stringBuilder.Append("\r\n\t\tEndIf");
			stringBuilder.Append("\r\n\tEndIf");
			stringBuilder.Append("\r\nEndFor");
			stringBuilder.AppendFormat("\r\n&{0} = false", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			stringBuilder.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			stringBuilder.AppendFormat("\r\nDo {0}", base.GetEventNameFromId("U_RemoveMultipleSelection"));
			if (flag)
			{
				stringBuilder.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
				stringBuilder.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
			}
			return stringBuilder.ToString();
		}

		// The Add event body. It rebuilds Items from the XML text, then walks the source grid's
		// selected rows through the child's multirow iterator, appending one new Item per row, and
		// re-serializes. Two paths differ in where the values come from. With the new row
		// selection, values come from each variable's row-selection variable, and the selection is
		// cleared with the configured scope. Otherwise, values come from the effective variable
		// names, and ItemSelected is cleared.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddMethod()
		{
			bool flag = (base.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendFormat("&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			if (this.ChildGridNode.ShouldGenerateNewRowSelection())
			{
				WebPanelDesignerSettings settingsProperties = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				// Scope code from the settings goes first, so the iterator that follows walks the
				// rows chosen by AddActionRowSelectionScope. AppendMainClearSelectedItems uses the
				// same scope afterwards.
				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(stringBuilder, this.ChildGridNode, settingsProperties.AddActionRowSelectionScope);
				stringBuilder.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				stringBuilder.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				stringBuilder.AppendLine("Do While &" + this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				stringBuilder.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");
				foreach (IGridVariableNode gridVariableNode in this.ChildGridNode.GridVariables)
				{
					// Only variables that also have a row-selection variable are copied, because
					// the value is read from GridRowSelectionVariableName.
					if ((gridVariableNode.ShouldShowInSelectedGrid() || gridVariableNode.IsSelectedKey()) && gridVariableNode.GenerateRowSelectionVariable)
					{
						stringBuilder.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + gridVariableNode.InternalName + " = &" + gridVariableNode.GridRowSelectionVariableName);
					}
				}
				stringBuilder.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
				stringBuilder.AppendLine("Do " + this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				stringBuilder.AppendLine("EndDo");
				BaseStandaloneAction.AppendMainClearSelectedItems(stringBuilder, this.ChildGridNode, settingsProperties.AddActionRowSelectionScope);
			}
			else
			{
				stringBuilder.AppendFormat("Do {0}\r\n", this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				stringBuilder.AppendFormat("Do {0}\r\n", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				stringBuilder.AppendFormat("Do While &{0} = True\r\n", this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext"));
				stringBuilder.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));
				foreach (IGridVariableNode gridVariableNode2 in this.ChildGridNode.GridVariables)
				{
					if (gridVariableNode2.ShouldShowInSelectedGrid() || gridVariableNode2.IsSelectedKey())
					{
						stringBuilder.AppendFormat("\t&{0}.{1} = &{2}\r\n", this.GetVariableNameFromId("Item"), gridVariableNode2.InternalName, gridVariableNode2.GetEffectiveVariableName());
					}
				}
				stringBuilder.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
				stringBuilder.AppendFormat("\tDo {0}\r\n", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				stringBuilder.Append("EndDo\r\n");
				stringBuilder.AppendFormat("&{0} = false\r\n", this.ChildGridNode.GetVariableNameFromId("ItemSelected"));
			}
			stringBuilder.AppendFormat("&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			stringBuilder.AppendFormat("Do {0}\r\n", base.GetEventNameFromId("U_AddMultipleSelection"));
			stringBuilder.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			if (flag)
			{
				stringBuilder.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
				stringBuilder.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
			}
			return stringBuilder.ToString();
		}

		// The header check-all event body. It sets every line's checkbox to the value of
		// SelectedCheckAll, writing only the lines that differ. Without the new check-all it
		// returns null, and the HTML title checkbox from AppendSelectedGridCheckallCode serves
		// this role instead.
		[BaseDesignerNodeMethodImplementer("CheckAll")]
		public string GenerateSelectedCheckAllClick()
		{
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.AppendLine("For Each Line in " + this.GetControlNameFromId("GridSelectedItems"));
				stringBuilder.AppendLine("If &" + this.GetVariableNameFromId("SelectedCheckAll") + " <> &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				stringBuilder.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = &" + this.GetVariableNameFromId("SelectedCheckAll") + " ");
				stringBuilder.AppendLine("EndIf");
				stringBuilder.AppendLine("EndFor");
				return stringBuilder.ToString();
			}
			return null;
		}

		// Recomputes the header checkbox after a line is clicked. It starts as True, and any
		// unchecked line sets it to False. For example, three lines with one unchecked give False.
		[BaseDesignerNodeMethodImplementer("SelectedClick")]
		public string GenerateSelectedClick()
		{
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = True");
				stringBuilder.AppendLine("For Each Line in " + this.GetControlNameFromId("GridSelectedItems"));
				stringBuilder.AppendLine("If not &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				stringBuilder.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");
				stringBuilder.AppendLine("EndIf");
				stringBuilder.AppendLine("EndFor");
				return stringBuilder.ToString();
			}
			return null;
		}

		// Only the drop event gets parameters, and only when drag and drop is allowed. The
		// parameters follow GridVariables order. For example, a key CustomerId followed by a shown
		// CustomerName gives "&CustomerId, &CustomerName".
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if (!this.AllowDragAndDrop)
			{
				return null;
			}
			if (method.InternalId == "SelectedGridDrop")
			{
				// The parameter list holds the variables shown in the selected grid and the
				// selected keys, the same variables the drop body reads.
				return string.Join(", ", from v in this.ChildGridNode.GridVariables
					where v.ShouldShowInSelectedGrid() || v.IsSelectedKey()
					select "&" + v.InternalName);
			}
			return null;
		}

		// Always false, so parameters written by the user are never kept over the generated ones.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Writes startup code in this order: the old-style check-all title when needed, the Items
		// collection restored from the XML text, Reload set to True so SelectedGridLoad fills
		// lines from the collection, and the XML variable hidden.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			this.AppendSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = True");
			sb.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + ".Visible = False");
		}

		// Emitted only when the new check-all is not used. It turns the checkbox column's title
		// into an HTML checkbox that calls checkallgrid with the column variable's name. The class
		// slot is filled with an empty string.
		public void AppendSelectedGridCheckallCode(StringBuilder sb)
		{
			if (!this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.AppendFormat("\r\n&{0}.TitleFormat = 1", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), string.Empty);
			}
		}

		// Declares every variable the generated code refers to. Six are always declared, and
		// SelectedCheckAll is added only with the new check-all, matching the generators that use
		// it. A null VariablesPart yields nothing. Because this is an iterator, the exception for
		// a missing or non-collection SDT is raised when the sequence is enumerated, not when the
		// method is called.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			if (varParts == null)
			{
				yield break;
			}
			Jalnora.Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(varParts.Model) as Jalnora.Genexus.Common.Objects.SDT;
			if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
			{
				throw new WebPanelDesignerException(Messages.MultipleSelectionSDTMustBeCollection);
			}
			Variable variable = new Variable(varParts);
			CommonHelpers.DefineVariableOnSDT(variable, sdt);
			yield return new FormVariable(variable, "Items");
			variable = new Variable(varParts);
			// Item is typed on the SDT level named after the SDT plus "Item". For example, an SDT
			// named Customers gives the level CustomersItem.
			CommonHelpers.DefineVariableOnSDTLevel(variable, sdt, sdt.Name + "Item");
			yield return new FormVariable(variable, "Item");
			variable = new Variable(varParts);
			// The XML text goes in a LONGVARCHAR, while the reload and row-check flags are
			// Booleans and the load counter is an INT.
			variable.Type = eDBType.LONGVARCHAR;
			yield return new FormVariable(variable, "XMLItems");
			variable = new Variable(varParts);
			variable.Type = eDBType.Boolean;
			yield return new FormVariable(variable, "SelectedGrid_Reload");
			variable = new Variable(varParts);
			variable.Type = eDBType.Boolean;
			yield return new FormVariable(variable, "SelectedGrid_MultiRowItemSelected");
			variable = new Variable(varParts);
			variable.Type = eDBType.INT;
			yield return new FormVariable(variable, "SelectedGrid_LoadCount");
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				variable = new Variable(varParts);
				variable.Type = eDBType.Boolean;
				yield return new FormVariable(variable, "SelectedCheckAll");
			}
			yield break;
		}

		// Checks run in this order. A missing grid stops at once. A root that is not a collection
		// adds an error and checking continues. The grid must have at least one key variable and
		// at least one shown variable. Then each key or shown variable's effective name must equal
		// a leaf item name in the SDT, and the first one that does not stops with false, so only
		// one such mismatch is reported per run.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool result = true;
			if (this.ChildGridNode == null)
			{
				output.Add(new OutputError(string.Format(Messages.MultipleSelectionErrorChildGridNotFound, base.Name), MessageLevel.Error, new IPosition[]
				{
					new FormDesignerPosition(this)
				}));
				return false;
			}
			Jalnora.Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(base.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
			if (!sdt.SDTStructure.Root.IsCollection)
			{
				output.Add(new OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new IPosition[]
				{
					new FormDesignerPosition(this, Messages.SDT)
				}));
				result = false;
			}
			// These flags are ORed over all grid variables, so one key variable and one shown
			// variable anywhere in the grid are enough.
			bool flag = false;
			bool flag2 = false;
			foreach (IGridVariableNode gridVariableNode in this.ChildGridNode.GridVariables)
			{
				flag |= gridVariableNode.IsSelectedKey();
				flag2 |= gridVariableNode.ShouldShowInSelectedGrid();
			}
			if (!flag)
			{
				output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new IPosition[]
				{
					new FormDesignerPosition(this.ChildGridNode)
				}));
				result = false;
			}
			if (!flag2)
			{
				output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new IPosition[]
				{
					new FormDesignerPosition(this.ChildGridNode)
				}));
				result = false;
			}
			foreach (IGridVariableNode gridVariableNode2 in this.ChildGridNode.GridVariables)
			{
				if (gridVariableNode2.IsSelectedKey() || gridVariableNode2.ShouldShowInSelectedGrid())
				{
					string variableName = gridVariableNode2.GetEffectiveVariableName();
					bool flag3 = false;
					// Only the direct items of the root level are searched, and names are compared
					// with case-sensitive ordinal equality. For example, customerId does not match
					// CustomerId.
					foreach (IStructureItem structureItem in ((StructureItem<SDTLevelEntity>)sdt.SDTStructure.Root).Items)
					{
						if (structureItem.IsLeafItem && structureItem is SDTItem && string.Equals((structureItem as SDTItem).Name, variableName))
						{
							flag3 = true;
							break;
						}
					}
					if (!flag3)
					{
						output.Add(new OutputError(string.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, variableName), MessageLevel.Error, new IPosition[]
						{
							new FormDesignerPosition(this)
						}));
						return false;
					}
				}
			}
			return result;
		}

		// One row of three labels, matching the three cells built by GetWebForm and
		// GetAbstractWebForm.
		public string[][] GetRowsCells()
		{
			return new string[][]
			{
				new string[]
				{
					"Original Grid",
					"Selector Buttons",
					"Selected Grid"
				}
			};
		}

		public override int GetHelpPageId()
		{
			return 19930;
		}
	}
}
