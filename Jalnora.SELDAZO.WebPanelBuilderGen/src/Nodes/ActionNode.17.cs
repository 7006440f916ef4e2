/*
 * Models one action (a button, image or text link) in the web panel designer and turns it into
 * form markup and event code. Each property is read from and written to the node's property bag.
 * GetDefaultValue, IsVisibleProperty, IsValid and GetValues decide defaults, visibility, validity
 * and choice lists, mostly from what kind of node the parent (and grandparent) is. Markup comes
 * from two paths: GetWebForm uses the WebForm helpers, and GetAbstractWebForm sends grid-column
 * actions to GenerateActionInGrid and all others to GenerateActionOutsideGrid, which use
 * WebLayoutHelper. The four ShowIn flags and MoveToOverflowMenu feed GetColumnClassListForAction,
 * and those CSS classes are reused by the column header and cell class code emitters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Policy;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Resolvers;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Types;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Help;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Layout.ResponsiveDesign;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator.WebPanel.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.Strings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Registers the node as "Action" and declares a hidden custom container-table control whose
	/// name embeds InternalName; GetTableContainerControlName resolves that same "ContainerTable"
	/// id.
	/// </summary>
	[NodeDefinition( "Action", true, "LanviRa.Resources.Icons, Action", typeof( LanviRa.Resources.Icons ), InternalNameDescription = "ActionName", CaptionProperties = "InternalName" )]
	[ControlDef( "ContainerTable", ControlType_Enum.Custom, ControlVisibilityType_Enum.NotVisible, "ActionContainerTable_{InternalName}", true )]
	public class ActionNode : BaseStandaloneAction, IInitialize, IWebFormAction, INodeGetValues
	{
		/// <summary>
		/// The parent passed here decides most behaviour below: GridColumnsNode, ActionsNode and
		/// ActionGroupNode parents each get different defaults, visible properties and generated
		/// markup.
		/// </summary>
		public ActionNode( BaseDesignerNode parent, FormDesignerPart formDesignerPart )
			: base( parent, formDesignerPart )
		{ }

		/// Type - Determines the visual presentation of the action. Allowed values are: Button, Image and Text
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver( BaseDesignerNodeResolverEvent.OnParentChange )]
		[BaseDesignerNodeValidResolver( BaseDesignerNodeResolverEvent.OnParentChange )]
		[BaseDesignerNodeVisibleResolver( BaseDesignerNodeResolverEvent.OnParentChange )]
		public override ActionTypeEnum Type
		{
			// Its default comes from the "Type" case of GetDefaultValue and its validity from
			// IsValid; the resolver attributes tie both to parent changes.
			get { return this.GetPropertyValue<ActionTypeEnum>( this.GetPropertyName() ); }
			set { this.SetPropertyValue( this.GetPropertyName(), value ); }
		}
		[NodePropertyDefinition( Definition = typeof( ElementRelativePositionProperty ) )]
		public override ElementRelativePositionEnum ElementRelativePosition
		{
			// Stored through the shared property definition on Attributes rather than the property
			// bag; InternalValidateData uses the same definition to add warnings.
			get { return ElementRelativePositionProperty.Instance.GetValue( Attributes ); }
			set { ElementRelativePositionProperty.Instance.SetValue( Attributes, value ); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver( BaseDesignerNodeResolverEvent.Type )]
		[BaseDesignerNodeValidResolver( BaseDesignerNodeResolverEvent.Type )]
		[BaseDesignerNodeVisibleResolver( BaseDesignerNodeResolverEvent.OnParentChange )]
		[Description( "Class" )]
		[Category( "Appearance" )]
		public ClassType Theme
		{
			// The default comes from GetThemeDefaultValue; its default and validity resolvers are
			// keyed on Type, because the default class depends on the action type.
			get { return (ClassType)GetClassType( this, "Theme" ); }
			set { SetPropertyValue( "Theme", value ); }
		}

		/// ImageColumnWidth - Width of the column which contains the image, in pixels
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver( "Type" )]
		[BaseDesignerNodeDefaultValueResolver( null )]
		public uint ImageColumnWidth
		{
			// Zero means no fixed width: the generators only set ColWidth and turn off
			// ColAutoResize when this is greater than 0.
			get { return this.GetPropertyValue<uint>( this.GetPropertyName() ); }
			set { this.SetPropertyValue( this.GetPropertyName(), value ); }
		}

		[NodePropertyDefinition]
		[DefaultValue( Region_Enum.Left )]
		[BaseDesignerNodeVisibleResolver( BaseDesignerNodeResolverEvent.OnParentChange )]
		[Description( "Position" )]
		[Category( "Layout" )]
		public Region_Enum Region
		{
			// Only visible for actions in an ActionsNode that is not inside a grid; Position takes
			// its place under grids.
			get { return this.GetPropertyValue<Region_Enum>( this.GetPropertyName() ); }
			set { this.SetPropertyValue( this.GetPropertyName(), value ); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver( BaseDesignerNodeResolverEvent.OnParentChange )]
		[BaseDesignerNodeValuesResolver]
		[DefaultValue( "Grid-Associated (Left)" )]
		[Category( "Layout" )]
		public string Position
		{
			// Choices come from GetValues; the value "Downloads Section" switches the button theme
			// default to the export action's class.
			get { return this.GetPropertyValue<string>( this.GetPropertyName() ); }
			set { this.SetPropertyValue( this.GetPropertyName(), value ); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver( BaseDesignerNodeResolverEvent.OnParentChange )]
		[BaseDesignerNodeDefaultValueResolver( BaseDesignerNodeResolverEvent.OnParentChange )]
		[BaseDesignerNodeValuesResolver]
		[Category( "Layout" )]
		public string MoveToOverflowMenu
		{
			// Default "Never"; inside grid columns any other value hides the ShowIn flags, and the
			// value is passed on to the responsive column class helper.
			get { return this.GetPropertyValue<string>( this.GetPropertyName() ); }
			set { this.SetPropertyValue( this.GetPropertyName(), value ); }
		}
		/// <summary>
		/// Supplies the choice lists for the two string properties; the ValuesItem built for each
		/// entry uses the same string as both arguments.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues( string propertyName )
		{
			switch( propertyName )
			{
				case "Position":
						LayoutObject lo = null;
						// The root element is read as a WebFormNode; its generator decides which
						// layout object holds the available action regions.
						WebFormNode wfn = FormDesignerPart.RootElement as WebFormNode;
						if( wfn.WebFormGenerator == WebFormGenerators_Enum.Kb2 )
						{
							//Get layout object from WebForm
							lo = LayoutObjectCache.GetLayoutObject( wfn.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model );

						}
						else
						{
							//Get layout object from model
							lo = LayoutObjectCache.GetLayoutObject( wfn.LayoutObject.EntityKey, FormDesignerPart.Model );
						}

						return lo.AvailableActionsRegions.Select( s => new ValuesItem( s, s ) );
				case "MoveToOverflowMenu":
						return CommonGenerationHelpers.MoveToOverflowMenuValues.AllValues.Select( s => new ValuesItem( s, s ) );
			}
			// Any other property name yields an empty sequence, not null.
			return Enumerable.Empty<ValuesItem>();
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver( BaseDesignerNodeResolverEvent.OnParentChange )]
		[Category( "Prompt" )]
		public bool ReturnOnClick
		{
			// Passed as the ReturnOnClick parameter of grid actions; hidden when the action sits
			// inside an ActionGroupNode.
			get { return this.GetPropertyValue<bool>( this.GetPropertyName() ); }
			set { this.SetPropertyValue( this.GetPropertyName(), value ); }
		}
		#region responsive design properties
		/// <summary>
		/// The ShowIn flags cascade: each size defaults to the next larger one and ShowInLarge
		/// defaults to true. All four start true; setting ShowInMedium to false makes Small and
		/// ExtraSmall default to false unless they were set themselves.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver( BaseDesignerNodeResolverEvent.ShowInSmall )]
		[BaseDesignerNodeVisibleResolver( BaseDesignerNodeResolverEvent.MoveToOverflowMenu )]
		[Category( "Responsive Design" )]
		public bool ShowInExtraSmall
		{
			get { return this.GetPropertyValue<bool>( this.GetPropertyName() ); }
			set { this.SetPropertyValue( this.GetPropertyName(), value ); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver( BaseDesignerNodeResolverEvent.ShowInMedium )]
		[BaseDesignerNodeVisibleResolver( BaseDesignerNodeResolverEvent.MoveToOverflowMenu )]
		[Category( "Responsive Design" )]
		public bool ShowInSmall
		{
			get { return this.GetPropertyValue<bool>( this.GetPropertyName() ); }
			set { this.SetPropertyValue( this.GetPropertyName(), value ); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver( BaseDesignerNodeResolverEvent.ShowInLarge )]
		[BaseDesignerNodeVisibleResolver( BaseDesignerNodeResolverEvent.MoveToOverflowMenu )]
		[Category( "Responsive Design" )]
		public bool ShowInMedium
		{
			get { return this.GetPropertyValue<bool>( this.GetPropertyName() ); }
			set { this.SetPropertyValue( this.GetPropertyName(), value ); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver( BaseDesignerNodeResolverEvent.MoveToOverflowMenu )]
		[DefaultValue( true )]
		[Category( "Responsive Design" )]
		public bool ShowInLarge
		{
			// Top of the cascade, with a fixed default instead of a resolver.
			get { return this.GetPropertyValue<bool>( this.GetPropertyName() ); }
			set { this.SetPropertyValue( this.GetPropertyName(), value ); }
		}
		#endregion
		/// ShowActionOnlyIfAvailable - Determines if this action should be showed only if this action available for the current record
		[NodePropertyDefinition]
		[Category( "Grid" )]
		[BaseDesignerNodeDefaultValueResolver( "" )]
		[BaseDesignerNodeVisibleResolver( BaseDesignerNodeResolverEvent.OnParentChange )]
		public bool ShowActionOnlyIfAvailable
		{
			// Default comes from the designer settings; HasConditionalVisibility uses it together
			// with the row selection mode.
			get { return this.GetPropertyValue<bool>( this.GetPropertyName() ); }
			set { this.SetPropertyValue( this.GetPropertyName(), value ); }
		}

		/// <summary>
		/// Returns true with a value for each handled property; Theme returns false when no default
		/// class can be resolved, and unknown names go to the base class.
		/// </summary>
		public override bool GetDefaultValue( string propertyName, IPropertyBag properties, out object value )
		{
			switch( propertyName )
			{
				case "Type":
				{
					value = null;
					// Grid column actions default to Text because Button is rejected there by
					// IsValid and by both generators.
					if( Parent is GridColumnsNode )
					{
						value = ActionTypeEnum.Text;
					}
					else
					{
						// An ActionsNode parent can supply its own default type; a null answer
						// falls back to Button.
						if( Parent is ActionsNode )
							value = ( Parent as ActionsNode ).GetDefaultActionType();

						if( value == null )
							value = ActionTypeEnum.Button;
					}
					break;
				}
				case "Theme":
				{
					// A null theme is reported as "no default" instead of stored as a value.
					value = GetThemeDefaultValue();
					return value != null;
				}
				case "ImageColumnWidth":
				{
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
					break;
				}
				case "ShowActionOnlyIfAvailable":
				{
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
					break;
				}
				case "ShowInExtraSmall":
				{
					// Reads from the property bag being resolved, not from this node's getters, so
					// the cascade follows pending values.
					value = properties.GetPropertyValue<bool>( "ShowInSmall" );
					break;
				}
				case "ShowInSmall":
				{
					value = properties.GetPropertyValue<bool>( "ShowInMedium" );
					break;
				}
				case "ShowInMedium":
				{
					value = properties.GetPropertyValue<bool>( "ShowInLarge" );
					break;
				}
				case "MoveToOverflowMenu":
				{
					value = "Never";	//possible values: "Always", "When too small", "Never".
					break;
				}
				case "Tooltip":
				{
					// Image actions get a tooltip built from InternalName by inserting a space at
					// each lowercase-to-uppercase boundary, e.g. "DeleteRecord" gives "Delete
					// Record"; other types get an empty tooltip.
					if( properties.GetPropertyValue<ActionTypeEnum>( "Type" ) != ActionTypeEnum.Image )
						value = string.Empty;
					else
						value = Regex.Replace( properties.GetPropertyValue<string>( "InternalName" ), "([a-z])([A-Z])", "$1 $2" );
					break;
				}
				default:
				{
					value = null;
					return base.GetDefaultValue( propertyName, properties, out value );
				}
			}

			return true;
		}

		/// <summary>
		/// Resolved in two stages: first a class defined by the layout through an ActionsNode
		/// parent, chosen by Type; then, if that gave null, a fixed class chosen by
		/// GetEffectiveActionType.
		/// </summary>
		private object GetThemeDefaultValue()
		{
			object value = null;

			if( Parent is ActionsNode )
			{
				ActionsNode actionsParent = Parent as ActionsNode;

				switch( Type )
				{
					case ActionTypeEnum.Image:
						{
							value = actionsParent.GetLayoutDefinedImageClassValue();
							break;
						}
					case ActionTypeEnum.Text:
						{
							value = actionsParent.GetLayoutDefinedTextClassValue();
							break;
						}
					case ActionTypeEnum.Button:
						{
							value = actionsParent.GetLayoutDefinedButtonClassValue();
							break;
						}
				}
			}

			// Runs for any parent that is not an ActionsNode and whenever the layout defines no
			// class for the type.
			if( value == null )
			{
				switch( GetEffectiveActionType() )
				{
					case ActionTypeEnum.Image:
						{
							value = new ClassType( Model, "Image_Action" );
							break;
						}
					case ActionTypeEnum.Text:
						{
							// Text actions get a ClassType with an empty class name rather than
							// null.
							value = new ClassType( Model, "" );
							break;
						}
					case ActionTypeEnum.Button:
						{
							// A button in the "Downloads Section" of a grid's actions takes the
							// global export action's ButtonClass, or a null class name when no
							// export action is set.
							if( Parent is ActionsNode && Parent.Parent is BaseGridNode && Position == "Downloads Section" )
							{
								var exportAction = GlobalSettings.ExportStandardAction;
								value = new ClassType( Model, exportAction == null ? null : exportAction.ButtonClass );
							}
							else if( ( FormDesignerPart.RootElement as WebFormNode ).WebFormGenerator != WebFormGenerators_Enum.Kb2 )
							{
								value = new ClassType( Model, "Button_Standard" );
							}
							else
							{
								value = new ClassType( Model, "LanviRaButton_MainAction" );
							}
							break;
						}
				}
			}

			return value;
		}
		/// <summary>
		/// Visibility depends mostly on the parent chain; names not listed here go to the base
		/// class.
		/// </summary>
		public override bool IsVisibleProperty( string propertyName, IPropertyBag propertyBag )
		{
			switch( propertyName )
			{
				case "ImageColumnWidth":
				{
					// Only image actions placed directly in grid columns show a column width.
					if( propertyBag.GetPropertyValue<ActionTypeEnum>( "Type" ) != ActionTypeEnum.Image )
						return false;
					return this.Parent is GridColumnsNode;
				}
				case "Type":
				case "Theme":
				case "ReturnOnClick":
				{
					// Actions inside an ActionGroupNode hide these three properties.
					return !( this.Parent is ActionGroupNode );
				}
				case "Region":
				{
					// Region and Position exclude each other: both need an ActionsNode parent, and
					// the grandparent being a grid picks Position over Region.
					if( !( this.Parent is ActionsNode ) )
						return false;
					return !( this.Parent.Parent is BaseGridNode );
				}
				case "Position":
				{
					if( !( this.Parent is ActionsNode ) )
						return false;
					return this.Parent.Parent is BaseGridNode;
				}
				case "MoveToOverflowMenu":
				{
					return this.Parent is GridColumnsNode;
				}
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
				{
					// Shown only for the Kb2 generator. Outside grid columns they are always
					// shown; inside them only while MoveToOverflowMenu, read from this node rather
					// than the bag, is "Never".
					if( ( FormDesignerPart.RootElement as WebFormNode ).WebFormGenerator != WebFormGenerators_Enum.Kb2 )
						return false;
					if( !( this.Parent is GridColumnsNode ) )
						return true;
					return MoveToOverflowMenu == "Never";
				}

				case "ShowActionOnlyIfAvailable":
				{
					// Visible for actions in a grid's ActionsNode, either directly or through an
					// ActionGroupNode in that ActionsNode.
					if( this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode )
						return true;
					if( this.Parent is ActionGroupNode && this.Parent.Parent is ActionsNode && this.Parent.Parent.Parent is BaseGridNode )
						return true;
					return false;
				}
			}

			return base.IsVisibleProperty( propertyName, propertyBag );
		}

		/// <summary>
		/// Button is the only Type rejected, and only under grid columns; any Theme value is
		/// accepted.
		/// </summary>
		public override bool IsValid( string propertyName, IPropertyBag propertyBag, object value )
		{
			switch( propertyName )
			{
				case "Type":
				{
					if( (ActionTypeEnum)value == ActionTypeEnum.Button && this.Parent is GridColumnsNode )
						return false;
					return true;
				}

				case "Theme":
				{
					return true;
				}
			}


			return base.IsValid( propertyName, propertyBag, value );
		}

		/// <summary>
		/// Only adds the element-position warning to output; it always returns true, so validation
		/// never fails here.
		/// </summary>
		protected override bool InternalValidateData( OutputMessages output )
		{
			ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion( this, output );

			return true;
		}

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when InternalName is null or empty.
				return ( String.IsNullOrEmpty( InternalName ) ) ? base.InternalCaption : InternalName;
			}
		}

		#region IWebFormAction Members
		/// <summary>
		/// The interface id is the node's Name, while GetName returns InternalName.
		/// </summary>
		string IWebFormAction.Id
		{
			get { return Name; }
		}

		bool IWebFormAction.ShouldBeGenerated
		{
			get { return true; }
		}
		#endregion
		#region Web Forms Generation
		/// <summary>
		/// Builds markup with the WebForm helpers. Actions in an ActionGroupNode produce an empty
		/// string, grid-column actions become grid variables, and the rest become a button, image
		/// or read-only variable. The event name is the generated "Event" name when EventType is
		/// Enter and the literal "Enter" otherwise.
		/// </summary>
		public override string GetWebForm( WebFormPart webFormPart )
		{
			StringBuilder generatedOutput = new StringBuilder();
			string colClassValue;
			Dictionary<string, object> parmsGrid;
			Dictionary<string, object> parms;

			if( this.Parent is ActionGroupNode )
				return generatedOutput.ToString();

			if( this.Parent is GridColumnsNode )
			{
				parmsGrid = new Dictionary<string, object>();

				switch( Type )
				{
					case ActionTypeEnum.Text:
					{
						// Text actions in grids are read-only variable columns that raise the
						// event on click.
						parmsGrid["eventGX"] = EventType == ParmEvent.Enter ? GetEventNameFromId( "Event" ) : "Enter";
						parmsGrid["ColReadOnly"] = true;
						parmsGrid["ReturnOnClick"] = ReturnOnClick;

						generatedOutput.Append( WebForm.GridVariable( GetVariableNameFromId( "Action" ), Theme.ToString(), string.Empty, true, null, parmsGrid ) );
						break;
					}
					case ActionTypeEnum.Image:
					{
						// A width of 0 leaves the column auto-resizing.
						if( ImageColumnWidth > 0 )
						{
							parmsGrid["ColAutoResize"] = false;
							parmsGrid["ColWidth"] = ImageColumnWidth;
						}

						parmsGrid["eventGX"] = EventType == ParmEvent.Enter ? GetEventNameFromId( "Event" ) : "Enter";
						parmsGrid["ReturnOnClick"] = ReturnOnClick;

						if( AlternateText != null )
							parmsGrid.Add( "alt", AlternateText );

						generatedOutput.Append( WebForm.GridVariable( GetVariableNameFromId( "Action" ), Theme.ToString(), string.Empty, true, null, parmsGrid ) );
						break;
					}
					case ActionTypeEnum.Button:
					{
						// Grids cannot host buttons; IsValid blocks this choice in the designer as
						// well.
						throw new WebPanelDesignerException( Messages.PELRETECButtonActionNotAllowedInGrid );
					}
				}
			}
			else
			{
				switch( Type )
				{
					case ActionTypeEnum.Button:
					{
						colClassValue = Theme.ToString();

						parms = new Dictionary<string, object>();
						parms.Add( "title", Tooltip );

						generatedOutput.Append( WebForm.Button( GetControlNameFromId( "ActionControl" ), colClassValue, Caption,
																EventType == ParmEvent.Enter ? GetEventNameFromId( "Event" ) : "Enter",
																parms ) );
						break;
					}
					case ActionTypeEnum.Image:
					{
						colClassValue = Theme.ToString();

						// A missing reference, or one that does not resolve to an Image, leaves
						// the image name empty.
						KBObjectReference img = Image;
						Image image = null;
						string imageName = string.Empty;

						if( img != null )
							image = img.GetKBObject( FormDesignerPart.Model ) as Image;

						if( image != null )
							imageName = image.Key.ToString();

						parms = new Dictionary<string, object>();
						if( AlternateText != null )
							parms.Add( "alt", AlternateText );

						generatedOutput.Append( WebForm.Image( GetControlNameFromId( "ActionControl" ), colClassValue, imageName,
															   EventType == ParmEvent.Enter ? GetEventNameFromId( "Event" ) : "Enter",
															   Tooltip, parms ) );
						break;
					}
					case ActionTypeEnum.Text:
					{
						// Only the Text branch guards against a null Theme.
						colClassValue = ( Theme == null ) ? string.Empty : Theme.ToString();

						parms = new Dictionary<string, object>();
						parms.Add( "eventGX", EventType == ParmEvent.Enter ? GetEventNameFromId( "Event" ) : "Enter" );
						parms.Add( "ReadOnly", true );
						parms.Add( "title", Tooltip );

						generatedOutput.Append( WebForm.Variable( GetVariableNameFromId( "Action" ), colClassValue, null, parms ) );
						break;
					}
				}
			}
			return generatedOutput.ToString();
		}

    /// <summary>
    /// Builds grid-column markup from GetEffectiveActionType with WebLayoutHelper, attaching the
    /// responsive or combo column classes as ColumnClass.
    /// </summary>
    internal string GenerateActionInGrid()
    {
      StringBuilder generatedOutput = new StringBuilder();
      Dictionary<string, object> parms = new Dictionary<string, object>();
      CssClasses columnClasses = GetColumnClassListForAction();

      switch( GetEffectiveActionType() )
      {
        case ActionTypeEnum.Image:
          if( ImageColumnWidth > 0 )
          {
            parms["ColAutoResize"] = false;
            parms["ColWidth"] = ImageColumnWidth;
          }

          parms["eventGX"] = EventType == ParmEvent.Enter ? GetEventNameFromId( "Event" ) : "Enter";
          parms["ReturnOnClick"] = ReturnOnClick;
          parms["ColumnClass"] = columnClasses.GetValueForWebFormProperty();

          if( AlternateText != null )
            parms.Add( "alt", AlternateText );

          generatedOutput.Append( WebLayoutHelper.SimpleGridVariable( GetVariableNameFromId( "Action" ), Theme.ToString(), string.Empty, null, parms ) );
          break;

        case ActionTypeEnum.Text:
          parms["eventGX"] = EventType == ParmEvent.Enter ? GetEventNameFromId( "Event" ) : "Enter";
          parms["ColReadOnly"] = true;
          parms["ReturnOnClick"] = ReturnOnClick;
          // Only Text columns carry ColVisible from the node's Visible value.
          parms["ColVisible"] = Visible;
          parms["ColumnClass"] = columnClasses.GetValueForWebFormProperty();

          // K2BT_TextAction is added to the theme classes through AddUniqueWord; a null Theme
          // starts from an empty string.
          string columnClassValue = UniqueWordList.AddUniqueWord( ( Theme == null ) ? String.Empty : Theme.ToString(), "K2BT_TextAction" );

          generatedOutput.Append( WebLayoutHelper.SimpleGridVariable( GetVariableNameFromId( "Action" ), columnClassValue, string.Empty, null, parms ) );
          break;

        case ActionTypeEnum.Button:
          throw new WebPanelDesignerException( Messages.PELRETECButtonActionNotAllowedInGrid );
      }

      return generatedOutput.ToString();
    }

    /// <summary>
    /// Actions in an ActionGroupNode get an invisible action column plus the group's column class
    /// and, when the general settings ask for it, the row-hover class. All other actions get
    /// responsive classes built from the overflow option and the four ShowIn flags.
    /// </summary>
    private CssClasses GetColumnClassListForAction()
    {
      CssClasses classAttributes;

      // When the grid contains ActionGroupNodes, the action columns need the class InvisibleColumn
      if( this.Parent is ActionGroupNode )
      {
        classAttributes = new CssClasses();
        classAttributes.AddClass( "K2BT_InvisibleColumn" );
        classAttributes.AddClass( "ActionColumn" );
        classAttributes.AddClass( ( this.Parent as ActionGroupNode ).GetGridActionColumnClass() );

        // The hover class is added only when GridActionsVisibility in the general settings is
        // AtRowHover.
        if( SELDAZOGeneralSettings.GetSELDAZOGeneralSettings( Model ).GetPropertyValue<GridActionsVisibility>( "GridActionsVisibility" ) == GridActionsVisibility.AtRowHover )
        {
          classAttributes.AddClass( "ActionVisibleOnRowHover" );
        }
      }
      else
      {
        classAttributes = WebLayoutHelper.GetResponsiveColumnClassesForAction( FormDesignerPart.Model, MoveToOverflowMenu, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge );
      }

      return classAttributes;
    }

    /// <summary>
    /// Appends the responsive class for the given type to baseTheme after a space and renders an
    /// image, button or label-less read-only variable. Any other type returns null. The instance
    /// overload below feeds it.
    /// </summary>
    public static string GenerateActionOutsideGrid( ActionTypeEnum actionType, string baseTheme, Image image, string controlName, string variableName, string caption, string eventName, string tooltip, string alternateText,
      bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge )
    {
      string themeClass;
      string imageName;
      Dictionary<string, object> imageParameters;
      Dictionary<string, object> actionParameters;
      
      switch( actionType )
      {
        case ActionTypeEnum.Image:
          themeClass = baseTheme;

          themeClass = themeClass + " " + ( WebLayoutHelper.GetResponsiveImageClass( ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge ) );

          // A null image renders with an empty image name.
          imageName = ( image != null ) ? image.Key.ToString() : string.Empty;

          imageParameters = new Dictionary<string, object>();

          imageParameters.Add( "eventGX", eventName );
          imageParameters.Add( "title", tooltip );

          if( alternateText != null )
            imageParameters.Add( "alt", alternateText );
          
          return WebLayoutHelper.Image( controlName, themeClass, imageName, imageParameters );

        case ActionTypeEnum.Button:
          themeClass = baseTheme + " " + ( WebLayoutHelper.GetResponsiveButtonClass( ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge ) );

          actionParameters = new Dictionary<string, object>();

          actionParameters.Add( "title", tooltip );

          return WebLayoutHelper.Button( controlName, themeClass, caption, eventName, actionParameters );

        case ActionTypeEnum.Text:
          themeClass = baseTheme + " " + ( WebLayoutHelper.GetResponsiveAttributeClass( ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge ) );
          
          actionParameters = new Dictionary<string, object>();

          actionParameters.Add( "eventGX", eventName );
          actionParameters.Add( "ReadOnly", true );
          actionParameters.Add( "title", tooltip );
          // Set to "None" so the variable renders without a label.
          actionParameters["labelPosition"] = "None";

          return WebLayoutHelper.Variable( variableName, themeClass, string.Empty, null, actionParameters );

        default:
          return null;
      }
    }

    /// <summary>
    /// Collects only the arguments the current Type needs; the others stay null, e.g. Text leaves
    /// controlName unset and uses variableName instead.
    /// </summary>
    private string GenerateActionOutsideGrid()
    {
      Image image = null;
      string themeClass = null;
      string variableName = null;
      string controlName = null;
      string eventName = null;

      switch( Type )
      {
        case ActionTypeEnum.Button:
          themeClass = Theme.ToString();
          controlName = GetControlNameFromId( "ActionControl" );
          eventName = ( this.EventType == ParmEvent.Enter ) ? GetEventNameFromId( "Event" ) : "Enter";
          break;

        case ActionTypeEnum.Image:
          if( this.Image != null )
            image = this.Image.GetKBObject( FormDesignerPart.Model ) as Image;
          eventName = ( this.EventType == ParmEvent.Enter ) ? GetEventNameFromId( "Event" ) : "Enter";
          themeClass = Theme.ToString();
          controlName = GetControlNameFromId( "ActionControl" );
          break;

        case ActionTypeEnum.Text:
          themeClass = UniqueWordList.AddUniqueWord( ( Theme == null ) ? string.Empty : Theme.ToString(), "K2BT_TextAction" );
          variableName = GetVariableNameFromId( "Action" );
          eventName = ( this.EventType == ParmEvent.Enter ) ? GetEventNameFromId( "Event" ) : "Enter";
          break;
      }

      return GenerateActionOutsideGrid( Type, themeClass, image, controlName, variableName, Caption, eventName, this.Tooltip, this.AlternateText, this.ShowInExtraSmall, this.ShowInSmall,
              this.ShowInMedium, this.ShowInLarge );
    }

    #endregion

    #region WebForm.IAbstractWebFormGenerator Members

    /// <summary>
    /// Combo actions cannot produce markup of their own and throw. The rest are routed by whether
    /// the parent is a GridColumnsNode.
    /// </summary>
    public override string GetAbstractWebForm( WebFormPart webFormPart )
    {
      if( !( this.Parent is ActionGroupNode ) )
      {
        if( !( this.Parent is GridColumnsNode ) )
          return this.GenerateActionOutsideGrid();
        else
          return this.GenerateActionInGrid();
      }
      else
        throw new WebPanelDesignerException( Messages.PELRETECCannotGenerateWebFormForActionInCombo );
    }
    /// <summary>
    /// Emits an event-code line that sets "&amp;&lt;action variable&gt;.ColumnHeaderClass"; without
    /// the Kb2 generator the assigned class list is empty.
    /// </summary>
    internal void AppendColumnHeaderInitialization( StringBuilder sb )
    {
			string posMessageClass;
			
			posMessageClass = "&" + GetVariableNameFromId( "Action" );
			CssClasses clsType;

			if( ( FormDesignerPart.RootElement as WebFormNode ).WebFormGenerator == WebFormGenerators_Enum.Kb2 )
			{
				clsType = GetColumnClassListForAction();
			}
			else
			{
				clsType = new CssClasses();
			}
			String classToSetControl = clsType.GetValueForEventCodeAssignment();

			sb.AppendLine( posMessageClass + ".ColumnHeaderClass = " + classToSetControl );
		}

		#endregion

		#region Grids Generation
		/// <summary>
		/// Same as the header version, but it assigns ColumnClass and adds rowClass to the list
		/// when it is non-empty.
		/// </summary>
		public void AppendConditionalCellClassCode( StringBuilder sb, string rowClass )
		{
			var totalCondition = "&" + ( GetVariableNameFromId( "Action" ) );

			CssClasses classAttributes;

			if( ( FormDesignerPart.RootElement as WebFormNode ).WebFormGenerator == WebFormGenerators_Enum.Kb2 )
			{
				classAttributes = GetColumnClassListForAction();
			}
			else
			{
				classAttributes = new CssClasses();
			}

			if( !string.IsNullOrEmpty( rowClass ) )
				classAttributes.AddClass( rowClass );

			String classToSetControl = classAttributes.GetValueForEventCodeAssignment();

			sb.AppendLine( totalCondition + ".ColumnClass = " + classToSetControl );
		}
		#endregion

		/// <summary>
		/// Returns the visibility test used in event code: the control name for Button and Image,
		/// "&amp;" plus the variable name for Text, followed by ".Visible = True".
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			const string conditionEnd = ".Visible = True";

			switch( Type )
			{
				case ActionTypeEnum.Button:
				case ActionTypeEnum.Image:
				{
					return GetControlNameFromId( "ActionControl" ) + conditionEnd;
				}
				case ActionTypeEnum.Text:
				{
					return "&" + GetVariableNameFromId( "Action" ) + conditionEnd;
				}
				default:
				{
					throw new NotImplementedException( string.Format( Messages.VisiblityCheckConditionNotImplemented, InternalName ) );
				}
			}
		}

    public bool HasConditionalVisibility()
    {
      // True when a condition text exists, security is enabled, or the effective row selection is
      // not Individual while ShowActionOnlyIfAvailable is set. The int casts compare values of two
      // different enum types.
      return ( !string.IsNullOrEmpty( GetConditionText() ) || this.HasSecurityEnabled || ( ( int )EffectiveRowSelection() != ( int )RowSelections.Individual && ShowActionOnlyIfAvailable ) );
    }
		#region IAction MEMBERS

		/// <summary>
		/// Text actions, and image actions directly in grid columns, are addressed through their
		/// "&amp;" variable; buttons and other images through their control.
		/// </summary>
		internal override string ControlName
		{
			get
			{
				switch( GetEffectiveActionType() )
				{
					case ActionTypeEnum.Button:
					{
						return GetControlNameFromId( "ActionControl" );
					}
					case ActionTypeEnum.Image:
					{
						if( this.Parent is GridColumnsNode )
						{
							//Image type action must be shown as text when used inside a grid
							return string.Format( "&{0}", GetVariableNameFromId( "Action" ) );
						}
						else
						{
							return GetControlNameFromId( "ActionControl" );
						}
					}
					case ActionTypeEnum.Text:
					{
						return string.Format( "&{0}", GetVariableNameFromId( "Action" ) );
					}
					default:
					{
						throw new WebPanelDesignerException( string.Format( Messages.PELRETECErrorGettingControlNameForAction, this.Type ) );
					}
				}
			}
		}

		/// <summary>
		/// Matches the "Action" id passed to GetVariableNameFromId throughout this class.
		/// </summary>
		internal override string VariableInternalId
		{
			get { return "Action"; }
		}
		#endregion

		public override bool IsComboAction
		{
			get { return Parent is ActionGroupNode; }
		}

		/// <summary>
		/// Returns the owning grid for actions in grid columns, in an ActionGroupNode under grid
		/// columns, or inside a FreeStyleSection ancestor; otherwise null.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				//If the direct parent is a grid columns node, this is an inline actions grid, so no other logic needs to be checked.
				if( this.Parent is GridColumnsNode )
					return this.GetParent<BaseGridNode>();

				if( this.Parent is ActionGroupNode && this.Parent.Parent is GridColumnsNode )
					return this.GetParent<BaseGridNode>();

				// Finds the nearest FreeStyleSection ancestor; the grid is then taken from that
				// section's parents.
				FreeStyleSectionNode sectionNode = (FreeStyleSectionNode)this.SelectSingleElement( "ancestor::FreeStyleSection" );
				if( sectionNode != null )
				{
					return sectionNode.GetParent<BaseGridNode>();
				}
				return null;
			}
		}

		/// <summary>
		/// Same "ContainerTable" id as the ControlDef on the class, so the name follows its
		/// pattern.
		/// </summary>
		public override string GetTableContainerControlName()
		{
			return GetControlNameFromId( "ContainerTable" );
		}

		public override int GetHelpPageId()
		{
			// Fixed help page id for this node type.
			return 19952;
		}

    /// <summary>
    /// Returns InternalName, unlike IWebFormAction.Id, which returns Name.
    /// </summary>
    public string GetName()
    {
      return this.InternalName;
    }
  }
}
