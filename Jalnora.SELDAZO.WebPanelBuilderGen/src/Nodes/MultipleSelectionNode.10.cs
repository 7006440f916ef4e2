/*
 * Builds a designer node that pairs a source grid with a second grid of chosen rows, with Remove
 * and Add image buttons between them, backed by a collection SDT. The class attributes declare the
 * variables, controls and events the node owns, each named from the node's InternalName. The node
 * emits the form in two markups, classic web form and responsive layout, and declares the
 * SDT-typed variables that hold the selection. It also generates the event code that moves rows
 * from one grid to the other. At run time the chosen items are held in the Items collection and
 * carried as XML in XMLItems, so each generated event that changes them first rebuilds Items from
 * XMLItems and then writes it back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Diagram;
using Artech.Architecture.Common.Package;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Layouts;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Entries;
using Artech.Genexus.Common.Dynamic;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts.Layout;
using Artech.Genexus.Common.Parts.SDT.Propagation;
using Artech.Genexus.Common.Parts.WorkWith;
using Artech.Genexus.Common.Objects.Reorganization;
using Artech.Core.UI;
using Artech.Common.Characteristics;
using Artech.Common.Packaging.Xpz;
using Artech.Common.Properties;
using Artech.Common.Location;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Helpers.Reorganization;
using Artech.Genexus.Common.Dependencies;
using Artech.Common.Helpers.Logging;
using Artech.Genexus.WebPanel;
using Artech.Genexus.RIA;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Calculators;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resolvers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ids passed below to GetVariableNameFromId, GetControlNameFromId and GetEventNameFromId
	// are the first arguments of these attributes. The {InternalName} placeholder in each name
	// pattern gives every multiple-selection node on a form its own names.
	[NodeDefinition("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered=false)]
	[VariableDef("Item", VariableVisibilityType_Enum.Private, "{InternalName}Item", true)]
	[VariableDef("Items", VariableVisibilityType_Enum.Private, "{InternalName}Items", true)]
	[VariableDef("SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.Private, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
	[VariableDef("XMLItems", VariableVisibilityType_Enum.Private, "XMLItems_{InternalName}", false)]
	[VariableDef("SelectedCheckAll", VariableVisibilityType_Enum.Private, "SelectedCheckAll_{InternalName}", false)]
	[VariableDef("SelectedGrid_Reload", VariableVisibilityType_Enum.Private, "Reload_{InternalName}", false)]
	[VariableDef("SelectedGrid_LoadCount", VariableVisibilityType_Enum.Private, "SelectedGridLoadCount_{InternalName}", false)]
	[ControlDef("AddItem", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "{InternalName}_Remove", true)]
	[ControlDef("RemoveItem", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "{InternalName}_Add", true)]
	[ControlDef("MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	[ControlDef("MainMultipleSelectionResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTableContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[ControlDef("SelectedItemsResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[ControlDef("SelectedItemsMainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "SelectedUItemsMainTable_{InternalName}", true)]
	[ControlDef("TableGridContainerMultipleSelection", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "TableGridContainerMultipleSelection_{InternalName}", true)]
	[ControlDef("GridSelectedItems", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "SelectedGrid_{InternalName}", false)]
	[MethodDef("SelectedClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[MethodDef("CheckAll", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&SelectedCheckAll_{InternalName}.Click", true)]
	[MethodDef("IsInCollection", MethodType_Enum.Internal, MethodVisibilityType_Enum.Public, "'IsInCollection({InternalName})'", false)]
	[MethodDef("Add", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Add({InternalName})'", true)]
	[MethodDef("Remove", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Remove({InternalName})'", true)]
	[MethodDef("SelectedGridLoad", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "SelectedGrid_{InternalName}.Load", false)]
	[MethodDef("LoadOtherColumns", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
	[MethodDef("SelectedGridDrop", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "SelectedGrid_{InternalName}.Drop", true)]
	[MethodDef("U_RemoveMultipleSelection", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'U_RemoveMultipleSelection({InternalName})'", false)]
	public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
	{
		#region Properties

		// Must name an SDT whose root is a collection. GetVariables types Items and Item on it,
		// and validation matches its root leaf items against the grid's key and shown variables.
		[NodePropertyDefinition(NotNull=true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		// Visible only for a non-default web form generator (see IsVisibleProperty). When true,
		// GetSelectedGrid wraps the selected grid in a section of class Section_Scroll.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool Scroll
		{
			get { return GetPropertyValue<bool>("Scroll"); }
			set { SetPropertyValue("Scroll", value); }
		}

		// Written as the HEIGHT of the scroll section only when Scroll is on and this value is
		// non-empty.
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		// Written as the WIDTH of the scroll section only when Scroll is on and this value is
		// non-empty.
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[DefaultValue("")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		// Class given to the selected-items grid in both markups, through BeginGrid and
		// BeginSimpleGrid.
		[NodePropertyDefinition()]
		[Category("Appearance")]
		[Description("Selected Grid Class")]
		[DefaultValue("Grid_WorkWith")]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		// Its default comes from WebPanelDesignerSettings.AddImage through GetDefaultValue. Its
		// EntityKey is written as the image of the Add button in both markups.
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference AddImage
		{
			get { return GetPropertyValue<KBObjectReference>("AddImage"); }
			set { SetPropertyValue("AddImage", value); }
		}

		// Its default comes from WebPanelDesignerSettings.RemoveImage. Its EntityKey is written as
		// the image of the Remove button.
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference RemoveImage
		{
			get { return GetPropertyValue<KBObjectReference>("RemoveImage"); }
			set { SetPropertyValue("RemoveImage", value); }
		}

		// Controls three things: the AllowDrag and AllowDrop grid properties, the body of the
		// SelectedGridDrop event, and that event's parameter list. Its default comes from the
		// designer settings.
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool AllowDragAndDrop
		{
			get { return GetPropertyValue<bool>("AllowDragAndDrop"); }
			set { SetPropertyValue("AllowDragAndDrop", value); }
		}

		// Used only by the responsive markup, as the sizes of the outer table. Visible only when
		// the form uses the default generator value.
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion

		#region INodeIsVisible
		// Answers visibility for the properties tagged with BaseDesignerNodeVisibleResolver. Any
		// other name throws, so a newly tagged property needs a case here. The method casts the
		// root element to WebFormNode without checking the result.
		public bool IsVisibleProperty (string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Scroll":
					// Scroll and ResponsiveSizes are exclusive. Scroll shows for every generator
					// value except the default, and ResponsiveSizes shows only for the default.
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum);
				case "Height":
				case "Width":
					// Height and Width read Scroll from the property bag being edited, so they
					// appear as soon as Scroll is switched on in the grid of properties.
					return propertyBag.GetPropertyValue<bool>("Scroll") && (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum);
                case "ResponsiveSizes":
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum);
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented ,propertyName, Path));
			}
		}
		#endregion

		#region INodeGetDefaultValue
		// Supplies defaults for the properties tagged with BaseDesignerNodeDefaultValueResolver.
		// The image and drag-and-drop defaults are read from WebPanelDesignerSettings at the time
		// of the call. Unknown names throw.
		public bool GetDefaultValue (string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "AddImage":
					WebPanelDesignerSettings settings1 = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings1.AddImage;
					return true;
				case "RemoveImage":
					WebPanelDesignerSettings settings2 = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings2.RemoveImage;
					return true;
				case "AllowDragAndDrop":
					WebPanelDesignerSettings settings3 = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings3.AllowDragAndDrop;
					return true;

                case "ResponsiveSizes":
                    ResponsiveSizesConverter responsiveSizesConverter = new ResponsiveSizesConverter();
                    // The default is parsed from a JSON list with one entry per scale (sm and lg).
                    // Each entry gives rows of cell widths and offsets for the outer responsive
                    // table's cells.
                    value = responsiveSizesConverter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
	                return true;

				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented ,propertyName, Path));
			}
		}
		#endregion

		#region BaseDesignerNode implementation

		// Grid kinds are offered only while no grid child exists, and AttributesNode only while
		// none exists. Through this path a node therefore gets at most one grid and one attributes
		// child.
		protected override IEnumerable<Type> GetSupportChildsTypes ()
		{
			if (GetChildByType<BaseGridNode>() == null)
			{
				yield return typeof(GridNode);
				yield return typeof(LayoutGridNode);
				yield return typeof(FreeStyleGridNode);
			}
			if (GetChildByType<AttributesNode>() == null)
			{
				yield return typeof(AttributesNode);
			}
		}

		// A missing grid ends validation at once, because every later check reads the grid's
		// variables. The SDT and key checks record errors and carry on. The SDT-match loop stops
		// at the first variable it cannot find.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool isValid = true;
			if (ChildGridNode == null)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				isValid = false;
				return isValid;
			}

			// The referenced SDT is loaded from the model. Its root must be a collection because
			// GetVariables declares Items on the whole SDT.
			Jalnora.Genexus.Common.Objects.SDT sdt = SDT.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
			if (!sdt.SDTStructure.Root.IsCollection)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this, LanviRa.Resources.Messages.SDT) }));
				isValid = false;
			}

			// Each grid variable is tested for being a selected key and for being shown in the
			// selected grid. At least one of each is required, since IsInCollection and Remove
			// build their match conditions from the keys, and the selected grid needs a visible
			// column.
			bool hasKey = false;
			bool hasVisibleVariable = false;
			foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
			{
				hasKey |= varNode.IsSelectedKey();
				hasVisibleVariable |= varNode.ShouldShowInSelectedGrid();
			}
			if (!hasKey)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(ChildGridNode) }));
				isValid = false;
			}
			if (!hasVisibleVariable)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(ChildGridNode) }));
				isValid = false;
			}

			// Each key or shown variable is matched by its effective variable name against leaf
			// SDTItem names directly under the root. Nested levels are not searched. The first
			// miss adds one error and returns false, so later variables are not reported.
			foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
			{
				if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
				{
					string variableName = varNode.GetEffectiveVariableName();
					bool found = false;
					foreach (IStructureItem item in sdt.SDTStructure.Root.Items)
					{
						if (item.IsLeafItem && item is SDTItem && string.Equals((item as SDTItem).Name, variableName))
						{
							found = true;
							break;
						}
					}
					if (!found)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.MultipleSelectionSDTMustMatchGridVariables, variableName), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}
				}
			}
			return isValid;
		}

		#endregion

		#region IGetCommands implementation

		// The three grid-creation commands are offered only on a node with no children, and
		// CommandGenerateDataSDT only once a grid child exists. A node holding only an
		// AttributesNode gets neither.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands ()
		{
			if (Children.Count == 0)
			{
				yield return new CommandAddGridFromTransaction();
				yield return new CommandAddGridFromDataProvider();
				yield return new CommandAddGridFromSDT();
			}
			if (GetChildByType<BaseGridNode>() != null)
			{
				yield return new CommandGenerateDataSDT();
			}
		}

		#endregion

		// Returns a new dictionary on each call, because callers change it (GetSelectedGrid clears
		// and refills it). Sorting is always off, and the drag and drop keys are added only when
		// AllowDragAndDrop is set.
		private Dictionary<string, object> GetPropertiesForSelectedGrid()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("Sortable", false);
			if (AllowDragAndDrop)
			{
				properties.Add("AllowDrag", true);
				properties.Add("AllowDrop", true);
			}
			return properties;
		}

		// Looks only at the first child. If that child is an AttributesNode this returns null even
		// when a grid follows, and validation then reports the grid as missing. The generators
		// below expect a grid as first child.
		private BaseGridNode ChildGridNode
		{
			get
			{
				return Children.Count > 0 ? Children[0] as BaseGridNode : null;
			}
		}

		#region IWebFormGenerator implementation
		
		// Writes a one-row table of three cells, matching GetRowsCells: the source grid, then the
		// Remove and Add images, then the XMLItems variable followed by the selected grid. Throws
		// when there is no grid child.
		public string GetWebForm(WebFormPart webFormPart)
		{
			if (GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder str = new StringBuilder();

				str.Append(WebForm.BeginTable(InternalName, string.Empty));
				str.Append("<TR>");
				str.Append("<TD valign=\"top\">");
				str.Append(ChildGridNode.GetWebForm(webFormPart));
				str.Append("</TD>");
				str.Append("<TD>");
                Dictionary<string,object> imageProperties = new Dictionary<string, object>();
                WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                // alt is set only for a non-empty tooltip, while the tooltip is still passed as
                // its own argument to WebForm.Image.
                if (!String.IsNullOrEmpty(settings.RemoveImageTooltip))
                {
                    imageProperties.Add("alt", settings.RemoveImageTooltip);
                }
                // The image's click raises the event named by the Remove method id, whose body
                // comes from GenerateRemoveMethod. The Add image below is wired the same way to
                // GenerateAddMethod.
                str.Append(WebForm.Image(string.Format("{0}_Remove", InternalName),
															"Image_Action",
															RemoveImage.EntityKey.ToString(),
															GetEventNameFromId("Remove"),
															settings.RemoveImageTooltip,
                                                            imageProperties));

                imageProperties = new Dictionary<string, object>();
                if (!String.IsNullOrEmpty(settings.AddImageToolTip))
                {
                    imageProperties.Add("alt", settings.AddImageToolTip);
                }
                str.Append(WebForm.Image(string.Format("{0}_Add", InternalName),
														"Image_Action",
														AddImage.EntityKey.ToString(),
														GetEventNameFromId("Add"),
														settings.AddImageToolTip,
                                                        imageProperties));
				str.Append("</TD>");
				str.Append("<TD valign=\"top\">");
				// XMLItems shares the cell with the selected grid. AppendInitializationCode hides
				// it at run time.
				str.Append(WebForm.Variable(GetVariableNameFromId("XMLItems")));
				str.Append(GetSelectedGrid(webFormPart));
				str.Append("</TD>");
				str.Append("</TR>");
				str.Append(WebForm.EndTable());
				return str.ToString();
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, Name));
			}
		}

		// The nesting must balance. It opens an optional scroll section, then the check-all table
		// when used, then the grid and the attributes section when present. It closes them in
		// reverse order, ending with the section opened at the start.
		private string GetSelectedGrid(WebFormPart webFormPart)
		{
			StringBuilder str = new StringBuilder();
			Dictionary<string, object> properties = GetPropertiesForSelectedGrid();
			Dictionary<string, object> sectionProperties = new Dictionary<string, object>();
			string sectionClass = string.Empty;

			// Example: with Scroll on, Width "300px" and Height empty, the section gets class
			// Section_Scroll and only a WIDTH entry. With Scroll off it gets an empty class and no
			// sizes.
			if (Scroll)
			{
				if (!String.IsNullOrEmpty(Width))
				{
					sectionProperties.Add("WIDTH", Width);
				}
				if (!String.IsNullOrEmpty(Height))
				{
					sectionProperties.Add("HEIGHT", Height);
				}
				sectionClass = "Section_Scroll";
			}
			str.Append(WebForm.BeginSection("", sectionClass, sectionProperties));

			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			// With the newer check-all, the grid sits in the second cell of a table whose first
			// cell holds the SelectedCheckAll box. The matching test after EndGrid closes that
			// table.
			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				str.Append(WebForm.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				str.Append(WebForm.BeginTableRow());
				str.Append(WebForm.BeginTableCell());
				str.Append(WebForm.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				str.Append(WebForm.EndTableCell());
				str.Append(WebForm.BeginTableCell());
			}

			str.Append(WebForm.BeginGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, 0, Jalnora.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.Uniform, null, null, properties));
			// The first column is the per-row check box that Remove, CheckAll and SelectedClick
			// read and write.
			str.Append(WebForm.GridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));
			// BeginGrid has already consumed the grid properties, so the same dictionary is
			// cleared and reused as the read-only column properties. Clearing it before that call
			// would drop Sortable and the drag and drop keys.
			properties.Clear();
			properties.Add("ColReadOnly", true);

			foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
			{
				if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
				{
					// Keys that are not shown are still added, with visibility from
					// ShouldShowInSelectedGrid, so that Remove can read each line's key values.
					str.Append(WebForm.GridVariable(varNode.SelectedVariableName, "Attribute_Grid", varNode.Description, varNode.ShouldShowInSelectedGrid(), null, properties));
				}
			}
			str.Append(WebForm.EndGrid());

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				str.Append(WebForm.EndTableCell());
				str.Append(WebForm.EndTableRow());
				str.Append(WebForm.EndTable());
			}

			// An attributes child is written inside its own section below the grid, still within
			// the scroll section.
			if (GetChildByType<AttributesNode>() != null)
			{
				str.Append(WebFormHelper.BeginSection());
				str.Append(GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				str.Append(WebFormHelper.EndSection());
			}
			str.Append(WebFormHelper.EndSection());

			return str.ToString();
		}
		#endregion

		#region IAbstractWebFormGenerator implementation
		
		// Responsive counterpart of GetWebForm. An outer responsive table sized by ResponsiveSizes
		// holds three cells: the source grid, a nested actions table with Remove above Add, and a
		// table holding XMLItems next to the selected grid. Throws when there is no grid child.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder str = new StringBuilder();
				WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				str.Append(WebLayoutHelper.BeginResponsiveTable(ResponsiveSizes, GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
				str.Append(WebLayoutHelper.BeginTableRow());
				str.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				str.Append(ChildGridNode.GetAbstractWebForm(webFormPart));
				str.Append(WebLayoutHelper.EndTableCell());
				str.Append(WebLayoutHelper.BeginTableCell());
				str.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
				str.Append(WebLayoutHelper.BeginTableRow());
				str.Append(WebLayoutHelper.BeginTableCell());

				Dictionary<string, object> properties = new Dictionary<string, object>();
				if (!String.IsNullOrEmpty(settings.RemoveImageTooltip))
				{
					properties.Add("alt", settings.RemoveImageTooltip);
					properties.Add("title", settings.RemoveImageTooltip);
				}
				// eventGX binds the image click to the named event. The tooltip goes to both alt
				// and title here, whereas the classic markup sets only alt.
				properties.Add("eventGX", GetEventNameFromId("Remove"));

				str.Append(WebLayoutHelper.Image(GetControlNameFromId("RemoveItem"),
															"LanviRaMultipleSelectionImage",
															RemoveImage.EntityKey.ToString(),
															properties));

				str.Append(WebLayoutHelper.EndTableCell());
				str.Append(WebLayoutHelper.EndTableRow());
				str.Append(WebLayoutHelper.BeginTableRow());
				str.Append(WebLayoutHelper.BeginTableCell());

				properties = new Dictionary<string, object>();
				if (!String.IsNullOrEmpty(settings.AddImageToolTip))
				{
					properties.Add("alt", settings.AddImageToolTip);
					properties.Add("title", settings.AddImageToolTip);
				}
				properties.Add("eventGX", GetEventNameFromId("Add"));

				str.Append(WebLayoutHelper.Image(GetControlNameFromId("AddItem"),
															"LanviRaMultipleSelectionImage",
															AddImage.EntityKey.ToString(),
															properties));
				str.Append(WebLayoutHelper.EndTableCell());
				str.Append(WebLayoutHelper.EndTableRow());
				str.Append(WebLayoutHelper.EndResponsiveTable());

				str.Append(WebLayoutHelper.EndTableCell());
				str.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));

				str.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));
				str.Append(WebLayoutHelper.BeginTableRow());
				str.Append(WebLayoutHelper.BeginTableCell());

				str.Append(WebLayoutHelper.Variable(GetVariableNameFromId("XMLItems")));

				str.Append(WebLayoutHelper.EndTableCell());
				str.Append(WebLayoutHelper.BeginTableCell());
				str.Append(GetAbstractSelectedGrid(webFormPart, settings));
				str.Append(WebLayoutHelper.EndTableCell());
				str.Append(WebLayoutHelper.EndTableRow());

				str.Append(WebLayoutHelper.EndTable());
				str.Append(WebLayoutHelper.EndTableCell());
				str.Append(WebLayoutHelper.EndTableRow());
				str.Append(WebLayoutHelper.EndResponsiveTable());

				return str.ToString();
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, Name));
			}
		}

		// Wraps the selected grid in a responsive container table, with the optional check-all
		// table around it. An optional attributes row is added below in its own responsive table.
		// The row and cell closes must mirror the opens in both branches.
		public string GetAbstractSelectedGrid(WebFormPart webFormPart, WebPanelDesignerSettings settings)
		{
			StringBuilder str = new StringBuilder();

			Dictionary<string, object> gridProperties = GetPropertiesForSelectedGrid();

			str.Append(WebLayout.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			str.Append(WebLayout.BeginTableRow());
			str.Append(WebLayout.BeginTableCell());

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				str.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				str.Append(WebLayoutHelper.BeginTableRow());
				str.Append(WebLayoutHelper.BeginTableCell());

				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties["labelPosition"] = "None";

				str.Append(WebLayoutHelper.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, properties));

				str.Append(WebLayoutHelper.EndTableCell());
				str.Append(WebLayoutHelper.BeginTableCell());
			}

			str.Append(WebLayoutHelper.BeginSimpleGrid(GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, gridProperties));

			Dictionary<string, object> checkProperties = new Dictionary<string, object>();
			checkProperties["ColumnClass"] = "LanviRaGridColumn";
			// The check-box column is given its own column class and CheckBoxInGrid class,
			// separate from the data columns.
			str.Append(WebLayout.SimpleGridVariable(GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, checkProperties));

			foreach (IGridVariableNode varNode in ChildGridNode.GridVariables)
			{
				// Uses the same filter as the classic markup: variables that are neither key nor
				// shown get no column.
				if (!varNode.IsSelectedKey() && !varNode.ShouldShowInSelectedGrid())
				{
					continue;
				}
				Dictionary<string, object> columnProperties = new Dictionary<string, object>();
				// A VariableNode starts from its own grid column properties. The four keys set
				// after it always override whatever those properties held.
				if (varNode is VariableNode)
				{
					columnProperties = (varNode as VariableNode).GetPropertiesForGridVariable();
				}
				columnProperties["ReturnOnClick"] = false;
				columnProperties["ColReadOnly"] = true;
				// The column class is built from the variable's per-size show flags. Visibility
				// here follows the variable's Visible flag rather than ShouldShowInSelectedGrid.
				columnProperties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, false, varNode.ShowInExtraSmall, varNode.ShowInSmall, varNode.ShowInMedium, varNode.ShowInLarge).ToArray());
				columnProperties["ColVisible"] = varNode.Visible;
				str.Append(WebLayout.SimpleGridVariable(varNode.SelectedVariableName, "Attribute_Grid", varNode.Description, null, columnProperties));
			}
			str.Append(WebLayout.EndSimpleGrid());

			if (ChildGridNode.ShouldGenerateNewCheckAll())
			{
				str.Append(WebLayoutHelper.EndTableCell());
				str.Append(WebLayoutHelper.EndTableRow());
				str.Append(WebLayoutHelper.EndTable());
			}
			str.Append(WebLayoutHelper.EndTableCell());
			str.Append(WebLayoutHelper.EndTableRow());

			// The attributes child, when present, gets an extra row holding a nested responsive
			// table. This keeps it inside the container table, which is closed last.
			if (GetChildByType<AttributesNode>() != null)
			{
				str.Append(WebLayoutHelper.BeginTableRow());
				str.Append(WebLayoutHelper.BeginTableCell());
				str.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTable"), null));
				str.Append(WebLayoutHelper.BeginTableRow());
				str.Append(WebLayoutHelper.BeginTableCell());
				str.Append(GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart));
				str.Append(WebLayoutHelper.EndTableCell());
				str.Append(WebLayoutHelper.EndTableRow());
				str.Append(WebLayoutHelper.EndResponsiveTable());
				str.Append(WebLayoutHelper.EndTableCell());
				str.Append(WebLayoutHelper.EndTableRow());
			}
			str.Append(WebLayoutHelper.EndResponsiveTable());

			return str.ToString();
		}

		#endregion

		#region IMethodsGenerator implementation
		
		// Serves two method ids. Both user subroutines start out holding only a comment line. The
		// Add, Remove and Drop bodies call them after changing Items.
		[BaseDesignerNodeMethodImplementer("U_RemoveMultipleSelection")]
		[BaseDesignerNodeMethodImplementer("U_AddMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			StringBuilder str = new StringBuilder();
			str.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
			return str.ToString();
		}

		// Returns null, so no body is generated, when drag and drop is off. Otherwise the drop
		// body rebuilds Items from XMLItems and runs IsInCollection. It appends a new item only if
		// no existing item has the same keys, so dropping the same row twice adds it once.
		[BaseDesignerNodeMethodImplementer("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			if (this.AllowDragAndDrop)
			{
				bool generateContainerClassesRefresh = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
				StringBuilder str = new StringBuilder();
				str.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
				str.AppendLine("Do " + this.GetEventNameFromId("IsInCollection"));
				str.AppendLine("If not &" + this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection"));
				str.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");
				foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
				{
					if (varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey())
					{
						// Each field is filled from the event parameter of the same InternalName.
						// GetMethodParameters declares exactly this set, in the same order.
						str.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + varNode.InternalName + "= &" + varNode.InternalName);
					}
				}
				str.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
				str.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");
				str.AppendLine("EndIf");
				// The source grid's ItemSelected is cleared whether or not an item was added,
				// before the user's add subroutine runs.
				str.AppendLine("&" + this.ChildGridNode.GetVariableNameFromId("ItemSelected") + " = false");
				str.AppendLine("Do " + this.GetEventNameFromId("U_AddMultipleSelection"));

				// With the newer row selection, the child grid appends its own remove-item code to
				// this body.
				if (ChildGridNode.ShouldGenerateNewRowSelection())
				{
					this.ChildGridNode.GenerateRemoveItemSubroutine(str);
				}
				// HasSmoothUX on the root decides whether both grids are refreshed explicitly at
				// the end. Remove and Add follow the same rule.
				if (generateContainerClassesRefresh)
				{
					str.AppendLine(this.ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
					str.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
				}

				return str.ToString();
			}
			return null;
		}
		
		// The private subroutine that SelectedGridLoad calls for each rebuilt row starts empty. It
		// is where extra columns of a row can be filled.
		[BaseDesignerNodeMethodImplementer("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
			return string.Empty;
		}
		
		// Has two run-time modes, chosen by the Reload flag. When it is False, the existing lines
		// are loaded again unchanged. When it is True, the grid is rebuilt from Items. Trace with
		// three items: LoadCount becomes 1, 2, 3, each time copying that item's fields into the
		// row variables and loading a row. It then becomes 4, exceeds Count and exits.
		[BaseDesignerNodeMethodImplementer("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder str = new StringBuilder();
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				str.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");
			}
			// AppendInitializationCode sets the flag to True. Nothing shown here sets it back to
			// False.
			str.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_Reload") + " = False");
			str.AppendLine("For Each line In " + this.GetControlNameFromId("GridSelectedItems"));
			str.AppendLine("Load");
			str.AppendLine("EndFor");
			str.AppendLine("Else");
			str.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");
			str.AppendLine("Do While True");
            str.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " += 1");
			str.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " > &" + this.GetVariableNameFromId("Items") + ".Count");
            str.AppendLine("exit");
            str.AppendLine("EndIf");
			// Under the newer check-all, each rebuilt row starts unchecked, and the header box was
			// reset to False at the top.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				str.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = False");
			}
			foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
			{
				if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
				{
					// Items is indexed by LoadCount from 1 to Count, and each row variable is the
					// selected name of the variable, while the item field is its InternalName.
					str.AppendLine("&" + varNode.SelectedVariableName + " = &" + this.GetVariableNameFromId("Items") + ".Item(&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + ")." + varNode.InternalName);
				}
			}
			str.AppendLine("Do " + this.GetEventNameFromId("LoadOtherColumns"));
			str.AppendLine("Load");
			str.AppendLine("EndDo");
			str.AppendLine("EndIf");
			return str.ToString();
		}

		// Generates a loop over Items. It sets the root element's InCollection flag to True and
		// exits on the first item whose key fields equal the current key variables. With keys A
		// and B the test reads "If &A = &<Item>.A and &B = &<Item>.B", using each key's effective
		// variable name on the left. The Drop body reads the flag right after calling this
		// subroutine.
		[BaseDesignerNodeMethodImplementer("IsInCollection")]
		public string GenerateIsInColletionMethod()
		{
			StringBuilder str = new StringBuilder();

			str.AppendLine("&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection") + " = False");
			str.AppendLine("For &" + this.GetVariableNameFromId("Item") + " in &" + this.GetVariableNameFromId("Items"));
			IEnumerable<string> VarsQry = this.ChildGridNode.GridVariables.Where(v => v.IsSelectedKey()).Select(varNode => "&" + varNode.GetEffectiveVariableName() + " = &" + this.GetVariableNameFromId("Item") + "." + varNode.InternalName);
			str.AppendLine("If " + String.Join(" and ", VarsQry.ToArray()));
			str.AppendLine();
			str.AppendLine("&" + this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection") + " = True");
			str.AppendLine("exit");
			str.AppendLine("EndIf");
			str.AppendLine("EndFor");

			return str.ToString();
		}

		// For every checked line of the selected grid, finds the item whose keys equal that line's
		// selected-key variables and removes it by position. Afterwards the row check is cleared,
		// Items is written back to XMLItems and the user remove subroutine runs.
		[BaseDesignerNodeMethodImplementer("Remove")]
		public string GenerateRemoveMethod()
		{
			bool generateContainerClassesRefresh = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder str = new StringBuilder();

			str.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
			str.AppendLine("For Each line in " + this.GetControlNameFromId("GridSelectedItems"));
			str.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = True");
			// LoadCount is reused to hold the position. It is reset to 0 before each search and
			// stays 0 when no item matches, so the Remove call is skipped for that line.
			str.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = 0");
			str.AppendLine("For &" + this.GetVariableNameFromId("Item") + " in &" + this.GetVariableNameFromId("Items"));
			IEnumerable<string> VarsQry = this.ChildGridNode.GridVariables.Where(v => v.IsSelectedKey()).Select(varNode => "&" + varNode.SelectedVariableName + " = &" + this.GetVariableNameFromId("Item") + "." + varNode.InternalName);
			str.AppendLine("If " + String.Join(" and ", VarsQry.ToArray()));
			// The loop exits on the first match, so if two items shared the same keys, only the
			// first would be removed for a line.
			str.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " = &" + this.GetVariableNameFromId("Items") + ".IndexOf(&" + this.GetVariableNameFromId("Item") + ")");
			str.AppendLine("exit");
			str.AppendLine("EndIf");
			str.AppendLine("EndFor");
			str.AppendLine("If &" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + " <> 0");
			str.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Remove(&" + this.GetVariableNameFromId("SelectedGrid_LoadCount") + ")");
			str.AppendLine("EndIf");
			str.AppendLine("EndIf");
			str.AppendLine("EndFor");
			str.AppendLine("&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = false");
			str.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");
			str.AppendLine("Do " + this.GetEventNameFromId("U_RemoveMultipleSelection"));

			if (generateContainerClassesRefresh)
			{
				str.AppendLine(this.ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
				str.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
			}
			return str.ToString();
		}
		
		// Copies each selected row of the source grid into Items by walking the child grid's
		// multirow iterator. It resets the iterator, fetches once before the loop and again at the
		// end of each pass, and loops while MultiRowHasNext is True. Unlike Drop, no
		// IsInCollection test is made here.
		[BaseDesignerNodeMethodImplementer("Add")]
		public string GenerateAddMethod()
		{
			bool generateContainerClassesRefresh = (FormDesignerPart.RootElement as WebFormNode).HasSmoothUX();
			StringBuilder str = new StringBuilder();
			str.AppendLine("&" + this.GetVariableNameFromId("Items") + ".FromXml(&" + this.GetVariableNameFromId("XMLItems") + ")");
			if (ChildGridNode.ShouldGenerateNewRowSelection())
			{
				WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				// With the newer row selection, the configured AddActionRowSelectionScope code is
				// written before the loop, and the matching clear-selection code after it.
				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(str, ChildGridNode, settings.AddActionRowSelectionScope);
				str.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				str.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				str.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				str.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");
				foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
				{
					// On this path a field is copied only when its variable also generates a
					// row-selection variable, and the value is read from that variable.
					if ((varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey()) && varNode.GenerateRowSelectionVariable)
					{
						str.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + varNode.InternalName + " = &" + varNode.GridRowSelectionVariableName);
					}
				}
				str.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
				str.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				str.AppendLine("EndDo");
				BaseStandaloneAction.AppendMainClearSelectedItems(str, ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				// On the older path each field is read from the effective grid variable, and
				// ItemSelected is cleared after the loop.
				str.AppendLine("Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				str.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				str.AppendLine("Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True");
				str.AppendLine("&" + this.GetVariableNameFromId("Item") + " = new()");
				foreach (IGridVariableNode varNode in this.ChildGridNode.GridVariables)
				{
					if (varNode.ShouldShowInSelectedGrid() || varNode.IsSelectedKey())
					{
						str.AppendLine("&" + this.GetVariableNameFromId("Item") + "." + varNode.InternalName + " = &" + varNode.GetEffectiveVariableName());
					}
				}
				str.AppendLine("&" + this.GetVariableNameFromId("Items") + ".Add(&" + this.GetVariableNameFromId("Item") + ")");
				str.AppendLine("Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				str.AppendLine("EndDo");
				str.AppendLine("&" + ChildGridNode.GetVariableNameFromId("ItemSelected") + " = False");
			}

			// XMLItems is written both before and after the user add subroutine. The stored XML
			// therefore holds any change that subroutine makes to Items.
			str.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");
			str.AppendLine("Do " + this.GetEventNameFromId("U_AddMultipleSelection"));
			str.AppendLine("&" + this.GetVariableNameFromId("XMLItems") + " = &" + this.GetVariableNameFromId("Items") + ".ToXml()");
			if (generateContainerClassesRefresh)
			{
				str.AppendLine(ChildGridNode.GetControlNameFromId("Grid") + ".Refresh()");
				str.AppendLine(this.GetControlNameFromId("GridSelectedItems") + ".Refresh()");
			}
			return str.ToString();
		}
		
		// Copies the SelectedCheckAll value into every line's check box, assigning only where the
		// two differ. Returns null under the older check-all, so no body is generated.
		[BaseDesignerNodeMethodImplementer("CheckAll")]
		public string GenerateSelectedCheckAllClick()
		{
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder str = new StringBuilder();
				str.AppendLine("For Each Line in " + this.GetControlNameFromId("GridSelectedItems"));
				str.AppendLine("If &" + this.GetVariableNameFromId("SelectedCheckAll") + " <> &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				str.AppendLine("&" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = &" + this.GetVariableNameFromId("SelectedCheckAll") + " ");
				str.AppendLine("EndIf");
				str.AppendLine("EndFor");
				return str.ToString();
			}
			return null;
		}
		
		// Recomputes the header box after a row box is clicked. It starts True and turns False on
		// any unchecked line, so it ends True only when every line is checked, or when the grid is
		// empty. Returns null under the older check-all.
		[BaseDesignerNodeMethodImplementer("SelectedClick")]
		public string GenerateSelectedClick()
		{
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder str = new StringBuilder();
				str.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = True");
				str.AppendLine("For Each Line in " + this.GetControlNameFromId("GridSelectedItems"));
				str.AppendLine("If not &" + this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				str.AppendLine("&" + this.GetVariableNameFromId("SelectedCheckAll") + " = False");
				str.AppendLine("EndIf");
				str.AppendLine("EndFor");
				return str.ToString();
			}
			return null;
		}

		// Only SelectedGridDrop gets parameters, and only when drag and drop is on. For key or
		// shown variables A and B, in grid order, the list is "&A, &B", which are the names the
		// drop body reads.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			if(!AllowDragAndDrop)
				return null;
			if(method.InternalId == "SelectedGridDrop")
				return string.Join(", ", ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid() || v.IsSelectedKey()).Select(v => "&" + v.InternalName));
			return null;
		}
		
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		#endregion

		// Adds initialization lines for the node. They rebuild Items from XMLItems, and set Reload
		// to True so that SelectedGridLoad rebuilds rows from Items. They also hide the XMLItems
		// variable that both markups place on the form.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendDeprecatedSelectedGridCheckallCode(sb);
			sb.AppendLine();
			sb.AppendLine("&" + GetVariableNameFromId("Items") + ".FromXml(&" + GetVariableNameFromId("XMLItems") + ")");
			sb.AppendLine("&" + GetVariableNameFromId("SelectedGrid_Reload") + " = True");
			sb.AppendLine("&" + GetVariableNameFromId("XMLItems") + ".Visible = False");
		}
		// Writes lines only when the root is a WebFormNode that asks for the deprecated multirow
		// logic. The row check column's title is then set to raw HTML for a check box whose click
		// calls checkallgrid with this variable's name.
		public void AppendDeprecatedSelectedGridCheckallCode(StringBuilder sb)
		{
			if (FormDesignerPart.RootElement as WebFormNode != null && (FormDesignerPart.RootElement as WebFormNode).ShouldGenerateDeprecatedMultirowLogic())
			{
				string variableName = GetVariableNameFromId("SelectedGrid_MultiRowItemSelected");
				sb.AppendLine("&" + variableName + ".TitleFormat = 1");
				sb.AppendLine("&" + variableName + ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'" + variableName + "'\" +  !');\" class=\"\" >'");
			}
		}

		#region IVariablesGenerator implementation
		// Declares the variables listed in the VariableDef attributes and yields nothing for a
		// null part. Throws if the SDT is missing or its root is not a collection, since Items is
		// typed on the whole SDT and Item on its level named <SDT name>Item.
		public IEnumerable<FormVariable> GetVariables (VariablesPart varPart)
		{
			if (varPart != null)
			{
				Variable var;
				Jalnora.Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(varPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
				if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
				{
					throw new WebPanelDesignerException(LanviRa.Resources.Messages.MultipleSelectionSDTMustBeCollection);
				}
				var = new Variable(varPart);
				CommonHelpers.DefineVariableOnSDTOrBC(var, sdt);
				yield return new FormVariable(var, "Items");

				var = new Variable(varPart);
				CommonHelpers.DefineVariableOnSDTOrBCLevel(var, sdt, sdt.Name + "Item");
				yield return new FormVariable(var, "Item");

				// XMLItems is a plain VARCHAR, because it only carries the serialized collection
				// between the events above.
				yield return new FormVariable(new Variable(varPart) { Type = eDBType.VARCHAR }, "XMLItems");

				var = new Variable(varPart) { Type = eDBType.Boolean };
                yield return new FormVariable(var, "SelectedGrid_Reload");

				var = new Variable(varPart) { Type = eDBType.Boolean };
				yield return new FormVariable(var, "SelectedGrid_MultiRowItemSelected");

				var = new Variable(varPart) { Type = eDBType.INT };
				yield return new FormVariable(var, "SelectedGrid_LoadCount");

				// SelectedCheckAll is declared only under the newer check-all, the same condition
				// the markup and the CheckAll and SelectedClick bodies test.
				if (this.ChildGridNode.ShouldGenerateNewCheckAll())
				{
					var = new Variable(varPart) { Type = eDBType.Boolean };
					yield return new FormVariable(var, "SelectedCheckAll");
				}
			}
		}
		#endregion

		#region IGetRowsCells implementation
		// Names the three cells of the single layout row, in the order both markups write them.
		public string[][] GetRowsCells()
		{
			return new string[][] { new string[] { "Original Grid", "Selector Buttons", "Selected Grid" } };
		}
		#endregion

		public override int GetHelpPageId ()
		{
			return 19930;
		}
	}
}
