/*
 * Defines a web panel designer node that pairs a source grid with a second "selected items" grid,
 * so the end user can move rows across with Add and Remove image buttons or by drag and drop. The
 * node renders its form either as a classic HTML table (GetWebForm) or as a responsive layout
 * (GetAbstractWebForm), and it emits the event and subroutine code that maintains the selection.
 * That generated code keeps the selected rows in an SDT collection variable. The collection is
 * written to a hidden long-text variable with ToXml after each change and read back with FromXml
 * at the start of each event, so the selection survives round trips. The child grid's columns
 * marked as selected key or as shown in the selected grid decide the selected grid's columns, the
 * SDT fields that are copied, the key comparisons and what validation checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Diagnostics;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects.WebControls;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers.Structure;
using Artech.Genexus.Common.Helpers.Grid;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties.HTMLSFL;

using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

using Artech.Architecture.UI.Framework.Services;

using Artech.Common.Properties;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Encoding;
using Artech.Common.Helpers;
using Artech.Common.Exceptions;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.IO;
using Artech.Genexus.Common.Interfaces;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Objects.References;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Artech.Architecture.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	
	// Each VariableDef, ControlDef and MethodDef maps an internal id used by the code below to a
	// generated name pattern in which {InternalName} is replaced by this node's internal name. For
	// a node named Products, the id "Items" becomes variable ProductsItems, "XMLItems" becomes
	// XMLItems_Products and "GridSelectedItems" becomes SelectedGrid_Products. The
	// GetVariableNameFromId, GetControlNameFromId and GetEventNameFromId calls always go through
	// these ids, so renaming an id here means renaming every lookup that uses it.
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectedGrid_Reload", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "Reload_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Items", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "{InternalName}Items", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectedGrid_LoadCount", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "SelectedGridLoadCount_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectedGrid_MultiRowItemSelected", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "SelectedGridMultiRowItemSelected_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectedCheckAll", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "SelectedCheckAll_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("U_RemoveMultipleSelection", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.SubRoutine, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Private, "'U_RemoveMultipleSelection({InternalName})'", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("U_AddMultipleSelection", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.SubRoutine, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Private, "'U_AddMultipleSelection({InternalName})'", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("LoadOtherColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.SubRoutine, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Private, "'U_LoadSelectedGridRowVars({InternalName})'", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("SelectedGridDrop", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Public, "SelectedGrid_{InternalName}.Drop", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, ChildrenOrdered = false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("SelectedItemsResponsiveTableContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.ResponsiveContainer, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "SelectedItemsResponsiveTableContainer_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("MainMultipleSelectionResponsiveTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.ResponsiveContainer, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "MainMultipleSelectionResponsiveTable_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("MultipleSelectionActionsContainerResponsiveTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.ResponsiveContainer, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("SelectedItemsResponsiveTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.ResponsiveContainer, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "SelectedItemsResponsiveTable_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("Remove", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Public, "'Remove({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("CheckAll", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Public, "&SelectedCheckAll_{InternalName}.Click", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("SelectedItemsMainTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.ResponsiveContainer, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "SelectedUItemsMainTable_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("Add", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Public, "'Add({InternalName})'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("IsInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.SubRoutine, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Public, "'IsInCollection({InternalName})'", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("SelectedGridLoad", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Public, "SelectedGrid_{InternalName}.Load", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute("SelectedClick", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Public, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("RemoveItem", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Image, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "{InternalName}_Add", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("AddItem", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Image, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "{InternalName}_Remove", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("XMLItems", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "XMLItems_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("TableGridContainerMultipleSelection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.ResponsiveContainer, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "TableGridContainerMultipleSelection_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Item", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "{InternalName}Item", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("GridSelectedItems", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Image, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "SelectedGrid_{InternalName}", false)]
	public class MultipleSelectionNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IGetRowsCells
	{
		
		// The SDT that types the selected items collection. GetVariables throws and
		// InternalValidateData reports an error unless its root is a collection. Its root-level
		// leaf items must also be named after every key or shown grid variable.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute(NotNull=true)]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettingsAttribute(typeof(Jalnora.Genexus.Common.Objects.SDT), AllowNone=false, AllowMissingObject=false)]
		public Jalnora.Architecture.Common.Objects.KBObjectReference SDT
		{
			get
			{
				return ((Jalnora.Architecture.Common.Objects.KBObjectReference)(base.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("SDT")));
			}
			set
			{
				base.SetPropertyValue("SDT", value);
			}
		}

		// Whether the classic selected grid is wrapped in a scrolling section; IsVisibleProperty
		// hides it when the web form uses the SmoothUX generator.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute()]
		[System.ComponentModel.DefaultValueAttribute(false)]
		[System.ComponentModel.CategoryAttribute("Appearance")]
		public bool Scroll
		{
			get
			{
				return ((bool)(base.GetPropertyValue<bool>("Scroll")));
			}
			set
			{
				base.SetPropertyValue("Scroll", value);
			}
		}
		
		// Section height, written only when Scroll is on and the value is not empty;
		// MeasureValidResolver checks the value when it is entered.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolverAttribute("Scroll")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute(ValidResolverType=typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.CategoryAttribute("Appearance")]
		public string Height
		{
			get
			{
				return ((string)(base.GetPropertyValue<string>("Height")));
			}
			set
			{
				base.SetPropertyValue("Height", value);
			}
		}
		
		// Section width, with the same rules as Height: it is used only when Scroll is on and the
		// value is not empty.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolverAttribute("Scroll")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute(ValidResolverType=typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.CategoryAttribute("Appearance")]
		public string Width
		{
			get
			{
				return ((string)(base.GetPropertyValue<string>("Width")));
			}
			set
			{
				base.SetPropertyValue("Width", value);
			}
		}

		// CSS class of the selected grid. The getter reads the value through
		// BaseDesignerNode.GetClassType rather than GetPropertyValue, and both renderers pass it
		// to the grid as Theme.ToString().
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute()]
		[System.ComponentModel.DescriptionAttribute("Selected Grid Class")]
		[System.ComponentModel.DefaultValueAttribute("Grid_WorkWith")]
		[System.ComponentModel.CategoryAttribute("Appearance")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
		{
			get
			{
				return ((Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode.GetClassType(this, "Theme")));
			}
			set
			{
				base.SetPropertyValue("Theme", value);
			}
		}
		
		// Image for the Add button. Its default comes from the designer settings through
		// GetDefaultValue, and both renderers use its EntityKey as the image source.
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettingsAttribute(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolverAttribute("")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute(NotNull=true)]
		public Jalnora.Architecture.Common.Objects.KBObjectReference AddImage
		{
			get
			{
				return ((Jalnora.Architecture.Common.Objects.KBObjectReference)(base.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("AddImage")));
			}
			set
			{
				base.SetPropertyValue("AddImage", value);
			}
		}

		// Image for the Remove button; its default is also taken from the designer settings in
		// GetDefaultValue.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolverAttribute("")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute(NotNull=true)]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettingsAttribute(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public Jalnora.Architecture.Common.Objects.KBObjectReference RemoveImage
		{
			get
			{
				return ((Jalnora.Architecture.Common.Objects.KBObjectReference)(base.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("RemoveImage")));
			}
			set
			{
				base.SetPropertyValue("RemoveImage", value);
			}
		}
		
		// Turns on drag and drop into the selected grid. It adds the AllowDrag and AllowDrop grid
		// properties, makes the Drop event get a body and parameters, and has its default read
		// from the settings.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolverAttribute("")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute()]
		public bool AllowDragAndDrop
		{
			get
			{
				return ((bool)(base.GetPropertyValue<bool>("AllowDragAndDrop")));
			}
			set
			{
				base.SetPropertyValue("AllowDragAndDrop", value);
			}
		}

		// Column layout of the main responsive table. It is only visible under SmoothUX, and its
		// default is the fixed JSON layout parsed in GetDefaultValue.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute()]
		public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
		{
			get
			{
				return ((Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes)(base.GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes")));
			}
			set
			{
				base.SetPropertyValue("ResponsiveSizes", value);
			}
		}
		
		// Answers the designer's visibility query for each property that carries a visible
		// resolver. Scroll is read from the property bag, so the answer follows the value being
		// edited, while the generator type is read from the root WebFormNode. Example: with Scroll
		// true and a non-SmoothUX form, Height and Width are shown and ResponsiveSizes is hidden.
		// Any other property name throws WebPanelDesignerException.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (string.Equals(propertyName, "Scroll"))
			{
				return ((this.FormDesignerPart as ObjectDesigner.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.SmoothUX;
			}
			// Height and Width give the same answer: hidden whenever Scroll is off, and otherwise
			// hidden only under SmoothUX.
			if (string.Equals(propertyName, "Height"))
			{
				if (propertyBag.GetPropertyValue<bool>("Scroll"))
				{
					return ((this.FormDesignerPart as ObjectDesigner.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.SmoothUX;
				}
				{
					return false;
				}
			}
			else
			{
				if (string.Equals(propertyName, "Width"))
				{
					if (propertyBag.GetPropertyValue<bool>("Scroll"))
					{
						return ((this.FormDesignerPart as ObjectDesigner.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.SmoothUX;
					}
					{
						return false;
					}
				}
				else
				{
					if (string.Equals(propertyName, "ResponsiveSizes"))
					{
						return ((this.FormDesignerPart as ObjectDesigner.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.SmoothUX;
					}
					else
					{
						throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
					}
				}
			}
		}

		// Supplies defaults for the properties that carry a default value resolver. The two images
		// and AllowDragAndDrop are copied from the WebPanelDesignerSettings of the form designer
		// part, and ResponsiveSizes is parsed from a fixed JSON literal. The method returns true
		// for each of these four names; any other name throws instead of returning false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (string.Equals(propertyName, "RemoveImage"))
			{
				Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settings = (this.FormDesignerPart as ObjectDesigner.FormDesignerPart).GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
				value = settings.RemoveImage;
				return true;
			}
			else
			{
				if (string.Equals(propertyName, "AddImage"))
				{
					Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settings = (this.FormDesignerPart as ObjectDesigner.FormDesignerPart).GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
					value = settings.AddImage;
					return true;
				}
				else
				{
					if (string.Equals(propertyName, "AllowDragAndDrop"))
					{
						Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settings = (this.FormDesignerPart as ObjectDesigner.FormDesignerPart).GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
						value = settings.AllowDragAndDrop;
						return true;
					}
					else
					{
						if (string.Equals(propertyName, "ResponsiveSizes"))
						{
							// The literal gives one small-scale row and one large-scale row, each
							// with two cells. ResponsiveSizesConverter turns it into the
							// ResponsiveSizes value used by BeginResponsiveTable.
							ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
							value = converter.ConvertFrom("[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]");
							return true;
						}
						else
						{
							throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
						}
					}
				}
			}
		}
		
		#region Override and Unoverride methods
		// Each kind of child may appear once. The three grid types are offered only while no
		// BaseGridNode child exists, and AttributesNode only while none has been added.
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			if (this.GetChildByType<BaseGridNode>() == null)
			{
				yield return typeof(GridNode);
				yield return typeof(LayoutGridNode);
				yield return typeof(FreeStyleGridNode);
			}
			if (this.GetChildByType<AttributesNode>() == null)
			{
				yield return typeof(AttributesNode);
			}
		}
		
		// The commands that create a grid are offered only when the node has no children at all,
		// so an AttributesNode added first hides them. Generating the data SDT needs an existing
		// grid child.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (this.Children.Count == 0)
			{
				yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddGridFromTransaction();
				yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddGridFromDataProvider();
				yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandAddGridFromSDT();
			}
			if (this.GetChildByType<BaseGridNode>() != null)
			{
				yield return new Jalnora.SELDAZO.WebPanelBuilderGen.Commands.CommandGenerateDataSDT();
			}
		}

		#endregion
		
		// Builds a new dictionary on each call, so callers may add to it or clear it. Sorting is
		// always off; AllowDrag and AllowDrop are added only when drag and drop is enabled.
		private Dictionary<string, object> GetPropertiesForSelectedGrid()
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add("Sortable", false);
			if (this.AllowDragAndDrop)
			{
				parameters.Add("AllowDrag", true);
				parameters.Add("AllowDrop", true);
			}
			return parameters;
		}

		private BaseGridNode ChildGridNode
		{
			get
			{
				// This takes the grid child, whatever its position. It is null when there is no
				// grid child.
				return this.GetChildByType<BaseGridNode>();
			}
		}
		
		#region IWebFormGenerator Members
		// Classic layout: one table row with three cells, matching GetRowsCells. The cells hold
		// the source grid, then the Remove and Add images, then the hidden XMLItems variable
		// followed by the selected grid. Without a grid child it throws instead of rendering.
		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(WebForm.BeginTable(this.InternalName, string.Empty));
				sb.Append("<TR>");
				sb.Append("<TD valign=\"top\">");
				sb.Append(ChildGridNode.GetWebForm(webFormPart));
				sb.Append("</TD>");
				sb.Append("<TD>");
				// The tooltip is passed as the tooltip argument and, when it is not empty, also as
				// the alt attribute; Remove is written above Add.
				Dictionary<string, object> parameters = new Dictionary<string, object>();
				Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settings =(this.FormDesignerPart as ObjectDesigner.FormDesignerPart).GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
				{
					parameters.Add("alt", settings.RemoveImageTooltip);
				}
				sb.Append(WebForm.Image(string.Format("{0}_Remove", ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)(this)).InternalName), "Image_Action", this.RemoveImage.EntityKey.ToString(), this.GetEventNameFromId("Remove"), settings.RemoveImageTooltip,parameters));
				// A fresh dictionary is created so that the Remove image's alt value does not
				// carry over to the Add image.
				parameters = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
				{
					parameters.Add("alt", settings.AddImageToolTip);
				}
				sb.Append(WebForm.Image(string.Format("{0}_Add", ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)(this)).InternalName), "Image_Action", this.AddImage.EntityKey.ToString(), this.GetEventNameFromId("Add"), settings.AddImageToolTip,parameters));
				sb.Append("</TD>");
				sb.Append("<TD valign=\"top\">");
				// XMLItems is placed on the form so the serialized collection travels with the
				// page; AppendInitializationCode hides it at run time.
				sb.Append(WebForm.Variable((string)(this.GetVariableNameFromId("XMLItems"))));
				sb.Append(GetSelectedGrid(webFormPart));
				sb.Append("</TD>");
				sb.Append("</TR>");
				sb.Append(WebForm.EndTable());
				return sb.ToString();
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
			}
		}
		
		// Renders the classic selected grid inside a section. When Scroll is on, the section gets
		// the Section_Scroll class and the width and height that are set. Example: Scroll on,
		// Width "300px", Height empty gives only WIDTH=300px.
		string GetSelectedGrid(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> parameters = GetPropertiesForSelectedGrid();
			
			Dictionary<string, object> sectionParameters = new Dictionary<string, object>();
			string divClass = string.Empty;

			if (Scroll)
			{
				if (!String.IsNullOrEmpty(Width))
				{
					sectionParameters.Add("WIDTH", Width);
				}
				if (!String.IsNullOrEmpty(Height))
				{
					sectionParameters.Add("HEIGHT", Height);
				}
				divClass = "Section_Scroll";
			}
			sb.Append(WebForm.BeginSection(string.Empty, divClass, sectionParameters));
			Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settings =(this.FormDesignerPart as ObjectDesigner.FormDesignerPart).GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
			// With the new check-all style, the grid is placed in the second cell of a table whose
			// first cell holds the SelectedCheckAll checkbox. The table is closed after EndGrid
			// under the same test.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebForm.BeginTable(((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)(this)).GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebForm.BeginTableRow());
				sb.Append(WebForm.BeginTableCell());
				sb.Append(WebForm.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass));
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.BeginTableCell());
			}

			sb.Append(WebForm.BeginGrid(((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)(this)).GetControlNameFromId("GridSelectedItems"), Theme.ToString(), string.Empty, string.Empty, 0, Jalnora.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.Report, null, null, parameters));
			// The first column is the row's selection checkbox, which Remove, CheckAll and
			// SelectedClick read.
			sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), null, ""));
			// The grid start has already been appended, so clearing the dictionary here only
			// changes what the data columns get: read-only.
			parameters.Clear();
			parameters.Add("ColReadOnly", true);

			// Key-only columns are still added so Remove can match rows by key, but
			// ShouldShowInSelectedGrid is passed as the visibility flag, which hides them.
			foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
			{
				if (node.IsSelectedKey() || node.ShouldShowInSelectedGrid())
				{
					sb.Append(WebForm.GridVariable(node.SelectedVariableName, "Attribute_Grid", node.Description, node.ShouldShowInSelectedGrid(), null, parameters));
				}
			}
			
			sb.Append(WebForm.EndGrid());
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebForm.EndTableCell());
				sb.Append(WebForm.EndTableRow());
				sb.Append(WebForm.EndTable());
			}

			// An optional AttributesNode child is rendered in its own section below the selected
			// grid.
			if (this.GetChildByType<AttributesNode>() != null)
			{
				sb.Append(WebFormHelper.BeginSection());
				sb.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
				sb.Append(WebFormHelper.EndSection());
			}

			sb.Append(WebFormHelper.EndSection());
			return sb.ToString();
		}
		#endregion
		
		#region IAbstractWebFormGenerator Members
		// Responsive layout with the same three parts as GetWebForm: the source grid cell, a
		// nested table holding the Remove then Add images, and a table holding XMLItems beside the
		// selected grid. Here the tooltip also becomes a title, and the event name is passed as
		// eventGX instead of as an argument. Without a grid child it throws.
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			if (this.GetChildByType<BaseGridNode>() != null)
			{
				StringBuilder sb = new StringBuilder();
				Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settings = (this.FormDesignerPart as ObjectDesigner.FormDesignerPart).GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();

				sb.Append(WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, this.GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				sb.Append(ChildGridNode.GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell());

				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				
				Dictionary<string, object> parameters = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.RemoveImageTooltip))
				{
					parameters.Add("alt", settings.RemoveImageTooltip);
					parameters.Add("title", settings.RemoveImageTooltip);
				}
				parameters.Add("eventGX", this.GetEventNameFromId("Remove"));
				// The control name comes from the id RemoveItem, and its pattern is defined in the
				// class attributes.
				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", this.RemoveImage.EntityKey.ToString(), parameters));
				
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				parameters = new Dictionary<string, object>();
				if (!string.IsNullOrEmpty(settings.AddImageToolTip))
				{
					parameters.Add("alt", settings.AddImageToolTip);
					parameters.Add("title", settings.AddImageToolTip);
				}
				parameters.Add("eventGX", this.GetEventNameFromId("Add"));
				sb.Append(WebLayoutHelper.Image(this.GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", this.AddImage.EntityKey.ToString(), parameters));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndResponsiveTable());

				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
				// XMLItems and the selected grid sit side by side in one full-width row.
				sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("SelectedItemsMainTable"), "LanviRaTable_FullWidth"));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.Variable((this.GetVariableNameFromId("XMLItems"))));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(this.GetAbstractSelectedGrid(webFormPart, settings));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());

				sb.Append(WebLayoutHelper.EndResponsiveTable());
				return sb.ToString();
			}
			else
			{
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.MultipleSelectionErrorChildGridNotFound, this.Name));
			}
		}

		// Responsive counterpart of GetSelectedGrid. The outer responsive table gets a second row
		// only when an AttributesNode child exists, and the check-all wrapper follows the same
		// ShouldGenerateNewCheckAll test as the classic form.
		public string GetAbstractSelectedGrid(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings settings)
		{
			StringBuilder sb = new StringBuilder();
			
			Dictionary<string, object> parameters;

			parameters = GetPropertiesForSelectedGrid();

			sb.Append(WebLayout.BeginResponsiveTable(null, this.GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
			sb.Append(WebLayout.BeginTableRow());
			sb.Append(WebLayout.BeginTableCell());
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
                Dictionary<string, object> parametersWebLayout = new Dictionary<string, object>();
                // labelPosition None keeps a caption from being drawn beside the check-all
                // checkbox.
                parametersWebLayout["labelPosition"] = "None";
				sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, parametersWebLayout));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.BeginTableCell());
			}

			sb.Append(WebLayout.BeginSimpleGrid(this.GetControlNameFromId("GridSelectedItems"), this.Theme.ToString(), string.Empty, string.Empty, parameters));

			parameters = new Dictionary<string, object>();
			parameters["ColumnClass"] = "LanviRaGridColumn"; 
			// The checkbox column gets the CheckBoxInGrid class and a plain column class, with no
			// data-driven settings.
			sb.Append(WebLayout.SimpleGridVariable(this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, parameters));

			foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
			{
				if (node.IsSelectedKey() || node.ShouldShowInSelectedGrid())
				{
					parameters = new Dictionary<string,object>();

					// A VariableNode starts from its own grid column properties. The four entries
					// set after this always override whatever that dictionary holds.
					if (node is VariableNode)
					{
						parameters = (node as VariableNode).GetPropertiesForGridVariable();
					}
					parameters["ReturnOnClick"] = false;
					parameters["ColReadOnly"] = true;

					// Column classes come from the node's extra small, small, medium and large
					// visibility flags, joined with spaces. ColVisible follows node.Visible rather
					// than ShouldShowInSelectedGrid as in the classic form.
					parameters["ColumnClass"] = string.Join(" ",WebLayoutHelper.GetResponsiveColumnClasses(false, node.ShowInExtraSmall, node.ShowInSmall, node.ShowInMedium, node.ShowInLarge ).ToArray());
					parameters["ColVisible"] = node.Visible;

					sb.Append(WebLayout.SimpleGridVariable(node.SelectedVariableName, "Attribute_Grid", node.Description, null, parameters));
				}
			}
			
			sb.Append(WebLayout.EndSimpleGrid());

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
			}

			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());

			if (this.GetChildByType<AttributesNode>() != null)
			{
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
		#endregion
		
		// Both user hook subroutines get the same body: a single comment line in the generated
		// code where the user can add logic. Add, Remove and Drop call them after changing the
		// collection.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("U_RemoveMultipleSelection")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("U_AddMultipleSelection")]
		public static string GenerateSelectionEventMethods()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
			return sb.ToString();
		}
		
		// Drop event body, emitted only when drag and drop is on; otherwise the method returns
		// null instead of code. The dropped row's values arrive as the parameters built in
		// GetMethodParameters. The body loads the collection, runs IsInCollection and adds a new
		// item only when the key is absent, so a row dropped twice appears once. It then saves the
		// collection, clears the source grid's ItemSelected flag and calls the add hook.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("SelectedGridDrop")]
		public string GenerateSelectedGridDropMethod()
		{
			if (this.AllowDragAndDrop)
			{
				bool isWebFormWithSmoothUx = ((this.FormDesignerPart as ObjectDesigner.FormDesignerPart).RootElement as WebFormNode).HasSmoothUX();

				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("\r\n&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
				sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("IsInCollection"));
				sb.AppendFormat("If not &{0}\r\n", (this.FormDesignerPart as ObjectDesigner.FormDesignerPart).RootElement.GetVariableNameFromId("InCollection"));
				sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));
				foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
				{
					if (node.ShouldShowInSelectedGrid() || node.IsSelectedKey())
					{
						sb.AppendFormat("\t&{0}.{1}= &{1}\r\n", this.GetVariableNameFromId("Item"), node.InternalName);
					}
				}
				sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
				sb.AppendFormat("\t&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
				sb.AppendLine("EndIf");
				sb.AppendFormat("&{0} = false\r\n", this.ChildGridNode.GetVariableNameFromId("ItemSelected"));
				sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));
				// When the child grid uses the new row selection, it appends its own remove-item
				// subroutine code to this event body.
				if (this.ChildGridNode.ShouldGenerateNewRowSelection())
				{
					this.ChildGridNode.GenerateRemoveItemSubroutine(sb);
				}
				// Under SmoothUX both grids are refreshed explicitly so that each shows the
				// changed collection.
				if (isWebFormWithSmoothUx)
				{
					sb.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
					sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
				}
				return sb.ToString();
			}
			return null;
		}
		
		// The hook for loading extra selected-grid columns gets an empty body;
		// GenerateSelectedGridLoad calls it once per rebuilt row.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("LoadOtherColumns")]
		public static string GenerateSelectedGridLoadRowVarsMethod()
		{
			return string.Empty;
		}
		
		// Load event of the selected grid. When SelectedGrid_Reload is False, the generated code
		// reloads the lines already in the grid. Otherwise it walks the collection by 1-based
		// index in SelectedGrid_LoadCount, copying each key or shown field into the row variables
		// and loading one row. Example: with 3 items the counter takes 1, 2 and 3, loading three
		// rows, then reaches 4, which is above Count, and exits.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("SelectedGridLoad")]
		public string GenerateSelectedGridLoad()
		{
			StringBuilder sb = new StringBuilder();
			// With the new check-all, the header checkbox is cleared at each load and, in the
			// rebuild branch, every row's checkbox starts False.
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.AppendLine(string.Concat("&", this.GetVariableNameFromId("SelectedCheckAll"), " = False"));
			}
			sb.AppendFormat("If &{0} = False", this.GetVariableNameFromId("SelectedGrid_Reload"));
			sb.AppendFormat("\r\n\tFor Each line In {0}", this.GetControlNameFromId("GridSelectedItems"));
			sb.Append("\r\n\t\tLoad");
			sb.Append("\r\n\tEndFor");
			sb.Append("\r\nElse");
			sb.AppendFormat("\r\n\t&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.Append("\r\n\tDo While True");
			sb.AppendFormat("\r\n\t\t&{0} += 1", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.AppendFormat("\r\n\t\tIf &{0} > &{1}.Count", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"));
			sb.Append("\r\n\t\t\texit");
			sb.AppendLine("\r\n\t\tEndIf");
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.AppendLine(string.Concat("&", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), " = False"));
			}
			foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
			{
				if (node.IsSelectedKey() || node.ShouldShowInSelectedGrid())
				{
					sb.AppendFormat("\r\n\t\t&{0} = &{1}.Item(&{2}).{3}", node.SelectedVariableName, this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"), node.InternalName);
				}
			}
			sb.AppendFormat("\r\n\t\tDo {0}", this.GetEventNameFromId("LoadOtherColumns"));
			sb.Append("\r\n\t\tLoad");
			sb.AppendLine("\r\n\tEndDo");
			sb.Append("\r\nEndIf");
			return sb.ToString();
		}
		
		// Subroutine that sets the root's InCollection variable to True when an item in the
		// collection has the same key values as the current row variables, and stops at the first
		// match. The condition joins one comparison per key column with And. For keys A and B it
		// reads "&A = &Item.A And &B = &Item.B". Validation requires at least one key column, so
		// the condition is never empty.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("IsInCollection")]
		public string GenerateIsInColletionMethod()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("&{0} = False\r\n", (this.FormDesignerPart as ObjectDesigner.FormDesignerPart).RootElement.GetVariableNameFromId("InCollection"));
			sb.AppendFormat("For &{0} in &{1}\r\n", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
			sb.Append("\tIf ");
			List<string> listToCompare = new List<string>();
			foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
			{
				if (node.IsSelectedKey())
				{
					listToCompare.Add(string.Format("&{0} = &{1}.{2}", node.GetEffectiveVariableName(), this.GetVariableNameFromId("Item"), node.InternalName));
				}
			}
			sb.AppendLine(string.Join(" And ", listToCompare.ToArray()));
			sb.AppendFormat("\t\t&{0} = True\r\n", (this.FormDesignerPart as ObjectDesigner.FormDesignerPart).RootElement.GetVariableNameFromId("InCollection"));
			sb.AppendLine("\t\texit");
			sb.Append("\tEndIf\r\n");
			sb.Append("EndFor\r\n");
			return sb.ToString();
		}

		// Remove event. For each checked line of the selected grid, the generated code finds the
		// collection item whose key fields equal that line's selected variables and stores its
		// 1-based IndexOf in SelectedGrid_LoadCount. That item is removed only when the index is
		// not 0. The counter is reset to 0 before each search, so a line with no matching item
		// removes nothing. Afterwards the checkbox is cleared, the collection is saved to XMLItems
		// and the remove hook is run.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("Remove")]
		public string GenerateRemoveMethod()
		{
			bool isWebFormWithSmoothUx = ((this.FormDesignerPart as ObjectDesigner.FormDesignerPart).RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("&{0}.FromXml(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("XMLItems"));
			sb.AppendFormat("\r\nFor Each line in {0}", this.GetControlNameFromId("GridSelectedItems"));
			sb.AppendFormat("\r\n\tIf &{0} = True", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			sb.AppendFormat("\r\n\t\t&{0} = 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.AppendFormat("\r\n\t\tFor &{0} in &{1}", this.GetVariableNameFromId("Item"), this.GetVariableNameFromId("Items"));
			sb.Append("\r\n\t\t\tIf ");
			List<string> listToCompare = new List<string>();
			foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
			{
				if (node.IsSelectedKey())
				{
					listToCompare.Add(string.Format("&{0} = &{1}.{2}", node.SelectedVariableName, this.GetVariableNameFromId("Item"), node.InternalName));
				}
			}
			sb.Append(string.Join(" And ", listToCompare.ToArray()));
			sb.AppendFormat("\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})", this.GetVariableNameFromId("SelectedGrid_LoadCount"), this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
			sb.Append("\r\n\t\t\t\texit");
			sb.Append("\r\n\t\t\tEndIf");
			sb.Append("\r\n\t\tEndFor");
			sb.AppendFormat("\r\n\t\tIf &{0} <> 0", this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.AppendFormat("\r\n\t\t\t&{0}.Remove(&{1})", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("SelectedGrid_LoadCount"));
			sb.Append("\r\n\t\tEndIf");
			sb.Append("\r\n\tEndIf");
			sb.Append("\r\nEndFor");
			sb.AppendFormat("\r\n&{0} = false", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
			sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			sb.AppendFormat("\r\nDo {0}", this.GetEventNameFromId("U_RemoveMultipleSelection"));

			if (isWebFormWithSmoothUx)
			{
				sb.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
				sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
			}
			return sb.ToString();
		}

		// Add event. It walks the source grid's chosen rows with the child grid's
		// ResetMultirowIterator, GetNextMultirowItem and MultiRowHasNext, and appends one new item
		// per row. No membership check is made here, unlike Drop.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("Add")]
		public string GenerateAddMethod()
		{
			bool isWebFormWithSmoothUx = ((this.FormDesignerPart as ObjectDesigner.FormDesignerPart).RootElement as WebFormNode).HasSmoothUX();
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("&{1}.FromXml(&{0})\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			// With the new row selection, the scope code from BaseStandaloneAction wraps the loop
			// and uses the AddActionRowSelectionScope setting. Only columns that generate a row
			// selection variable are copied, and they are read from GridRowSelectionVariableName.
			// The matching clear code from BaseStandaloneAction runs after the loop.
			if (this.ChildGridNode.ShouldGenerateNewRowSelection())
			{
				WebPanelDesignerSettings settings = (this.FormDesignerPart as ObjectDesigner.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode(sb, this.ChildGridNode, settings.AddActionRowSelectionScope);
				sb.AppendLine(string.Concat("Do ", this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator")));
				sb.AppendLine(string.Concat("Do ", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem")));
				sb.AppendLine(string.Concat("Do While &", this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext"), " = True"));
				sb.AppendLine(string.Concat("&", this.GetVariableNameFromId("Item"), " = new()"));

				foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
				{
					if ((node.ShouldShowInSelectedGrid() || node.IsSelectedKey()) && node.GenerateRowSelectionVariable)
					{
						sb.AppendLine(string.Concat("&", this.GetVariableNameFromId("Item"), ".", node.InternalName, " = &", node.GridRowSelectionVariableName));
					}
				}
				sb.AppendLine(string.Concat("&", this.GetVariableNameFromId("Items"), ".Add(&", this.GetVariableNameFromId("Item"), ")"));
				sb.AppendLine(string.Concat("Do ", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem")));
				sb.AppendLine("EndDo");
				BaseStandaloneAction.AppendMainClearSelectedItems(sb, this.ChildGridNode, settings.AddActionRowSelectionScope);
			}
			else
			{
				// Without the new row selection, each key or shown column is copied from its
				// effective variable name, and the source grid's ItemSelected flag is cleared once
				// the loop ends.
				sb.AppendFormat("Do {0}\r\n", this.ChildGridNode.GetEventNameFromId("ResetMultirowIterator"));
				sb.AppendFormat("Do {0}\r\n", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.AppendFormat("Do While &{0} = True\r\n", this.ChildGridNode.GetVariableNameFromId("MultiRowHasNext"));
				sb.AppendFormat("\t&{0} = new()\r\n", this.GetVariableNameFromId("Item"));
				foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
				{
					if (node.ShouldShowInSelectedGrid() || node.IsSelectedKey())
					{
						sb.AppendFormat("\t&{0}.{1} = &{2}\r\n", this.GetVariableNameFromId("Item"), node.InternalName, node.GetEffectiveVariableName());
					}
				}
				sb.AppendFormat("\t&{0}.Add(&{1})\r\n", this.GetVariableNameFromId("Items"), this.GetVariableNameFromId("Item"));
				sb.AppendFormat("\tDo {0}\r\n", this.ChildGridNode.GetEventNameFromId("GetNextMultirowItem"));
				sb.Append("EndDo\r\n");
				sb.AppendFormat("&{0} = false\r\n", this.ChildGridNode.GetVariableNameFromId("ItemSelected"));
			}

			// The collection is written to XMLItems before the add hook runs, and written again
			// after it, so changes the hook makes to the collection are kept as well.
			sb.AppendFormat("&{0} = &{1}.ToXml()\r\n", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			sb.AppendFormat("Do {0}\r\n", this.GetEventNameFromId("U_AddMultipleSelection"));
			sb.AppendFormat("\r\n&{0} = &{1}.ToXml()", this.GetVariableNameFromId("XMLItems"), this.GetVariableNameFromId("Items"));
			if (isWebFormWithSmoothUx)
			{
				sb.AppendFormat("\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId("Grid"));
				sb.AppendFormat("\r\n{0}.Refresh()", this.GetControlNameFromId("GridSelectedItems"));
			}

			return sb.ToString();
		}

		// Click of the header check-all variable: each selected grid line whose checkbox differs
		// from the header value is set to that value. It returns null instead of code when the old
		// title checkbox style is in use.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("CheckAll")]
		public string GenerateSelectedCheckAllClick()
		{
			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine(string.Concat("For Each Line in ", this.GetControlNameFromId("GridSelectedItems")));
				sb.AppendLine(string.Concat("If &", this.GetVariableNameFromId("SelectedCheckAll"), " <> &", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
				sb.AppendLine(string.Concat("&", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), " = &", this.GetVariableNameFromId("SelectedCheckAll"), " "));
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				return sb.ToString();
			}
			return null;
		}

		// Click of a row checkbox: the header check-all becomes True only when every line is
		// checked. Example: three lines with two checked leave it False. An empty grid leaves it
		// True because the loop never runs.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementerAttribute("SelectedClick")]
		public string GenerateSelectedClick()
		{
            if (this.ChildGridNode.ShouldGenerateNewCheckAll())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(string.Concat("&", this.GetVariableNameFromId("SelectedCheckAll"), " = True"));
                sb.AppendLine(string.Concat("For Each Line in ", this.GetControlNameFromId("GridSelectedItems")));
                sb.AppendLine(string.Concat("If not &", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected")));
                sb.AppendLine(string.Concat("&", this.GetVariableNameFromId("SelectedCheckAll"), " = False"));
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                return sb.ToString();
            }
			return null;
		}

		
		#region Method Parameters
		
		public string GetMethodParameters(Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute method)
		{
			if (!AllowDragAndDrop)
				return null;

			if (string.Equals(method.InternalId, "SelectedGridDrop"))
			{
				// The Drop event's parameters are the shown and key columns, written as &InternalName and
				// in GridVariables order. The drop body assigns from those same names, so the two
				// lists must stay in step.
				return string.Join(", ", this.ChildGridNode.GridVariables.Where(v => v.ShouldShowInSelectedGrid() || v.IsSelectedKey()).Select(v => (string)("&" + v.InternalName)));
			}
			return null;
		}

		// Always false, so the parameters of generated methods are rebuilt by the generator rather
		// than kept from user edits.
		public bool KeepUserParameters(Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute method)
		{
			return false;
		}
		#endregion

		// Initialization lines for the panel. The check-all title code comes first, then the
		// collection is restored from XMLItems, SelectedGrid_Reload is set True so the next Load
		// rebuilds rows from the collection, and XMLItems is hidden.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendSelectedGridCheckallCode(sb);
			sb.AppendLine();
                sb.AppendLine($"&{this.GetVariableNameFromId("Items")}.FromXml(&{this.GetVariableNameFromId("XMLItems")})");
                sb.AppendLine($"&{this.GetVariableNameFromId("SelectedGrid_Reload")} = True");
                sb.AppendLine($"&{this.GetVariableNameFromId("XMLItems")}.Visible = False");
		}

		// Only for the old check-all style: the selection column title is set to raw HTML
		// (TitleFormat 1), a checkbox whose onClick calls checkallgrid with the column variable
		// name. With the new style this method appends nothing.
		public void AppendSelectedGridCheckallCode(StringBuilder sb)
		{
			if (!this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				sb.AppendFormat("\r\n&{0}.TitleFormat = 1", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"));
				sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), string.Empty);
			}
		}

		
		#region IVariablesGenerator Members
		
		// Declares the node's internal variables in the same order as the ids in the class
		// attributes. Items is a collection of the SDT, and Item is its level named SDT name plus
		// "Item" (SDT Products gives ProductsItem). XMLItems is long text, the reload and row
		// flags are Boolean and the load counter is numeric. SelectedCheckAll is declared only for
		// the new check-all style.
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varParts)
		{
			// With no variables part nothing is declared. Because this is an iterator, the
			// collection check below throws only when the sequence is enumerated.
			if (varParts == null)
			{
				yield break;
			}

			Jalnora.Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(varParts.Model) as Jalnora.Genexus.Common.Objects.SDT;
			if (sdt == null || !sdt.SDTStructure.Root.IsCollection)
			{
				throw new WebPanelDesignerException(LanviRa.Resources.Messages.MultipleSelectionSDTMustBeCollection);
			}

			Jalnora.Genexus.Common.Variable variable;
			variable = new Jalnora.Genexus.Common.Variable(varParts);
			CommonHelpers.DefineVariableOnSDT(variable, sdt);
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "Items");

			variable = new Jalnora.Genexus.Common.Variable(varParts);
			CommonHelpers.DefineVariableOnSDTLevel(variable, sdt, string.Concat(sdt.Name, "Item"));
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "Item");

			variable = new Jalnora.Genexus.Common.Variable(varParts);
			variable.Type = Jalnora.Genexus.Common.eDBType.LONGVARCHAR;
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "XMLItems");

			variable = new Jalnora.Genexus.Common.Variable(varParts);
			variable.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "SelectedGrid_Reload");

			variable = new Jalnora.Genexus.Common.Variable(varParts);
			variable.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "SelectedGrid_MultiRowItemSelected");

			variable = new Jalnora.Genexus.Common.Variable(varParts);
			variable.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
			yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "SelectedGrid_LoadCount");

			if (this.ChildGridNode.ShouldGenerateNewCheckAll())
			{
				variable = new Jalnora.Genexus.Common.Variable(varParts);
				variable.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, "SelectedCheckAll");
			}
		}

		#endregion

		#region IValidate Members

		// Checks the grid child, the SDT and their match, adding one OutputError per problem. The
		// root must be a collection, at least one column must be a selected key, and at least one
		// must be shown. Every key or shown column must then match a root-level leaf SDTItem with
		// the same name as its effective variable name.
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool isValid = true;
			bool mustHaveKey = false;
			bool hasVisibleVars = false;
			if (this.ChildGridNode != null)
			{
				// GetKBObject is read through the part's Model, the same way GetVariables reads
				// varParts.Model.
				Jalnora.Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.SDT;
				if (!sdt.SDTStructure.Root.IsCollection)
				{
					output.Add(new OutputError(Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this, Messages.SDT)));
					isValid = false;
				}

				// The flags are ORed across all columns, so a single key column and a single shown
				// column are enough.
				foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
				{
					mustHaveKey |= node.IsSelectedKey();
					hasVisibleVars |= node.ShouldShowInSelectedGrid();
				}
				if (!mustHaveKey)
				{
					output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new FormDesignerPosition(this.ChildGridNode)));
					isValid = false;
				}
				if (!hasVisibleVars)
				{
					output.Add(new OutputError(Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new FormDesignerPosition(this.ChildGridNode)));
					isValid = false;
				}

				foreach (IGridVariableNode node in this.ChildGridNode.GridVariables)
				{
					if (node.IsSelectedKey() || node.ShouldShowInSelectedGrid())
					{
						string variableName = node.GetEffectiveVariableName();

						bool check = false;
						// Only the root level's direct leaf SDTItem entries are searched; items
						// inside nested levels never satisfy the name match.
						foreach (Jalnora.Common.Helpers.Structure.IStructureItem sdtItem in ((Jalnora.Common.Helpers.Structure.StructureItem<SDTLevelEntity>)sdt.SDTStructure.Root).Items)
						{
							if (!sdtItem.IsLeafItem)
							{
								continue;
							}
							if (!(sdtItem is SDTItem))
							{
								continue;
							}
							if (!string.Equals((sdtItem as SDTItem).Name, variableName))
							{
								continue;
							}

							check = true;
							break;
						}
						// The first unmatched column returns false at once, so later unmatched
						// columns get no message of their own in this pass.
						if (!check)
						{
							output.Add(new OutputError(string.Format(Messages.MultipleSelectionSDTMustMatchGridVariables, variableName), MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}
					}
				}
			}
			else
			{
				output.Add(new OutputError(Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new FormDesignerPosition(this)));
				isValid = false;
			}
			return isValid;
		}
		#endregion


		#region IGetRowsCells Members

		// One row of three cell labels, in the same order as the cells GetWebForm renders.
		public string[][] GetRowsCells()
		{
			return new string[][] { new string[] { "Original Grid", "Selector Buttons", "Selected Grid" } };
		}

		#endregion
		
		public override int GetHelpPageId()
		{
			return 19930;
		}
	}
}
