using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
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

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	namespace Nodes
	{
		// Declares the generated names this node owns; "{InternalName}" is replaced by the node's
		// internal name, so two MultipleSelection nodes on one form get separate variables,
		// controls and events.
		[VariableDef( "Item", VariableVisibilityType_Enum.PROTECTED, "{InternalName}Item", true ),
		VariableDef( "XMLItems", VariableVisibilityType_Enum.PROTECTED, "XMLItems_{InternalName}", false ),
		VariableDef( "SelectedGrid_Reload", VariableVisibilityType_Enum.PROTECTED, "Reload_{InternalName}", false ),
		VariableDef( "Items", VariableVisibilityType_Enum.PROTECTED, "{InternalName}Items", true ),
		MethodDef( "SelectedGridDrop", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "SelectedGrid_{InternalName}.Drop", true ),
		ControlDef( "GridSelectedItems", ControlType_Enum.BASIC_GRID, ControlVisibilityType_Enum.PROTECTED, "SelectedGrid_{InternalName}", false ),
		MethodDef( "U_RemoveMultipleSelection", MethodType_Enum.UNKNOWN, MethodVisibilityType_Enum.NONE, "'U_RemoveMultipleSelection({InternalName})'", false ),
		NodeDefinition( "MultipleSelection", false, "LanviRa.Resources.Icons, WebPanel", typeof( LanviRa.Resources.Icons ) ,
			InternalNameVisible = true, ChildrenOrdered = false ),
		VariableDef( "SelectedGrid_MultiRowItemSelected", VariableVisibilityType_Enum.PROTECTED, "SelectedGridMultiRowItemSelected_{InternalName}", false ),
		VariableDef( "SelectedGrid_LoadCount", VariableVisibilityType_Enum.PROTECTED, "SelectedGridLoadCount_{InternalName}", false ),
		VariableDef( "SelectedCheckAll", VariableVisibilityType_Enum.PROTECTED, "SelectedCheckAll_{InternalName}", false ),
		ControlDef( "MainMultipleSelectionResponsiveTable", ControlType_Enum.RESPONSIVE_TABLE, ControlVisibilityType_Enum.PROTECTED, "MainMultipleSelectionResponsiveTable_{InternalName}", true ),
		ControlDef( "MultipleSelectionActionsContainerResponsiveTable", ControlType_Enum.RESPONSIVE_TABLE, ControlVisibilityType_Enum.PROTECTED, "MultipleSelectionActionsContainerResponsiveTable_{InternalName}", true ),
		ControlDef( "SelectedItemsResponsiveTable", ControlType_Enum.RESPONSIVE_TABLE, ControlVisibilityType_Enum.PROTECTED, "SelectedItemsResponsiveTable_{InternalName}", true ),
		ControlDef( "SelectedItemsMainTable", ControlType_Enum.RESPONSIVE_TABLE, ControlVisibilityType_Enum.PROTECTED, "SelectedUItemsMainTable_{InternalName}", true ),
		MethodDef( "LoadOtherColumns", MethodType_Enum.UNKNOWN, MethodVisibilityType_Enum.NONE, "'U_LoadSelectedGridRowVars({InternalName})'", false ),
		ControlDef( "AddItem", ControlType_Enum.BASIC_GRID, ControlVisibilityType_Enum.PROTECTED, "{InternalName}_Remove", true ),
		ControlDef( "RemoveItem", ControlType_Enum.BASIC_GRID, ControlVisibilityType_Enum.PROTECTED, "{InternalName}_Add", true ),
		#region ControlDefs
		ControlDef( "SelectedItemsResponsiveTableContainer", ControlType_Enum.RESPONSIVE_TABLE, ControlVisibilityType_Enum.PROTECTED, "SelectedItemsResponsiveTableContainer_{InternalName}", true ),
		#endregion
		#region MethodDefs
		MethodDef( "SelectedClick", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "&SelectedGridMultiRowItemSelected_{InternalName}.Click", true ),
		MethodDef( "CheckAll", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "&SelectedCheckAll_{InternalName}.Click", true ),
		MethodDef( "SelectedGridLoad", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "SelectedGrid_{InternalName}.Load", false ),
		MethodDef( "IsInCollection", MethodType_Enum.UNKNOWN, MethodVisibilityType_Enum.PRIVATE, "'IsInCollection({InternalName})'", false ),
		MethodDef( "Add", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "'Add({InternalName})'", true ),

		MethodDef( "Remove", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "'Remove({InternalName})'", true ),

		#region NEW DEFS
		ControlDef( "TableGridContainerMultipleSelection", ControlType_Enum.RESPONSIVE_TABLE, ControlVisibilityType_Enum.PROTECTED, "TableGridContainerMultipleSelection_{InternalName}", true ),
		#endregion
		#endregion
		]
		public class MultipleSelectionNode : BaseDesignerNode, IGetCommands, IWebFormGenerator, IMethodsGenerator, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IAbstractWebFormGenerator, IGetRowsCells
		{
			/*---- Public Properties ----*/
			[NodePropertyDefinition( NotNull = true )]
			[KBObjectReferenceSettings( typeof( Jalnora.Genexus.Common.Objects.SDT ), AllowNone = false, AllowMissingObject = false )]
			public KBObjectReference SDT
			{
				get { return GetPropertyValue<KBObjectReference>( "SDT" ); }
				set { SetPropertyValue( "SDT", value ); }
			}
			
			[DefaultValue( false )]
			[BaseDesignerNodeVisibleResolver( "OnParentChange" )]
			[Category( "Appearance" )]
			[NodePropertyDefinition]
			public bool Scroll
			{
				get { return GetPropertyValue<bool>( "Scroll" ); }
				set { SetPropertyValue( "Scroll", value ); }
			}
			
			[DefaultValue( "" )]
			[BaseDesignerNodeVisibleResolver( "Scroll" )]
			[NodePropertyDefinition( ValidResolverType = typeof( MeasureValidResolver ) )]
			[Category( "Appearance" )]
			public string Height
			{
				get { return GetPropertyValue<string>( "Height" ); }
				set { SetPropertyValue( "Height", value ); }
			}
			
			[DefaultValue( "" )]
			[BaseDesignerNodeVisibleResolver( "Scroll" )]
			[NodePropertyDefinition( ValidResolverType = typeof( MeasureValidResolver ) )]
			[Category( "Appearance" )]
			public string Width
			{
				get { return GetPropertyValue<string>( "Width" ); }
				set { SetPropertyValue( "Width", value ); }
			}

			[DefaultValue( "Grid_WorkWith" )]
			[NodePropertyDefinition]
			[Category( "Appearance" )]
			[Description( "Selected Grid Class" )]
			public ClassType Theme
			{
				get { return (ClassType)GetClassType( this, "Theme" ); }
				set { SetPropertyValue( "Theme", value ); }
			}
			
			#region NEW PROPERTIES
			
			[NodePropertyDefinition( NotNull = true )]
			[KBObjectReferenceSettings( typeof( Jalnora.Genexus.Common.Objects.Image ) )]
			[BaseDesignerNodeDefaultValueResolver( "" )]
			public KBObjectReference AddImage
			{
				get { return GetPropertyValue<KBObjectReference>( "AddImage" ); }
				set { SetPropertyValue( "AddImage", value ); }
			}

			[NodePropertyDefinition( NotNull = true )]
			[KBObjectReferenceSettings( typeof( Jalnora.Genexus.Common.Objects.Image ) )]
			[BaseDesignerNodeDefaultValueResolver( "" )]
			public KBObjectReference RemoveImage
			{
				get { return GetPropertyValue<KBObjectReference>( "RemoveImage" ); }
				set { SetPropertyValue( "RemoveImage", value ); }
			}
			
			[BaseDesignerNodeDefaultValueResolver( "" )]
			[NodePropertyDefinition]
			public bool AllowDragAndDrop
			{
				get { return GetPropertyValue<bool>( "AllowDragAndDrop" ); }
				set { SetPropertyValue( "AllowDragAndDrop", value ); }
			}
			
			[BaseDesignerNodeDefaultValueResolver( "OnAddOrRemoveNode" )]
			[BaseDesignerNodeVisibleResolver( "OnParentChange" )]
			[NodePropertyDefinition]
			public ResponsiveSizes ResponsiveSizes
			{
				get { return GetPropertyValue<ResponsiveSizes>( "ResponsiveSizes" ); }
				set { SetPropertyValue( "ResponsiveSizes", value ); }
			}
			#endregion 
			
			/*---- BaseDesignerNode Overriden Methods ----*/
			
			public bool IsVisibleProperty( string propertyName, IPropertyBag propertyBag )
			{
				switch( propertyName )
				{
					case "Scroll":
						// Scroll only takes effect in the classic layout, so the property is
						// hidden when the form uses the GX19 generator.
						return ( this.FormDesignerPart.RootElement as WebFormNode ).WebFormGenerator != WebFormGenerators_Enum.GX19;
					case "Height":
					case "Width":
						// Height and Width size the scroll section, so they are shown only while
						// Scroll is on and the form is not GX19.
						if ( propertyBag.GetPropertyValue<bool>( "Scroll" ) )
							return ( this.FormDesignerPart.RootElement as WebFormNode ).WebFormGenerator != WebFormGenerators_Enum.GX19;
						return false;
					case "ResponsiveSizes":
						// ResponsiveSizes is read only by the GX19 layout, so it is shown only
						// there, the opposite of Scroll.
						return ( this.FormDesignerPart.RootElement as WebFormNode ).WebFormGenerator == WebFormGenerators_Enum.GX19;
					default:
						// Every property that declares a visible resolver must have a case here;
						// any other name throws instead of quietly returning a value.
						throw new WebPanelDesignerException( string.Format( Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path ) );
				}
			}
			
			public bool GetDefaultValue( string propertyName, IPropertyBag properties, out object value )
			{
				// The AddImage, RemoveImage and AllowDragAndDrop defaults come from the
				// designer-wide settings, so a node that does not set them follows those settings.
				WebPanelDesignerSettings settingsProperties = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				switch( propertyName )
				{
					case "AddImage":
						value = settingsProperties.AddImage;
						return true;
					case "RemoveImage":
						value = settingsProperties.RemoveImage;
						return true;
					case "AllowDragAndDrop":
						value = settingsProperties.AllowDragAndDrop;
						return true;
					case "ResponsiveSizes":
						ResponsiveSizesConverter converter = new ResponsiveSizesConverter();
						// Default layout for GX19 forms, kept as a JSON literal that the converter
						// parses: on "sm" the first cell is width 50 and the second width 8 with
						// offset 0; on "lg" the first cell gets no width settings.
						value = converter.ConvertFrom( "[{\"scale\":\"sm\",\"rows\":[[{\"width\":50},{\"width\":8,\"offset\":0}]]},{\"scale\":\"lg\",\"rows\":[[{},{\"width\":8,\"offset\":0}]]}]" );
						return true;
					default:
						// Like IsVisibleProperty, an unknown property name throws rather than
						// returning false.
						throw new WebPanelDesignerException( string.Format( Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path ) );
				}
			}
			
			protected override IEnumerable<Type> GetSupportChildsTypes()
			{
				// The node holds at most one grid and one AttributesNode: a kind of child is
				// offered only while none of that kind exists.
				if ( this.GetChildByType<BaseGridNode>() == null )
				{
					yield return typeof( GridNode );
					yield return typeof( LayoutGridNode );
					yield return typeof( FreeStyleGridNode );
				}
				if ( this.GetChildByType<AttributesNode>() == null )
				{
					yield return typeof( AttributesNode );
				}
			}
			
			/*---- Interfaces Implementation ----*/
			
			public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
			{
				// The commands that create a grid are offered only on an empty node, because the
				// grid has to be the first child.
				if ( this.Children.Count == 0 )
				{
					yield return new CommandAddGridFromTransaction();
					yield return new CommandAddGridFromDataProvider();
					yield return new CommandAddGridFromSDT();
				}
				if ( this.GetChildByType<BaseGridNode>() != null )
				{
					yield return new CommandGenerateDataSDT();
				}
			}
			
			// The selected grid is never sortable. Drag and drop is enabled in both directions
			// only when AllowDragAndDrop is set.
			Dictionary<string, object> GetPropertiesForSelectedGrid()
			{
				var properties = new Dictionary<string, object>();
				
				properties.Add("Sortable", false);
				
				if ( AllowDragAndDrop )
				{
					properties.Add("AllowDrag", true);
					properties.Add("AllowDrop", true);
				}
				
				return properties;
			}
			
			// Assumes the grid is the first child. GetSupportChildsTypes lets an AttributesNode be
			// added as well, so callers check GetChildByType first. Children[0] throws on a node
			// with no children, and this returns null when the first child is not a grid.
			private BaseGridNode ChildGridNode
			{
				get
				{
					return this.Children[0] as BaseGridNode;
				}
			}
			
			/*---- Code Generators ----*/
			public string GetWebForm( WebFormPart webFormPart )
			{
				// The layout needs the source grid, so without one an exception is thrown instead
				// of emitting a partial table.
				if ( GetChildByType<BaseGridNode>() != null )
				{
					StringBuilder sb = new StringBuilder();
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(this.InternalName, String.Empty));
					sb.Append(@"<TR>");
					sb.Append(@"<TD valign=""top"">");
					// Classic layout is a single row with three cells: source grid, action images,
					// then the hidden XML variable followed by the selected grid. GetRowsCells
					// names these same three cells.
					sb.Append(ChildGridNode.GetWebForm(webFormPart));
					sb.Append(@"</TD>");
					sb.Append(@"<TD>");

					Dictionary<string, object> properties = new Dictionary<string, object>();
					WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					if ( !string.IsNullOrEmpty(settings.RemoveImageTooltip) )
					{
						// The alt attribute is added only when a tooltip is configured, so the
						// image never gets an empty alt.
						properties.Add("alt", settings.RemoveImageTooltip);
					}
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image( string.Format("{0}_Remove", this.InternalName), "Image_Action", RemoveImage.EntityKey.ToString(), GetEventNameFromId("Remove"), settings.RemoveImageTooltip, properties) );
					properties = new Dictionary<string, object>();
					if ( !string.IsNullOrEmpty(settings.AddImageToolTip) )
					{
						properties.Add("alt", settings.AddImageToolTip);
					}
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image( string.Format("{0}_Add", this.InternalName), "Image_Action", AddImage.EntityKey.ToString(), GetEventNameFromId("Add"), settings.AddImageToolTip, properties) );
					
					sb.Append(@"</TD>");
					sb.Append(@"<TD valign=""top"">");
					// XMLItems holds the selected collection as XML on the page so it survives
					// between requests. Its Visible flag is set to False in
					// AppendInitializationCode.
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("XMLItems")));
					sb.Append( this.GetSelectedGrid( webFormPart ));
					sb.Append(@"</TD>");
					sb.Append(@"</TR>");
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
					return sb.ToString();
				}
				else
				{
					throw new WebPanelDesignerException( string.Format( Messages.MultipleSelectionErrorChildGridNotFound, this.Name ) );
				}
			}
			
			private string GetSelectedGrid( WebFormPart webFormPart )
			{
				StringBuilder sb = new StringBuilder();
				
				Dictionary<string, object> properties = GetPropertiesForSelectedGrid();
				Dictionary<string, object> sectionProperties = new Dictionary<string, object>();
				string sectionStyle = string.Empty;
				// Width and Height apply only inside a scroll section. An empty size is left out
				// so the section keeps its default size.
				if (this.Scroll)
				{
					if ( !string.IsNullOrEmpty( Width ) )
					{
						sectionProperties.Add("WIDTH", Width);
					}
					if ( !string.IsNullOrEmpty( Height ) )
					{
						sectionProperties.Add("HEIGHT", Height);
					}
					sectionStyle = "Section_Scroll";
				}
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginSection("", sectionStyle, sectionProperties));
				
				WebPanelDesignerSettings settingsProperties = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				// The check-all wrapper table is opened here and closed after EndGrid under the
				// same condition; both checks must stay in step or the markup will be unbalanced.
				if ( ChildGridNode.ShouldGenerateNewCheckAll() )
				{
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settingsProperties.CheckAllAndGridContainerClass));
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableRow());
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("SelectedCheckAll"), settingsProperties.CheckAllClass));
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTableCell());
				}
				
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginGrid( GetControlNameFromId( "GridSelectedItems" ), Theme.ToString(), String.Empty, String.Empty, 0, Jalnora.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.REPORT, null, null, properties ));
				
				// The first column is the row check box. Remove and CheckAll read it for each
				// line.
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable( GetVariableNameFromId( "SelectedGrid_MultiRowItemSelected" ), null, "" ));
				
				// The same dictionary is reused for the read-only columns; Clear drops the
				// Sortable and drag flags, which are already spent on BeginGrid.
				properties.Clear();
				properties.Add("ColReadOnly", true);
				foreach( IGridVariableNode child in ChildGridNode.GridVariables )
				{
					// A key column is emitted even when it is not shown, because Remove matches
					// rows by key; the visible flag passed next hides it.
					if ( child.IsSelectedKey() || child.ShouldShowInSelectedGrid() )
					{
						sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable( child.SelectedVariableName, "Attribute_Grid", child.Description, child.ShouldShowInSelectedGrid(), null, properties ));
					}
				}

				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndGrid());
				
				if (ChildGridNode.ShouldGenerateNewCheckAll())
				{
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableCell());
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTableRow());
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
				}

				if ( this.GetChildByType<AttributesNode>() != null )
				{
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection());
					sb.Append(this.GetChildByType<AttributesNode>().GetWebForm(webFormPart));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				}

				// Closes the section opened by BeginSection above; the attributes section, if any,
				// stays nested inside it.
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection());
				
				return sb.ToString();
			}
			
			/*---- Code Generators ----*/
			public string GetAbstractWebForm( WebFormPart webFormPart )
			{
				// Responsive counterpart of GetWebForm, with the same three parts. It fails the
				// same way when the grid child is missing.
				if ( GetChildByType<BaseGridNode>() != null )
				{
					StringBuilder sb = new StringBuilder();
					WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, GetControlNameFromId("MainMultipleSelectionResponsiveTable"), settings.MultipleSelectionContainerTableClass));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
					// Vertical alignment "top" keeps both grids aligned at their top edges even
					// when their heights differ.
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
					sb.Append(ChildGridNode.GetAbstractWebForm(webFormPart));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MultipleSelectionActionsContainerResponsiveTable"), settings.MultipleSelectionActionsContainerTableClass));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
					Dictionary<string, object> properties = new Dictionary<string, object>();
					if ( !string.IsNullOrEmpty(settings.RemoveImageTooltip) )
					{
						properties.Add("alt", settings.RemoveImageTooltip);
						properties.Add("title", settings.RemoveImageTooltip);
					}
					// In this layout the event is attached through the "eventGX" property rather
					// than an argument; the title property gives the tooltip that classic layout
					// passes directly.
					properties.Add("eventGX", GetEventNameFromId("Remove"));
					// The RemoveItem control id maps to the "{InternalName}_Add" name and AddItem
					// maps to "{InternalName}_Remove" in the ControlDefs; the ids and names are
					// crossed, so look at the defs before renaming either.
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId("RemoveItem"), "LanviRaMultipleSelectionImage", RemoveImage.EntityKey.ToString(), properties));

					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
					properties = new Dictionary<string, object>();
					if ( !string.IsNullOrEmpty(settings.AddImageToolTip) )
					{
						properties.Add("alt", settings.AddImageToolTip);
						properties.Add("title", settings.AddImageToolTip);
					}
					properties.Add("eventGX", GetEventNameFromId("Add"));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId("AddItem"), "LanviRaMultipleSelectionImage", AddImage.EntityKey.ToString(), properties));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());

					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell("", "", -1, -1, "", "top"));
					
					// The XML variable and the selected grid sit side by side in one full-width
					// row.
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(GetControlNameFromId("SelectedItemsMainTable"),"LanviRaTable_FullWidth"));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(this.GetVariableNameFromId("XMLItems")));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
					sb.Append(this.GetAbstractSelectedGrid( webFormPart, settings));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());
					return sb.ToString();
				}
				else
				{
					throw new WebPanelDesignerException( string.Format( Messages.MultipleSelectionErrorChildGridNotFound, this.Name ) );
				}
			}

			// Builds the selected grid for the responsive layout: an optional check-all cell, the
			// grid, then optional attributes in a second row.
			public string GetAbstractSelectedGrid( WebFormPart webFormPart, WebPanelDesignerSettings settings )
			{
				StringBuilder sb = new StringBuilder();
				
				Dictionary<string, object> properties = GetPropertiesForSelectedGrid();
				
				sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTableContainer"), settings.MultipleSelectionSelectedItemsContainerTableClass));
				sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableRow());
				sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.BeginTableCell());

				if ( ChildGridNode.ShouldGenerateNewCheckAll() )
				{
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(GetControlNameFromId("TableGridContainerMultipleSelection"), settings.CheckAllAndGridContainerClass));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
					Dictionary<string, object> checkAllProperties = new Dictionary<string, object>();
					checkAllProperties["labelPosition"] = "None";
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableNameFromId("SelectedCheckAll"), settings.CheckAllClass, "", null, checkAllProperties));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
				}
				
				sb.Append( Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSimpleGrid( this.GetControlNameFromId( "GridSelectedItems" ), this.Theme.ToString(), String.Empty, String.Empty, properties ) );
				
				Dictionary<string, object> checkBoxProperties = new Dictionary<string, object>();
				checkBoxProperties["ColumnClass"] = "LanviRaGridColumn";
				// The check-box column goes first, as in the classic grid, and uses a fixed column
				// class.
				sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable( GetVariableNameFromId("SelectedGrid_MultiRowItemSelected"), "CheckBoxInGrid", "", null, checkBoxProperties ));
				
				foreach( IGridVariableNode child in ChildGridNode.GridVariables )
				{
					if ( !child.IsSelectedKey() && !child.ShouldShowInSelectedGrid() )
					{
						continue;
					}
					// A new dictionary is created for each column, so settings copied from one
					// VariableNode never carry over to the next. Non-VariableNode children start
					// with no properties.
					properties = new Dictionary<string, object>();
					VariableNode varNode = child as VariableNode;
					if ( varNode != null )
					{
						properties = varNode.GetPropertiesForGridVariable();
					}
					properties["ReturnOnClick"]=false;
					properties["ColReadOnly"]=true;
					// The column's responsive classes follow the source column's per-size
					// visibility. For example, ShowInSmall=false hides the column on small screens
					// in both grids.
					properties["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false,false,child.ShowInExtraSmall,child.ShowInSmall,child.ShowInMedium,child.ShowInLarge).ToArray());
					properties["ColVisible"]=child.Visible;
					sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.SimpleGridVariable( child.SelectedVariableName, "Attribute_Grid", child.Description, null, properties ));
				}
				
				sb.Append(Jalnora.Genexus.Common.Helpers.WebLayout.EndSimpleGrid());				
				
				if ( ChildGridNode.ShouldGenerateNewCheckAll() )
				{
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
				}

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

				if ( this.GetChildByType<AttributesNode>() != null )
				{
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("SelectedItemsResponsiveTable"), null));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
					sb.Append(this.GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart));
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
				}

				sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable());
				
				return sb.ToString();
			}

			// A single implementer serves both hooks: each starts as a user-editable subroutine
			// containing only a placeholder comment.
			[BaseDesignerNodeMethodImplementer( "U_AddMultipleSelection" )]
			[BaseDesignerNodeMethodImplementer( "U_RemoveMultipleSelection" )]
			public static string GenerateSelectionEventMethods()
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("// Use this subroutine to add functionality to the Add and Remove Actions");
				return sb.ToString();
			}
            
			[BaseDesignerNodeMethodImplementer( "SelectedGridDrop" )]
			public string GenerateSelectedGridDropMethod()
			{
				// Returns null when drag and drop is off, so the Drop event is not generated.
				if ( !AllowDragAndDrop )
				{
					return null;
				}

				WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
				bool sdt = webFormNode.HasSmoothUX();

				StringBuilder sb = new StringBuilder();
				// The dropped row's values arrive as event parameters named after the grid
				// variables (see GetMethodParameters), and the assignment loop below reads those
				// same names.
				sb.AppendFormat( "\r\n&{1}.FromXml(&{0})\r\n", GetVariableNameFromId( "XMLItems" ), GetVariableNameFromId( "Items" ) );
				// IsInCollection sets the form-level InCollection flag, so a row that is already
				// selected is not added a second time.
				sb.AppendFormat( "Do {0}\r\n", this.GetEventNameFromId( "IsInCollection" ) );
				sb.AppendFormat( "If not &{0}\r\n", this.FormDesignerPart.RootElement.GetVariableNameFromId( "InCollection" ) );
				sb.AppendFormat( "\t&{0} = new()\r\n", GetVariableNameFromId( "Item" ) );
					
				//Variables update
				foreach( IGridVariableNode child in ChildGridNode.GridVariables )
				{
					if ( child.ShouldShowInSelectedGrid() || child.IsSelectedKey() )
					{
						sb.AppendFormat( "\t&{0}.{1}= &{1}\r\n", GetVariableNameFromId("Item"), child.InternalName );
					}
				}
				
				sb.AppendFormat( "\t&{0}.Add(&{1})\r\n", GetVariableNameFromId("Items"), GetVariableNameFromId("Item"));
				sb.AppendFormat( "\t&{0} = &{1}.ToXml()\r\n", GetVariableNameFromId( "XMLItems" ), GetVariableNameFromId( "Items" ) );
				sb.AppendLine( "EndIf" );

				// The source grid's ItemSelected flag is cleared so the dropped row does not stay
				// marked.
				sb.AppendFormat( "&{0} = false\r\n", this.ChildGridNode.GetVariableNameFromId( "ItemSelected" ));
				
				sb.AppendFormat( "Do {0}\r\n", this.GetEventNameFromId( "U_AddMultipleSelection" ) );

				if ( ChildGridNode.ShouldGenerateNewRowSelection() )
				{
					ChildGridNode.GenerateRemoveItemSubroutine( sb );
				}

				// With smooth UX the grids are not redrawn on their own, so both are refreshed
				// explicitly.
				if ( sdt )
				{
					sb.AppendFormat( "\r\n{0}.Refresh()", this.ChildGridNode.GetControlNameFromId( "Grid" ));
					sb.AppendFormat( "\r\n{0}.Refresh()", this.GetControlNameFromId( "GridSelectedItems" ));
				}
				
				return sb.ToString();
			}
			
			[BaseDesignerNodeMethodImplementer( "LoadOtherColumns" )]
			public static string GenerateSelectedGridLoadRowVarsMethod()
			{
				return string.Empty;
			}
			// Load event of the selected grid. When Reload is False the current lines are loaded
			// again; when it is True the grid is rebuilt from the Items collection.
			[BaseDesignerNodeMethodImplementer( "SelectedGridLoad" )]
			public string GenerateSelectedGridLoad()
			{
				StringBuilder sb = new StringBuilder();
				
				if ( ChildGridNode.ShouldGenerateNewCheckAll() )
				{
					sb.AppendLine( "&" + this.GetVariableNameFromId( "SelectedCheckAll" ) + " = False" );
				}
				
				sb.AppendFormat( "If &{0} = False", this.GetVariableNameFromId( "SelectedGrid_Reload" ) );
				sb.AppendFormat( "\r\n\tFor Each line In {0}", this.GetControlNameFromId( "GridSelectedItems" ) );
				sb.Append( "\r\n\t\tLoad" );
				sb.Append( "\r\n\tEndFor" );
				sb.Append( "\r\nElse" );
				// The counter is 1-based: it is incremented before use and the loop exits once it
				// passes Items.Count, so an empty collection loads no rows.
				sb.AppendFormat( "\r\n\t&{0} = 0", this.GetVariableNameFromId( "SelectedGrid_LoadCount" ) );
				sb.Append( "\r\n\tDo While True" );
				sb.AppendFormat( "\r\n\t\t&{0} += 1", this.GetVariableNameFromId( "SelectedGrid_LoadCount" ) );
				sb.AppendFormat( "\r\n\t\tIf &{0} > &{1}.Count", this.GetVariableNameFromId( "SelectedGrid_LoadCount" ), this.GetVariableNameFromId( "Items" ) );
				sb.Append( "\r\n\t\t\texit" );
				sb.AppendLine( "\r\n\t\tEndIf" );
				
				if ( ChildGridNode.ShouldGenerateNewCheckAll() )
				{
					sb.AppendLine( "&" + GetVariableNameFromId( "SelectedGrid_MultiRowItemSelected" ) + " = False" );
				}
				
				foreach( IGridVariableNode child in ChildGridNode.GridVariables )
				{
					if ( child.IsSelectedKey() || child.ShouldShowInSelectedGrid() )
					{
						sb.AppendFormat( "\r\n\t\t&{0} = &{1}.Item(&{2}).{3}", child.SelectedVariableName, this.GetVariableNameFromId( "Items" ), GetVariableNameFromId( "SelectedGrid_LoadCount" ), child.InternalName );
					}
				}
				
				// The user hook runs before each Load, so extra columns can be filled in for the
				// current item.
				sb.AppendFormat( "\r\n\t\tDo {0}", this.GetEventNameFromId( "LoadOtherColumns" ) );
				sb.Append( "\r\n\t\tLoad" );
				sb.AppendLine( "\r\n\tEndDo" );
				sb.Append( "\r\nEndIf" );
				return sb.ToString();
			}
			
			[BaseDesignerNodeMethodImplementer( "IsInCollection" )]
			public string GenerateIsInColletionMethod()
			{
				StringBuilder sb = new StringBuilder();
				// With several key columns the test joins the comparisons with And, for example
				// "&A = &Item.A And &B = &Item.B". With no key the If has no condition, which
				// validation reports as an error.
				List<string> asignaciones = new List<string>();
				sb.AppendFormat( "&{0} = False\r\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection") );
				sb.AppendFormat( "For &{0} in &{1}\r\n", GetVariableNameFromId("Item"), GetVariableNameFromId("Items")  );
				sb.Append( "\t" + "If "  );
				foreach( IGridVariableNode variable in this.ChildGridNode.GridVariables )
				{
					if ( !variable.IsSelectedKey() )
						continue;
					// Compares the source grid's own variable here, unlike Remove, which compares
					// the selected grid's variables.
					asignaciones.Add(string.Format( "&{0} = &{1}.{2}", variable.GetEffectiveVariableName(), this.GetVariableNameFromId("Item"), variable.InternalName ));
				}
				sb.AppendLine( String.Join(" And ", asignaciones.ToArray()) );
				sb.AppendFormat( "\t\t&{0} = True\r\n", this.FormDesignerPart.RootElement.GetVariableNameFromId("InCollection") );
				sb.AppendLine( "\t\texit" );
				sb.Append( "\t" + "EndIf\r\n" );
				sb.Append( "EndFor\r\n" );
 
				return sb.ToString();
			}
			

			
			[BaseDesignerNodeMethodImplementer( "Remove" )]
			public string GenerateRemoveMethod()
			{
				WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
				
				bool sdt = webFormNode.HasSmoothUX();
				
				StringBuilder sb = new StringBuilder();

				// Items is read back from XMLItems before removing, because the collection is not
				// kept between requests otherwise.
				sb.AppendFormat( "&{0}.FromXml(&{1})", GetVariableNameFromId( "Items" ), GetVariableNameFromId( "XMLItems" ) );
				sb.AppendFormat( "\r\nFor Each line in {0}", this.GetControlNameFromId( "GridSelectedItems" ) );
				sb.AppendFormat( "\r\n\tIf &{0} = True", this.GetVariableNameFromId( "SelectedGrid_MultiRowItemSelected" ) );
				// LoadCount is reused to hold the matched index. Zero means no match, since
				// IndexOf gives 1-based positions.
				sb.AppendFormat( "\r\n\t\t&{0} = 0", this.GetVariableNameFromId( "SelectedGrid_LoadCount" ) );
				sb.AppendFormat( "\r\n\t\tFor &{0} in &{1}", GetVariableNameFromId("Item"), GetVariableNameFromId("Items")  );
				sb.Append( "\r\n\t\t\tIf " );

				List<string> asignaciones = new List<string>();
				foreach( IGridVariableNode variable in this.ChildGridNode.GridVariables )
				{
					if ( !variable.IsSelectedKey() )
						continue;
					asignaciones.Add(string.Format( "&{0} = &{1}.{2}", variable.SelectedVariableName, this.GetVariableNameFromId("Item"), variable.InternalName ));
				}
				sb.Append( string.Join(" And ", asignaciones.ToArray()) );
				
				sb.AppendFormat( "\r\n\t\t\t\t&{0} = &{1}.IndexOf(&{2})", GetVariableNameFromId( "SelectedGrid_LoadCount" ), GetVariableNameFromId( "Items" ), GetVariableNameFromId( "Item" ) );
				sb.Append( "\r\n\t\t\t\texit" );
				sb.Append( "\r\n\t\t\tEndIf" );
				sb.Append( "\r\n\t\tEndFor" );
				sb.AppendFormat( "\r\n\t\tIf &{0} <> 0", this.GetVariableNameFromId( "SelectedGrid_LoadCount" ) );
				// Each match is removed as soon as it is found. Lines are matched by key, so rows
				// that move after a removal are still found by their own keys.
				sb.AppendFormat( "\r\n\t\t\t&{0}.Remove(&{1})", GetVariableNameFromId( "Items" ), GetVariableNameFromId( "SelectedGrid_LoadCount" ) );
				sb.Append( "\r\n\t\tEndIf" );
				sb.Append( "\r\n\tEndIf" );
				sb.Append( "\r\nEndFor" );
				// Clears the selection flag so the row check box is cleared afterwards.
				sb.AppendFormat( "\r\n&{0} = false", GetVariableNameFromId( "SelectedGrid_MultiRowItemSelected" ));
				sb.AppendFormat( "\r\n&{0} = &{1}.ToXml()", GetVariableNameFromId( "XMLItems" ), GetVariableNameFromId( "Items" ) );
				sb.AppendFormat( "\r\nDo {0}", this.GetEventNameFromId( "U_RemoveMultipleSelection" ) );

				if (sdt)
				{
					sb.AppendFormat( "\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
					sb.AppendFormat( "\r\n{0}.Refresh()", GetControlNameFromId( "GridSelectedItems" ));
				}
				return sb.ToString();
			}
			
			[BaseDesignerNodeMethodImplementer( "Add" )]
			public string GenerateAddMethod()
			{
				WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
				bool sdt = webFormNode.HasSmoothUX();

				StringBuilder sb = new StringBuilder();
				sb.AppendFormat( "&{1}.FromXml(&{0})\r\n", GetVariableNameFromId("XMLItems") , GetVariableNameFromId("Items") );
				
				// Newer row selection collects the selected rows through the row-selection
				// variables and a scope setting. The older path reads each column's own variable.
				if (this.ChildGridNode.ShouldGenerateNewRowSelection())
				{
					WebPanelDesignerSettings settingsProperties = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					BaseStandaloneAction.AppendMainMethodMultipleSelectionScopeCode( sb, ChildGridNode, settingsProperties.AddActionRowSelectionScope );
					sb.AppendLine( "Do " + ChildGridNode.GetEventNameFromId("ResetMultirowIterator") );
					sb.AppendLine( "Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem") );
					sb.AppendLine( "Do While &" + ChildGridNode.GetVariableNameFromId("MultiRowHasNext") + " = True" );
					sb.AppendLine( "&" + GetVariableNameFromId("Item") + " = new()" );
					foreach( IGridVariableNode child in ChildGridNode.GridVariables )
					{
						// Only columns that have a row-selection variable can be copied; any other
						// column stays empty in the new item.
						if ( ( child.ShouldShowInSelectedGrid() || child.IsSelectedKey() ) && child.GenerateRowSelectionVariable )
						{
							sb.AppendLine( "&" + GetVariableNameFromId("Item") + "." + child.InternalName + " = &" + child.GridRowSelectionVariableName );
						}
					}
					sb.AppendLine( "&" + GetVariableNameFromId("Items") + ".Add(&" + GetVariableNameFromId("Item") + ")" );
					sb.AppendLine( "Do " + ChildGridNode.GetEventNameFromId("GetNextMultirowItem") );
					sb.AppendLine( "EndDo" );
					BaseStandaloneAction.AppendMainClearSelectedItems( sb, ChildGridNode, settingsProperties.AddActionRowSelectionScope );
				}
				else
				{
					sb.AppendFormat( "Do {0}\r\n", ChildGridNode.GetEventNameFromId("ResetMultirowIterator") );
					sb.AppendFormat( "Do {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem") );
					sb.AppendFormat( "Do While &{0} = True\r\n", ChildGridNode.GetVariableNameFromId("MultiRowHasNext") );
					sb.AppendFormat( "\t&{0} = new()\r\n", GetVariableNameFromId("Item") );
					foreach( IGridVariableNode child in ChildGridNode.GridVariables )
					{
						if ( child.ShouldShowInSelectedGrid() || child.IsSelectedKey() )
						{
							sb.AppendFormat( "\t&{0}.{1} = &{2}\r\n", GetVariableNameFromId("Item"), child.InternalName, child.GetEffectiveVariableName() );
						}
					}
					sb.AppendFormat( "\t&{0}.Add(&{1})\r\n", GetVariableNameFromId("Items"), GetVariableNameFromId("Item") );
					sb.AppendFormat( "\tDo {0}\r\n", ChildGridNode.GetEventNameFromId("GetNextMultirowItem") );
					sb.Append( "EndDo\r\n" );
					sb.AppendFormat( "&{0} = false\r\n", ChildGridNode.GetVariableNameFromId("ItemSelected"));
				}
				
				// XMLItems is serialized both before and after the user hook, so the page holds
				// the added rows even if the hook does nothing, and keeps any changes the hook
				// makes to Items.
				sb.AppendFormat( "&{0} = &{1}.ToXml()\r\n", GetVariableNameFromId( "XMLItems" ), GetVariableNameFromId( "Items" ) );
				sb.AppendFormat( "Do {0}\r\n", GetEventNameFromId( "U_AddMultipleSelection" ) );
				sb.AppendFormat( "\r\n&{0} = &{1}.ToXml()", GetVariableNameFromId( "XMLItems" ), GetVariableNameFromId( "Items" ) );
				
				if (sdt)
				{
					sb.AppendFormat( "\r\n{0}.Refresh()", ChildGridNode.GetControlNameFromId("Grid"));
					sb.AppendFormat( "\r\n{0}.Refresh()", GetControlNameFromId("GridSelectedItems"));
				}
				
				return sb.ToString();
			}
			
			[BaseDesignerNodeMethodImplementer( "CheckAll" )]
			public string GenerateSelectedCheckAllClick()
			{
				if ( ChildGridNode.ShouldGenerateNewCheckAll() )
				{
					StringBuilder sb = new StringBuilder();

					sb.AppendLine( "For Each Line in " + GetControlNameFromId("GridSelectedItems") );
					// Sets each line's check box to the check-all value, changing only lines where
					// the two differ.
					sb.AppendLine( "If &" + GetVariableNameFromId("SelectedCheckAll") + " <> &" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") );
					sb.AppendLine( "&" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") + " = &" + GetVariableNameFromId("SelectedCheckAll") + " " );
					sb.AppendLine( "EndIf" );
					sb.AppendLine( "EndFor" );

					return sb.ToString();
				}
				else
				{
					return null;
				}
			}
			
			[BaseDesignerNodeMethodImplementer( "SelectedClick" )]
			public string GenerateSelectedClick()
			{
				if ( ChildGridNode.ShouldGenerateNewCheckAll() )
				{
					StringBuilder sb = new StringBuilder();

					// The check-all box stays checked only while every line is checked. It starts
					// as True and any unchecked line clears it, so an empty grid leaves it True.
					sb.AppendLine( "&" + GetVariableNameFromId("SelectedCheckAll") + " = True" );
					sb.AppendLine( "For Each Line in " + GetControlNameFromId("GridSelectedItems") );
					sb.AppendLine( "If not &" + GetVariableNameFromId("SelectedGrid_MultiRowItemSelected") );
					sb.AppendLine( "&" + GetVariableNameFromId("SelectedCheckAll") + " = False" );
					sb.AppendLine( "EndIf" );
					sb.AppendLine( "EndFor" );

					return sb.ToString();
				}
				else
				{
					return null;
				}
			}
			
			public string GetMethodParameters( MethodDefAttribute method )
			{
				if ( AllowDragAndDrop )
				{
					switch( method.InternalId )
					{
						case "SelectedGridDrop":
							// The Drop parameters are the visible columns in grid order, named
							// with the same internal names that GenerateSelectedGridDropMethod
							// assigns from.
							return string.Join( ", ", this.ChildGridNode.GridVariables.Where( (v) => v.ShouldShowInSelectedGrid() ).Select( (v) => "&" + v.InternalName ).ToArray() );
						default:
							return null;
					}
				}
				return null;
			}
			
			public bool KeepUserParameters( MethodDefAttribute method )
			{
				return false;
			}
			
			/*---- Common Methods ----*/
			
			internal void AppendInitializationCode( StringBuilder sb )
			{
				// Runs at start-up: the selection is rebuilt from the XML, the next Load is forced
				// to rebuild the grid from Items, and the raw XML variable is hidden.
				AppendDeprecatedSelectedGridCheckallCode(sb);
				sb.AppendLine();
				sb.AppendLine( "&" + GetVariableNameFromId( "Items") + ".FromXml(&" + GetVariableNameFromId( "XMLItems" ) + ")" );
				sb.AppendLine( "&" + GetVariableNameFromId( "SelectedGrid_Reload") + " = True" );
				sb.AppendLine( "&" + GetVariableNameFromId( "XMLItems") + ".Visible = False" );
			}

			public void AppendDeprecatedSelectedGridCheckallCode( StringBuilder sb )
			{
				// The older check-all is a check box embedded in the column title. It is emitted
				// only when the form asks for the deprecated multirow logic.
				if ( ( this.FormDesignerPart.RootElement as WebFormNode ).ShouldGenerateDeprecatedMultirowLogic() )
				{
					sb.AppendFormat( "\r\n&{0}.TitleFormat = 1",
					                 GetVariableNameFromId( "SelectedGrid_MultiRowItemSelected" )
					               );
					sb.AppendFormat( "\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'",
					                 GetVariableNameFromId( "SelectedGrid_MultiRowItemSelected" ),
					                 string.Empty
					               );
				}

			}
			
			public IEnumerable<FormVariable> GetVariables( VariablesPart varParts )
			{
				if ( varParts == null )
				{
					yield break;
				}

				// The SDT has to be a collection at its root, because Items is declared on the
				// whole SDT and Item on its "<SDT name>Item" level.
				var sdt = this.SDT.GetKBObject( varParts.Model ) as Jalnora.Genexus.Common.Objects.SDT;
				if ( sdt == null || !sdt.SDTStructure.Root.IsCollection )
				{
					throw new WebPanelDesignerException( Messages.MultipleSelectionSDTMustBeCollection );
				}

				Jalnora.Genexus.Common.Variable itemsVariable = new Jalnora.Genexus.Common.Variable( varParts );
				CommonHelpers.DefineVariableOnSDT( itemsVariable, sdt );
				yield return new FormVariable( itemsVariable, "Items" );

				Jalnora.Genexus.Common.Variable itemVariable = new Jalnora.Genexus.Common.Variable( varParts );
				CommonHelpers.DefineVariableOnSDTLevel( itemVariable, sdt, sdt.Name + "Item" );
				yield return new FormVariable( itemVariable, "Item" );

				yield return new FormVariable( new Jalnora.Genexus.Common.Variable( varParts ) { Type = eDBType.LONGVARCHAR }, "XMLItems" );
				yield return new FormVariable( new Jalnora.Genexus.Common.Variable( varParts ) { Type = eDBType.BOOLEAN }, "SelectedGrid_Reload" );
				yield return new FormVariable( new Jalnora.Genexus.Common.Variable( varParts ) { Type = eDBType.BOOLEAN }, "SelectedGrid_MultiRowItemSelected" );
				yield return new FormVariable( new Jalnora.Genexus.Common.Variable( varParts ) { Type = eDBType.NUMERIC }, "SelectedGrid_LoadCount" );
				// SelectedCheckAll is declared only under the same condition that generates the
				// code using it.
				if ( ChildGridNode.ShouldGenerateNewCheckAll() )
				{
					yield return new FormVariable( new Jalnora.Genexus.Common.Variable( varParts ) { Type = eDBType.BOOLEAN }, "SelectedCheckAll" );
				}
			}
			
			
			/*---- NodeType Overriden Methods ----*/
			
			protected override bool InternalValidateData( OutputMessages output )
			{
				bool validate = true;
				// Stops at once without a grid, because every later check reads the grid's
				// variables.
				if ( this.ChildGridNode == null )
				{
					output.Add( new OutputError( Messages.MultipleSelectionErrorChildGridNotFound, MessageLevel.Error, new FormDesignerPosition( this ) ) );
					return false;
				}

				// No null check here. A missing SDT throws, while GetVariables reports it with an
				// error message.
				var sdt = this.SDT.GetKBObject( this.FormDesignerPart.Model ) as Jalnora.Genexus.Common.Objects.SDT;
				if ( !sdt.SDTStructure.Root.IsCollection )
				{
					output.Add( new OutputError( Messages.MultipleSelectionSDTRootMustBeCollection, MessageLevel.Error, new FormDesignerPosition( this ,Messages.SDT) ) );
					validate = false;
				}
					
				bool foundUserKey = false;
				bool foundValidVar = false;
				foreach( IGridVariableNode gridVariable in this.ChildGridNode.GridVariables )
				{
					// Any one selected key and any one column shown in the selected grid are
					// enough; the flags only accumulate across all the variables.
					foundUserKey |= gridVariable.IsSelectedKey();
					foundValidVar |= gridVariable.ShouldShowInSelectedGrid();
				}

				if ( !foundUserKey )
				{
					output.Add( new OutputError( Messages.MultipleSelectionGridMustHaveKey, MessageLevel.Error, new FormDesignerPosition( this.ChildGridNode ) ) );
					validate = false;
				}
					
				if ( !foundValidVar )
				{
					output.Add( new OutputError( Messages.MultipleSelectionGridMustHaveVisibleVariable, MessageLevel.Error, new FormDesignerPosition( this.ChildGridNode ) ) );
					validate = false;
				}

				foreach( IGridVariableNode gridVariable in this.ChildGridNode.GridVariables )
				{
					if ( !gridVariable.IsSelectedKey() && !gridVariable.ShouldShowInSelectedGrid() )
						continue;

					string templateVariableName = gridVariable.GetEffectiveVariableName();
					bool variableFound = false;
						
					// Only leaf items directly under the SDT root are checked, and names must
					// match exactly, with case significant.
					foreach( var item in sdt.SDTStructure.Root.Items )
					{
						if ( item.IsLeafItem && item is SDTItem && string.Equals( ( item as SDTItem ).Name, templateVariableName ) )
						{
							variableFound = true;
							break;
						}
					}
						
					if ( !variableFound )
					{
						output.Add( new OutputError( string.Format( Messages.MultipleSelectionSDTMustMatchGridVariables, templateVariableName ), MessageLevel.Error, new FormDesignerPosition( this ) ) );
						// Stops at the first missing member, so only one such error is reported on
						// each run.
						return false;
					}
				}
				
				return validate;
			}
			
			public string[][] GetRowsCells()
			{
				return new string[][] { new string[]{ "Original Grid", "Selector Buttons", "Selected Grid" } };
			}
			
			public override int GetHelpPageId()
			{
				return 19930;
			}
		}
	}
}
