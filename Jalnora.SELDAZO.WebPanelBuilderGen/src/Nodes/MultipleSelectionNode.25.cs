/*
 * Defines a form-designer node that pairs a source grid with a second grid of chosen rows, and
 * generates both the web form layout and the event code that moves rows between them. The chosen
 * rows live in a collection variable of the node's SDT. That collection is serialized to the
 * XMLItems form variable after each change and read back with FromXml at the start of each event,
 * so it survives between requests. Two layouts exist: GetWebForm for the deprecated generator and
 * GetAbstractWebForm for the responsive one. Which key and display columns are copied is decided
 * each time by the child grid's variables, through IsSelectedKey and ShouldShowInSelectedGrid.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.Text;
using System.ComponentModel;

using LanviRa.Resources;

using Artech.Architecture.Common.Design;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Attributes;
using Artech.Architecture.UI.Framework.Helper;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Composition;
using Artech.Common.Framework.Documents;
using Artech.Common.Framework.Library.Storage;
using Artech.Common.Framework.Managers;
using Artech.Common.Framework.Nodes;
using Artech.Common.Framework.Options;
using Artech.Common.Framework.Services;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.IO;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Common.TextMetrics;
using Artech.Common.UI;
using Artech.Common.UI.Commands;
using Artech.Common.UI.Controls;
using Artech.Common.Util;
using Artech.Common.XML;
using Artech.Core.UI.Controls;
using Artech.Core.UI.Controls.List;
using Artech.Core.UI.Controls.Tree;
using Artech.Core.UI.Dialogs;
using Artech.Core.UI.Forms.Wizards;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Helpers.Myself;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Util;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Export;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
	// The definition attributes declare the variables, controls and events the generator methods
	// below refer to by id. The {InternalName} placeholder makes each name unique per node
	// instance, so two nodes on one panel do not clash. The BaseDesignerNodeMethodImplementer
	// attributes on the methods bind them to these MethodDef ids.
	[NodeDefinition("MultipleSelection", false,"LanviRa.Resources.Icons, WebPanel", typeof(Icons),ChildrenOrdered=false, InternalNameVisible=true)]
	[VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Private, "SelectedCheckAll_{InternalName}")]
	[VariableDef("SelectedGrid_LoadCount",VariableVisibilityType_Enum.Private, "SelectedGridLoadCount_{InternalName}")]
	[VariableDef("SelectedGrid_MultiRowItemSelected",VariableVisibilityType_Enum.Private, "SelectedGridMultiRowItemSelected_{InternalName}")]
	[VariableDef("SelectedGrid_Reload",VariableVisibilityType_Enum.Private, "Reload_{InternalName}")]
	[ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.HtmlBlock, ControlVisibilityType_Enum.Private, "TableGridContainerMultipleSelection_{InternalName}", Construction = true)]
	[ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.HtmlBlock, ControlVisibilityType_Enum.Private, "SelectedItemsResponsiveTableContainer_{InternalName}", Construction = true)]
	[ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.HtmlBlock, ControlVisibilityType_Enum.Private, "SelectedItemsResponsiveTable_{InternalName}", Construction = true)]
	[MethodDef("CheckAll", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&SelectedCheckAll_{InternalName}.Click", Construction= true)]
	[MethodDef("Remove", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Remove({InternalName})'", Construction=true)]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Add({InternalName})'", Construction=true)]
	[ControlDef("RemoveItem", ControlType_Enum.Image, ControlVisibilityType_Enum.Private, "{InternalName}_Add", Construction = true)]
	[ControlDef("AddItem", ControlType_Enum.Image, ControlVisibilityType_Enum.Private, "{InternalName}_Remove", Construction = true)]
	[ControlDef("GridSelectedItems", ControlType_Enum.Image, ControlVisibilityType_Enum.Private, "SelectedGrid_{InternalName}", Construction= false)]
	[ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.HtmlBlock, ControlVisibilityType_Enum.Private, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", Construction = true)]
	[ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.HtmlBlock, ControlVisibilityType_Enum.Private, "MainMultipleSelectionResponsiveTable_{InternalName}", Construction = true)]
	[ControlDef("SelectedItemsMainTable", ControlType_Enum.HtmlBlock, ControlVisibilityType_Enum.Private, "SelectedUItemsMainTable_{InternalName}", Construction = true)]
	[MethodDef("SelectedClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", Construction=true)]
	[MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_RemoveMultipleSelection({InternalName})'", IsAbstract=false)]
	[MethodDef("U_AddMultipleSelection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_AddMultipleSelection({InternalName})'", IsAbstract=false)]
	[MethodDef("SelectedGridDrop", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "SelectedGrid_{InternalName}.Drop", Construction=true)]
	[VariableDef("Items", VariableVisibilityType_Enum.Private, "{InternalName}Items", IsArray=true)]
	[VariableDef("Item", VariableVisibilityType_Enum.Private, "{InternalName}Item", IsArray=true)]
	[VariableDef("XMLItems", VariableVisibilityType_Enum.Private, "XMLItems_{InternalName}")]
	[MethodDef("IsInCollection", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'IsInCollection({InternalName})'", IsAbstract=false)]
	[MethodDef("SelectedGridLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "SelectedGrid_{InternalName}.Load")]
	[MethodDef("LoadOtherColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_LoadSelectedGridRowVars({InternalName})'", IsAbstract=false)]
	
	public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells {
		// The SDT whose root must be a collection. GetVariables and InternalValidateData both
		// reject any other reference, and its leaf items must match the grid columns copied into
		// the selected grid.
		[NodePropertyDefinition(NotNull=true)]
		[KBObjectReferenceSettings(typeof(SDT), AllowNone= false, AllowMissingObject=false)]
		public KBObjectReference SDT {
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}
		
		// Only shown under the deprecated generator (see IsVisibleProperty). When set, the
		// selected grid is wrapped in a scrolling section sized by Height and Width.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Appearance")]
		public bool Scroll {
			get { return GetPropertyValue<Boolean>("Scroll"); }
			set { SetPropertyValue("Scroll", value); }
		}
		
		// Applies only while Scroll is true. An empty value adds no HEIGHT attribute to the
		// section.
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
		[Category("Appearance")]
		public string Height {
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}
		
		// Applies only while Scroll is true. An empty value adds no WIDTH attribute to the
		// section.
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
		[Category("Appearance")]
		public string Width {
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}
		
		
		// Read through GetClassType, and its ToString result is the class name given to the
		// selected grid in both layouts.
		[NodePropertyDefinition]
		[DefaultValue("Grid_WorkWith")]
		[Category("Appearance")]
		[Description("Selected Grid Class")]
		public ClassType Theme {
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}
		// The image shown for the Add action. GetDefaultValue takes its default from the designer
		// settings, and its EntityKey string is written into the image control in both layouts.
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[NodePropertyDefinition(NotNull=true)]
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		public KBObjectReference AddImage {
			get { return GetPropertyValue<KBObjectReference>("AddImage"); }
			set { SetPropertyValue("AddImage", value); }
		}

		// The image shown for the Remove action. GetDefaultValue takes its default from the
		// designer settings, and its EntityKey string is written into the image control in both
		// layouts.
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[NodePropertyDefinition(NotNull=true)]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference RemoveImage {
			get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
			set { SetPropertyValue("RemoveImage", value); }
		}

		// Controls three things: whether the selected grid gets AllowDrag/AllowDrop, whether a
		// Drop event body is generated, and whether that event receives parameters. Its default
		// comes from the designer settings.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowDragAndDrop {
			get { return GetPropertyValue<Boolean>("AllowDragAndDrop"); }
			set { SetPropertyValue("AllowDragAndDrop", value); }
		}
		// Used only by the responsive layout, as the size spec of the outer responsive table. Its
		// default is built from a JSON literal in GetDefaultValue.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes {
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		
		// Visibility depends on the root form's generator. Height and Width need both the
		// deprecated generator and Scroll turned on, read from the bag being edited rather than
		// from this node. Scroll appears only under the deprecated generator, and ResponsiveSizes
		// appears only under any other generator. Any other property name throws, so a newly added
		// property with a visible resolver needs a case here.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName,IPropertyBag propertyBag) {
			switch (propertyName) {
				case "Height":
				case "Width":
					return (bool)propertyBag.GetPropertyValue<bool>("Scroll") && (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Deprecated;
				case "Scroll":
					return (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Deprecated;
				case "ResponsiveSizes":
					return (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Deprecated;
			}
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}
		
		// Each supported property returns true with its default. ResponsiveSizes is parsed from a
		// fixed JSON spec holding an sm scale and an lg scale, each with one row of two cells. The
		// other three properties are copied from the form's WebPanelDesignerSettings. Unknown
		// names throw instead of returning false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value) {
			WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			switch (propertyName) {
				case "ResponsiveSizes":
					ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
					value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
					return true;
				case "AllowDragAndDrop":
					value = settings.AllowDragAndDrop;
					return true;
				case "AddImage":
					value = settings.AddImage;
					return true;
				case "RemoveImage":
					value = settings.RemoveImage;
					return true;
			}
			throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}
		
		// Limits the node to at most one grid child, of any of the three grid kinds, and at most
		// one AttributesNode. Once a child of a kind exists, that kind is no longer offered.
		protected override IEnumerable<Type> GetSupportChildsTypes() {
			if (this.GetChildByType<BaseGridNode>() == null) {
				yield return typeof(GridNode);
				yield return typeof(LayoutGridNode);
				yield return typeof(FreeStyleGridNode);
			}
			if (this.GetChildByType<AttributesNode>() == null) {
				yield return typeof(AttributesNode);
			}
		}
		
		// An empty node offers three ways to create its grid. Once a grid child exists, it offers
		// generating the data SDT. A node holding only an AttributesNode gets neither set.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands() {
			if (Children.Count == 0) {
				yield return new CommandAddGridFromTransaction(); 
				yield return new CommandAddGridFromDataProvider();
				yield return new CommandAddGridFromSDT();
			}
			if (this.GetChildByType<BaseGridNode>()!=null) {
				yield return new CommandGenerateDataSDT();
			}
		}
		
		// A new dictionary is built on every call, so callers may change it without affecting
		// later calls. Sorting is always turned off for the selected grid. Drag and drop are
		// turned on together, or not at all.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Dictionary<string, object> GetPropertiesForSelectedGrid() {
			var properties = new Dictionary<string, object>();
			properties.Add("Sortable", false);
			if (this.AllowDragAndDrop) {
				properties.Add("AllowDrag", true);
				properties.Add("AllowDrop", true);
			}
			return properties;
		}
		
		// Reads only the first child and casts it with as. A first child that is not a grid yields
		// null, which InternalValidateData reports as a missing grid. The generator methods below
		// call members on it without a null check.
		private BaseGridNode ChildGridNode {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.Children[0] as BaseGridNode; }
		}
		
		// Deprecated layout: a single table row of three cells, in this order: the source grid,
		// the Remove and Add images, then the hidden XMLItems variable together with the selected
		// grid. GetRowsCells labels the same three cells. Throws when no grid child exists.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart) {
			if (this.GetChildByType<BaseGridNode>() !=null) {
				StringBuilder sb = new StringBuilder();
				sb.Append(WebForm.BeginTable(this.InternalName, string.Empty));
				#region First row
				sb.Append("<TR>");
				sb.Append("<TD valign=\"top\">");
				sb.Append(ChildGridNode.GetWebForm(webFormPart));
				sb.Append("</TD>");
				
				sb.Append("<TD>");
				Dictionary<string,object> properties = new Dictionary<string, object>();
				WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				// The tooltip is passed to WebForm.Image in every case, but an alt attribute is
				// added only when the tooltip is non-empty. A fresh dictionary is made for the Add
				// image so Remove's alt does not carry over.
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip)) {
					properties.Add("alt", settings.RemoveImageTooltip);
				}
				// Each image is wired to its event through GetEventNameFromId, so clicking it
				// fires the Remove or Add event generated further down.
				sb.Append(WebForm.Image(string.Format("{0}_Remove", this.InternalName),"Image_Action",this.RemoveImage.EntityKey.ToString(),this.GetEventNameFromId("Remove"),settings.RemoveImageTooltip,properties));
				properties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip)) {
					properties.Add("alt", settings.AddImageToolTip);
				}
				sb.Append(WebForm.Image(string.Format("{0}_Add", this.InternalName),"Image_Action",this.AddImage.EntityKey.ToString(),this.GetEventNameFromId("Add"),settings.AddImageToolTip,properties));
				sb.Append("</TD>");
				
				sb.Append("<TD valign=\"top\">");
				// XMLItems sits in the same cell as the selected grid. It carries the serialized
				// collection, and AppendInitializationCode hides it at run time.
				sb.Append(WebForm.Variable(this.GetVariableNameFromId("XMLItems")));
				sb.Append(GetSelectedGrid(webFormPart));
				sb.Append("</TD>");
				#endregion
				sb.Append("</TR>");
				sb.Append(WebForm.EndTable());
				return sb.ToString();
			} else {
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetSelectedGrid(WebFormPart webFormPart) {
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> gridProperties = GetPropertiesForSelectedGrid();
			Dictionary<string, object> sectionProperties = new Dictionary<string, object>();
			string sectionClass = string.Empty;
			if (this.Scroll) {
				if (!string.IsNullOrEmpty(this.Width)) {
					sectionProperties.Add("WIDTH", this.Width);
				}
				if (!string.IsNullOrEmpty(this.Height)) {
					sectionProperties.Add("HEIGHT", this.Height);
				}
				sectionClass = "Section_Scroll";
			}
			sb.Append(WebForm.BeginSection("", sectionClass, sectionProperties));
			WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			// The open and close of the check-all table are both keyed on
			// ShouldGenerateNewCheckAll. The two checks must stay in agreement, or the markup is
			// left unbalanced.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll()) {
				#region select_check_all
				sb.Append(WebForm.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebForm.BeginTableRow());
				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.BeginTableCell());
				#endregion
			}
			#region grid
			sb.Append(WebForm.BeginGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, 0, HTMLSFL.BackColorStyle_Enum.Uniform,properties:gridProperties));
			// The first column is the per-row selection checkbox, which GenerateRemoveMethod reads
			// to decide which rows to drop.
			sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));
			// The dictionary was already passed to BeginGrid, so it is cleared and reused for the
			// column properties. Without the Clear, Sortable and AllowDrag/AllowDrop would be
			// applied to every column.
			gridProperties.Clear();
			gridProperties.Add("ColReadOnly", true);
			foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables) {
				if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid()) {
					// Key columns are included even when not meant for display, because Remove
					// needs them to match rows against the collection. Only display columns raise
					// a click event.
					sb.Append(WebForm.GridVariable(varNode.SelectedVariableName,age:"Attribute_Grid", description:varNode.Description,raiseOnClick:varNode.ShouldShowInSelectedGrid(),grid_variables_properties:gridProperties));
				}
			}
			sb.Append(WebForm.EndGrid());
			#endregion
			if (this.ChildGridNode.ShouldGenerateNewCheckAll()) {
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.EndTableRow());
				sb.Append(WebForm.EndTable());
			}
			// An optional AttributesNode child is placed in its own section under the grid, still
			// inside the outer section.
			if (this.GetChildByType<AttributesNode>() != null) {
				sb.Append(WebFormHelper.BeginSection());
				sb.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				sb.Append(WebFormHelper.EndSection());
			}
			sb.Append(WebFormHelper.EndSection());
			return sb.ToString();
		}
				
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart) {
			if (this.GetChildByType<BaseGridNode>() != null) {
				StringBuilder sb = new StringBuilder();
				WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				sb.Append(WebLayoutHelper.BeginResponsiveTable(ResponsiveSizes, this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				sb.Append(this.ChildGridNode.GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<string,object> properties = new Dictionary<string, object>();
				// Unlike the deprecated layout, a non-empty tooltip sets both alt and title.
				// eventGX is always added.
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip)) {
					properties.Add("alt", settings.RemoveImageTooltip);
					properties.Add("title", settings.RemoveImageTooltip);
				}
				properties.Add("eventGX", this.GetEventNameFromId("Remove"));
                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", this.RemoveImage.EntityKey.ToString(),properties));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				properties = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip)) {
					properties.Add("alt", settings.AddImageToolTip);
					properties.Add("title", settings.AddImageToolTip);
				}
				properties.Add("eventGX", this.GetEventNameFromId("Add"));
                sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", this.AddImage.EntityKey.ToString(),properties));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndResponsiveTable());
				
				sb.Append(WebLayoutHelper.EndTableCell());
				
				sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("SelectedItemsMainTable"),"LanviRaTable_FullWidth"));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				#region Invisible Items
                sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("XMLItems")));
				#endregion
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(GetAbstractSelectedGrid(webFormPart,settings));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndResponsiveTable());
				return sb.ToString();
			} else {
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings) {
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> properties = GetPropertiesForSelectedGrid();
			sb.Append(WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"),settings.MultipleSelectionSelectedItemsContainerTableClass));
			sb.Append(WebLayout.BeginTableRow());
			sb.Append(WebLayout.BeginTableCell());
			if (this.ChildGridNode.ShouldGenerateNewCheckAll()) {
				sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
				checkAllProperties["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, checkAllProperties));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell());
			}
			sb.Append(WebLayoutHelper.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, properties));
			Dictionary<string, object> checkboxInGridProperties = new Dictionary<string, object>();
			checkboxInGridProperties["ColumnClass"] = "LanviRaGridColumn";
			// The selection checkbox column gets a fixed column class and the CheckBoxInGrid
			// style.
			sb.Append(WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"),"CheckBoxInGrid","",grid_variables_properties:checkboxInGridProperties));
			foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables) {
				if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid()) {
					Dictionary<string, object> gridVariableProperties;
					// VariableNode columns start from their own grid-variable properties, and
					// other grid variable kinds start empty. The assignments that follow override
					// those keys, so the selected grid is always read-only and never returns on
					// click.
					if (varNode is VariableNode) {
						gridVariableProperties = ((VariableNode)varNode).GetPropertiesForGridVariable();
					} else {
						gridVariableProperties = new Dictionary<string, object>();
					}
					gridVariableProperties["ReturnOnClick"] = false;
					gridVariableProperties["ColReadOnly"] = true;
					// The column's responsive classes come from its per-size visibility flags,
					// joined with spaces. ColVisible below follows the source column's Visible
					// flag, so hidden key columns stay hidden.
					gridVariableProperties["ColumnClass"] = string.Join(" ",Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false, false, varNode.ShowInExtraSmall, varNode.ShowInSmall, varNode.ShowInMedium, varNode.ShowInLarge).ToArray());
					gridVariableProperties["ColVisible"] = varNode.Visible;
					sb.Append(WebLayout.SimpleGridVariable(varNode.SelectedVariableName,age:"Attribute_Grid", description:varNode.Description,grid_variables_properties:gridVariableProperties));
				}
			}
			sb.Append(WebLayout.EndSimpleGrid());
			if (this.ChildGridNode.ShouldGenerateNewCheckAll()) {
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
			}
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			if (this.GetChildByType<AttributesNode>() != null) {
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTable"), null));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(this.GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndResponsiveTable());
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
			}
			sb.Append(WebLayoutHelper.EndResponsiveTable());
			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
		[BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		public static string GenerateSelectionEventMethods() {
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
			return sb.ToString();
		}
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod() {
			// Returns null when drag and drop is off. Otherwise the generated Drop event first
			// loads the collection from XMLItems, then runs IsInCollection. It appends a new item
			// built from the dropped row's variables only when the row is not already there, and
			// then writes the collection back to XMLItems.
			if (this.AllowDragAndDrop) {
				bool hasSmoothUX = (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).HasSmoothUX();
				StringBuilder sb = new StringBuilder();
				sb.AppendLine(string.Concat("&",this.GetVariableNameFromId("Items"),".FromXml(&",this.GetVariableNameFromId("XMLItems"),")"));
				sb.AppendLine(string.Concat("Do ",this.GetEventNameFromId("IsInCollection")));
				sb.AppendLine(string.Concat("If not &",((FormDesignerPart)this.FormDesignerPart).RootElement.GetVariableNameFromId("InCollection")));
				sb.AppendLine(string.Concat("&",this.GetVariableNameFromId("Item")," = new()"));
				foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables) {
					if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid()) {
						// Each copied field reads a variable named after the column's
						// InternalName. For shown columns these match the event parameters built
						// in GetMethodParameters.
						sb.AppendLine(string.Concat("&",this.GetVariableNameFromId("Item"),".",varNode.InternalName,"= &",varNode.InternalName));
					}
				}
				sb.AppendLine(string.Concat("&",this.GetVariableNameFromId("Items"),".Add(&",this.GetVariableNameFromId("Item"),")"));
				sb.AppendLine(string.Concat("&",this.GetVariableNameFromId("XMLItems")," = &",this.GetVariableNameFromId("Items"),".ToXml()"));
				sb.AppendLine("EndIf");
				// The source grid's ItemSelected flag is cleared whether or not an item was added.
				// The user hook runs after the XML write-back, so changes it makes to the
				// collection are not serialized here.
				sb.AppendLine(string.Concat("&",this.ChildGridNode.GetVariableNameFromId("ItemSelected")," = false"));
				sb.AppendLine(string.Concat("Do ",this.GetEventNameFromId("U_AddMultipleSelection")));
				// With the newer row-selection logic, the grid node appends its own code to drop
				// the item from its selection state.
				if (this.ChildGridNode.ShouldGenerateNewRowSelection()) {
					this.ChildGridNode.GenerateRemoveItemSubroutine(sb);
				}
				// Under Smooth UX, both grids are refreshed explicitly so the moved row shows on
				// both sides.
				if (hasSmoothUX) {
					sb.AppendLine(string.Concat(this.ChildGridNode.GetControlNameFromId("Grid"),".Refresh()"));
					sb.AppendLine(string.Concat(this.GetControlNameFromId("GridSelectedItems"),".Refresh()"));
				}
				return sb.ToString();
			}
			return null;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod() {
			return string.Empty;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
		public string GenerateSelectedGridLoad() {
			StringBuilder sb = new StringBuilder();
			// When the new check-all is on, the header checkbox is reset on every load.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll()) {
				sb.AppendLine(string.Concat("&",this.GetVariableNameFromId("SelectedCheckAll")," = False"));
			}
			sb.AppendLine(string.Concat("If &",this.GetVariableNameFromId("SelectedGrid_Reload")," = False"));
			sb.AppendLine(string.Concat("For Each line In ",this.GetControlNameFromId("GridSelectedItems")));
			sb.AppendLine("Load");
			sb.AppendLine("EndFor");
			sb.AppendLine("Else");
			sb.AppendLine(string.Concat("&",this.GetVariableNameFromId("SelectedGrid_LoadCount")," = 0"));
			sb.AppendLine("Do While True");
			sb.AppendLine(string.Concat("&",this.GetVariableNameFromId("SelectedGrid_LoadCount")," += 1"));
			sb.AppendLine(string.Concat("If &",this.GetVariableNameFromId("SelectedGrid_LoadCount")," > &",this.GetVariableNameFromId("Items"),".Count"));
			sb.AppendLine("exit");
			sb.AppendLine("EndIf");
			if (this.ChildGridNode.ShouldGenerateNewCheckAll()) {
				// Each rebuilt row starts unselected, but only when the new check-all is on.
				sb.AppendLine(string.Concat("&",this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")," = False"));
			}
			foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables) {
				if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid()) {
					// Key and display columns are copied from the item at position LoadCount, by
					// the same InternalName the Add and Drop events used when storing it.
					sb.AppendLine(string.Concat("&",varNode.SelectedVariableName," = &",this.GetVariableNameFromId("Items"),".Item(&",this.GetVariableNameFromId("SelectedGrid_LoadCount"),").",varNode.InternalName));
				}
			}
			sb.AppendLine(string.Concat("Do ",this.GetEventNameFromId("LoadOtherColumns")));
			sb.AppendLine("Load");
			sb.AppendLine("EndDo");
			sb.AppendLine("EndIf");
			return sb.ToString();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("IsInCollection")]
		public string GenerateIsInColletionMethod() {
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(string.Concat("&",((FormDesignerPart)this.FormDesignerPart).RootElement.GetVariableNameFromId("InCollection")," = False"));
			sb.AppendLine(string.Concat("For &",this.GetVariableNameFromId("Item")," in &",this.GetVariableNameFromId("Items")));
			var conditionClauses = this.ChildGridNode.GridVariables.Where(v => v.IsSelectedKey())
				.Select(v => "&" + v.GetEffectiveVariableName() + " = &" + this.GetVariableNameFromId("Item") + "."+v.InternalName);
			sb.AppendLine(string.Concat("If ", string.Join(" and ", conditionClauses.ToArray())));
			// A blank line is emitted between the condition and its body.
			sb.AppendLine();
			sb.AppendLine(string.Concat("&",((FormDesignerPart)this.FormDesignerPart).RootElement.GetVariableNameFromId("InCollection")," = True"));
			sb.AppendLine("exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			return sb.ToString();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Remove")]
		public string GenerateRemoveMethod() {
			bool hasSmoothUX = (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(string.Concat("&",this.GetVariableNameFromId("Items"),".FromXml(&",this.GetVariableNameFromId("XMLItems"),")"));
			sb.AppendLine(string.Concat("For Each line in ",this.GetControlNameFromId("GridSelectedItems")));
			sb.AppendLine(string.Concat("If &",this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")," = True"));
			// LoadCount is reset for each checked line. Otherwise a line with no match would reuse
			// the previous line's index and remove the wrong item.
			sb.AppendLine(string.Concat("&",this.GetVariableNameFromId("SelectedGrid_LoadCount")," = 0"));
			sb.AppendLine(string.Concat("For &",this.GetVariableNameFromId("Item")," in &",this.GetVariableNameFromId("Items")));
			
			var testClauses = this.ChildGridNode.GridVariables.Where(v => v.IsSelectedKey())
				.Select(v => "&" + v.SelectedVariableName + " = &" + this.GetVariableNameFromId("Item") + "." + v.InternalName);
			sb.AppendLine(string.Concat("If ", string.Join(" and ", testClauses.ToArray())));
			sb.AppendLine(string.Concat("&",this.GetVariableNameFromId("SelectedGrid_LoadCount")," = &",this.GetVariableNameFromId("Items"),".IndexOf(&",this.GetVariableNameFromId("Item"),")"));
			sb.AppendLine("exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			
			sb.AppendLine(string.Concat("If &",this.GetVariableNameFromId("SelectedGrid_LoadCount")," <> 0"));
			sb.AppendLine(string.Concat("&",this.GetVariableNameFromId("Items"),".Remove(&",this.GetVariableNameFromId("SelectedGrid_LoadCount"),")"));
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			sb.AppendLine(string.Concat("&",this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")," = false"));
			sb.AppendLine(string.Concat("&",this.GetVariableNameFromId("XMLItems")," = &",this.GetVariableNameFromId("Items"),".ToXml()"));
			sb.AppendLine(string.Concat("Do ",this.GetEventNameFromId("U_RemoveMultipleSelection")));
			if (hasSmoothUX) {
				sb.AppendLine(string.Concat(this.ChildGridNode.GetControlNameFromId("Grid"),".Refresh()"));
				sb.AppendLine(string.Concat(this.GetControlNameFromId("GridSelectedItems"),".Refresh()"));
			}
			return sb.ToString();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddMethod() {
			bool hasSmoothUX = (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
			sb.AppendLine(string.Concat("&",this.GetVariableNameFromId("Items"),".FromXml(&",this.GetVariableNameFromId("XMLItems"),")"));
			// The newer row-selection path wraps the loop in scope code taken from the
			// AddActionRowSelectionScope setting. It copies only columns that have a row-selection
			// variable, reading from GridRowSelectionVariableName. The older path copies every key
			// and display column from its effective variable and then clears ItemSelected.
			if (this.ChildGridNode.ShouldGenerateNewRowSelection()) {
				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, this.ChildGridNode, settings.AddActionRowSelectionScope);
				sb.AppendLine(string.Concat("Do ",this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator")));
				sb.AppendLine(string.Concat("Do ",this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem")));
				sb.AppendLine(string.Concat("Do While &",this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext")," = True"));
				sb.AppendLine(string.Concat("&",this.GetVariableNameFromId("Item")," = new()"));
				foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables) {
					if (varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey()) {
						if (varNode.GenerateRowSelectionVariable) {
							sb.AppendLine(string.Concat("&",this.GetVariableNameFromId("Item"),".",varNode.InternalName," = &",varNode.GridRowSelectionVariableName));
						}
					}
				}
				sb.AppendLine(string.Concat("&",this.GetVariableNameFromId("Items"),".Add(&",this.GetVariableNameFromId("Item"),")"));
				sb.AppendLine(string.Concat("Do ",this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem")));
				sb.AppendLine("EndDo");
				BaseStandaloneAction.AppendMainClearSelectedItems(sb, this.ChildGridNode, settings.AddActionRowSelectionScope);
			} else {
				sb.AppendLine(string.Concat("Do ",this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator")));
				sb.AppendLine(string.Concat("Do ",this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem")));
				sb.AppendLine(string.Concat("Do While &",this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext")," = True"));
				sb.AppendLine(string.Concat("&",this.GetVariableNameFromId("Item")," = new()"));
				foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables) {
					if (varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey()) {
						sb.AppendLine(string.Concat("&",this.GetVariableNameFromId("Item"),".",varNode.InternalName," = &",varNode.GetEffectiveVariableName()));
					}
				}
				sb.AppendLine(string.Concat("&",this.GetVariableNameFromId("Items"),".Add(&",this.GetVariableNameFromId("Item"),")"));
				sb.AppendLine(string.Concat("Do ",this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem")));
				sb.AppendLine("EndDo");
				sb.AppendLine(string.Concat("&",this.ChildGridNode.GetVariableNameFromId("ItemSelected")," = False"));
			}
			// The collection is serialized both before and after the user hook. The second write
			// keeps XMLItems matching whatever the hook leaves in the collection.
			sb.AppendLine(string.Concat("&",this.GetVariableNameFromId("XMLItems")," = &",this.GetVariableNameFromId("Items"),".ToXml()"));
			sb.AppendLine(string.Concat("Do ",this.GetEventNameFromId("U_AddMultipleSelection")));
			sb.AppendLine(string.Concat("&",this.GetVariableNameFromId("XMLItems")," = &",this.GetVariableNameFromId("Items"),".ToXml()"));
			if (hasSmoothUX) {
				sb.AppendLine(string.Concat(this.ChildGridNode.GetControlNameFromId("Grid"),".Refresh()"));
				sb.AppendLine(string.Concat(this.GetControlNameFromId("GridSelectedItems"),".Refresh()"));
			}
			return sb.ToString();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("CheckAll")]
		public string GenerateSelectedCheckAllClick() {
			if (this.ChildGridNode.ShouldGenerateNewCheckAll()) {
				StringBuilder sb = new StringBuilder();
				sb.AppendLine(string.Concat("For Each Line in ",this.GetControlNameFromId("GridSelectedItems")));
				sb.AppendLine(string.Concat("If &",this.GetVariableNameFromId("SelectedCheckAll")," <> &",this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
				sb.AppendLine(string.Concat("&",this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")," = &",this.GetVariableNameFromId("SelectedCheckAll")," "));
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				return sb.ToString();
			}
			return null;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("SelectedClick")]
		public string GenerateSelectedClick() {
			if (this.ChildGridNode.ShouldGenerateNewCheckAll()) {
				StringBuilder sb = new StringBuilder();
				sb.AppendLine(string.Concat("&",this.GetVariableNameFromId("SelectedCheckAll")," = True"));
				sb.AppendLine(string.Concat("For Each Line in ",this.GetControlNameFromId("GridSelectedItems")));
				sb.AppendLine(string.Concat("If not &",this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
				sb.AppendLine(string.Concat("&",this.GetVariableNameFromId("SelectedCheckAll")," = False"));
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				return sb.ToString();
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method) {
			if (AllowDragAndDrop) {
				if (method.InternalId == "SelectedGridDrop") {
					return string.Join(", ", this.ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid())
					                   .Select(v => "&" + v.InternalName).ToArray());
				}
			}
			return null;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method) {
			return false;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendInitializationCode(StringBuilder sb) {
			AppendDeprecatedSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine(string.Concat("&",this.GetVariableNameFromId("Items"),".FromXml(&",this.GetVariableNameFromId("XMLItems"),")"));
			sb.AppendLine(string.Concat("&",this.GetVariableNameFromId("SelectedGrid_Reload")," = True"));
			sb.AppendLine(string.Concat("&",this.GetVariableNameFromId("XMLItems"),".Visible = False"));
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb) {
			// Check all code
			if (!(((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).ShouldGenerateDeprecatedMultirowLogic()) {
				return;
			}
			string selectedVariableName = this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected");
			sb.AppendLine(string.Concat("&",selectedVariableName,".TitleFormat = 1"));
			sb.AppendLine(string.Concat("&",selectedVariableName,".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'",selectedVariableName,"'\" +  !');\" class=\"\" >'"));
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts) {
			if (varParts == null) {
				yield break;
			}
			// A missing SDT and a non-collection root both throw the same collection message here,
			// whereas validation reports them with separate messages.
			var sdt = this.SDT.GetKBObject(varParts.Model) as Jalnora.Genexus.Common.Objects.SDT;
			if (sdt == null)
				throw new WebPanelDesignerException(LanviRa.Resources.Messages.MultipleSelectionSDTMustBeCollection);
			if (!sdt.SDTStructure.Root.IsCollection)
				throw new WebPanelDesignerException(LanviRa.Resources.Messages.MultipleSelectionSDTMustBeCollection);
			Variable sdtCollectionVariable = new Variable(varParts); CommonHelpers.DefineVariableOnSDTOrBC(sdtCollectionVariable, sdt);
			yield return new FormVariable(sdtCollectionVariable, "Items");
			Variable sdtCollectionVariable2 = new Variable(varParts); CommonHelpers.DefineVariableOnSDTOrBCLevel(sdtCollectionVariable2, sdt, sdt.Name + "Item");
			yield return new FormVariable(sdtCollectionVariable2, "Item");
			Variable variable3 = new Variable(varParts); variable3.Type = eDBType.VARCHAR;
			yield return new FormVariable(variable3, "XMLItems");
			Variable variable5 = new Variable(varParts); variable5.Type = eDBType.BOOLEAN;
			yield return new FormVariable(variable5, "SelectedGrid_Reload");
			Variable variable2 = new Variable(varParts); variable2.Type = eDBType.BOOLEAN;
			yield return new FormVariable(variable2, "SelectedGrid_MultiRowItemSelected");
			Variable variable7 = new Variable(varParts); variable7.Type = eDBType.NUMERIC;
			yield return new FormVariable(variable7, "SelectedGrid_LoadCount");
			if (this.ChildGridNode.ShouldGenerateNewCheckAll()) {
				Variable variable1 = new Variable(varParts); variable1.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable1, "SelectedCheckAll");
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output) {
			bool isValid = true;
			if (this.ChildGridNode == null) {
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			Jalnora.Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
			if (sdt == null) {
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionSDTMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, LanviRa.Resources.Messages.SDT)));
				return false;
			}
			if (!sdt.SDTStructure.Root.IsCollection) {
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, LanviRa.Resources.Messages.SDT)));
				isValid = false;
			}
			bool foundKey = false;
			bool foundVisible = false;
			foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables) {
				// One key column and one display column are each enough. |= only records that at
				// least one was seen.
				foundKey |= varNode.IsSelectedKey();
				foundVisible |= varNode.ShouldShowInSelectedGrid();
			}
			if (!foundKey) {
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveKey,MessageLevel.Error, new FormDesignerPosition(this.ChildGridNode)));
				isValid = false;
			}
			if (!foundVisible) {
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveVisibleVariable,MessageLevel.Error, new FormDesignerPosition(this.ChildGridNode)));							
				isValid = false;
			}
			foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables) {
				if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid()) {
					string varName = varNode.GetEffectiveVariableName();
					bool strFound = false;
					// Only the SDT root's direct leaf items are searched, and names are compared
					// by exact, case-sensitive string equality against the column's effective
					// variable name. Non-leaf items, such as nested levels, are skipped.
					foreach (IStructureItem item in sdt.SDTStructure.Root.Items) {
						if (!item.IsLeafItem) {
							continue;
						}
						if (item is Jalnora.Genexus.Common.Parts.SDT.SDTItem) {
							if (string.Equals(((Jalnora.Common.Helpers.Structure.LeafItem<Jalnora.Genexus.Common.Parts.SDT.SDTItemEntity>)item).Name, varName)) {
								strFound = true;
								break;
							}
						}
					}
					if (!strFound) {
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.MultipleSelectionSDTMustMatchGridVariables, varName), MessageLevel.Error, new FormDesignerPosition(this)));										
						return false;
					}
				}
			}
			return isValid;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[][] GetRowsCells() {
			return new string[][] { new string[] {"Original Grid", "Selector Buttons","Selected Grid"} };
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId() {
			return 19930;
		}
	}
}
