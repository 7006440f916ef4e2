using System;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Types;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Udm.Framework;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef( "MainFilterResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.AlwaysVisible, "MainFilterResponsiveTable_{InternalName}", true)]
	[ControlDef( "FilterContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.AlwaysVisible, "FilterContainerTable_{InternalName}", true)]
	[ControlDef( "SearchButtonControl", ControlType_Enum.Table, ControlVisibilityType_Enum.AlwaysVisible, "SearchButtonControl_{InternalName}", true)]

	[NodeDefinition( "Filters", false, "LanviRa.Resources.Icons, Filters", typeof( LanviRa.Resources.Icons ), InternalNameVisible = false)]
	public class FiltersNode : BaseDesignerNode, IDescriptionsLayout, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, IGetRowsCells
	{
		#region Properties

		/// <summary>
		/// Gets or sets the descriptions layout.
		/// </summary>
		[NodePropertyDefinition(Values = "{Left;Top}")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string DescriptionsLayout
		{
			get { return GetPropertyValue<string>("DescriptionsLayout"); }
			set { SetPropertyValue("DescriptionsLayout", value); }
		}

		/// <summary>
		/// Gets the summary generator.
		/// </summary>
		/// <value>The summary generator.</value>
		[KBObjectReferenceSettingsAttribute( typeof( Jalnora.Genexus.Common.Objects.Procedure), AllowNone = true, AllowMissingObject = false )]
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		public KBObjectReference SummaryGenerator
		{
			get { return GetPropertyValue<KBObjectReference>( "SummaryGenerator" ); }
			set { SetPropertyValue( "SummaryGenerator", value ); }
		}

		/// <summary>
		/// Gets the summary empty state message.
		/// </summary>
		/// <value>The summary empty state message.</value>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public string SummaryEmptyStateMessage
		{
			get { return GetPropertyValue<string>( "SummaryEmptyStateMessage" ); }
			set { SetPropertyValue( "SummaryEmptyStateMessage", value ); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the clean filters action is included.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if the clean filters action is included; otherwise, <c>false</c>.
		/// </value>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool IncludeCleanFiltersAction
		{
			get { return GetPropertyValue<bool>( "IncludeCleanFiltersAction" ); }
			set { SetPropertyValue( "IncludeCleanFiltersAction", value ); }
		}

		#region Generic Filter

		/// <summary>
		/// Get/Set the value of filter include generic filter
		/// </summary>
		/// <value>
		/// Filter include generic filter
		/// </value>
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool IncludeGenericFilter
		{
			get { return GetPropertyValue<bool>( "IncludeGenericFilter" ); }
			set { SetPropertyValue( "IncludeGenericFilter", value ); }
		}

		/// <summary>
		/// Get/Set the value of filter GenericFilterConditionAttributes
		/// </summary>
		/// <value>
		/// Filter GenericFilterConditionAttributes
		/// </value>
		[Category("Generic Filter")]
		[KBObjectReferenceSettingsAttribute( typeof( Jalnora.Genexus.Common.Objects.Attribute), AllowNone = true, AllowMissingObject = false)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[NodePropertyDefinition( NotNull = false)]
		public AttributeReferenceList GenericFilterConditionAttributes
		{
			get { return GetPropertyValue<AttributeReferenceList>( "GenericFilterConditionAttributes" ); }
			set { SetPropertyValue( "GenericFilterConditionAttributes", value ); }
		}

		/// <summary>
		/// Get/Set the value of filter GenericFilterCondition
		/// </summary>
		/// <value>
		/// Filter GenericFilterCondition
		/// </value>
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("GenericFilterConditionAttributes")]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		public ConditionType GenericFilterCondition
		{
			get { return GetPropertyValue<ConditionType>( "GenericFilterCondition" ); }
			set { SetPropertyValue( "GenericFilterCondition", value ); }
		}

		/// <summary>
		/// Gets or sets the generic filter invite message.
		/// </summary>
		/// <value>The generic filter invite message.</value>
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public string GenericFilterInviteMessage
		{
			get { return GetPropertyValue<string>( "GenericFilterInviteMessage" ); }
			set { SetPropertyValue( "GenericFilterInviteMessage", value ); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the Generic Filter should save state when deactivated.
		/// </summary>
		/// <value><c>true</c> if [del filter save state];
		/// otherwise, <c>false</c>.</value>
		[Category("Generic Filter")]
		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue( true)]
		[BaseDesignerNodeVisibleResolver("IncludeGenericFilter")]
		public bool GenericFilterSaveState
		{
			get { return GetPropertyValue<bool>( "GenericFilterSaveState" ); }
			set { SetPropertyValue( "GenericFilterSaveState", value ); }
		}
		#endregion

		/// <summary>
		/// Get or set responsive sizes.
		/// </summary>
		/// <value>The responsive sizes.</value>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>( "ResponsiveSizes" ); }
			set { SetPropertyValue( "ResponsiveSizes", value ); }
		}

		/// <summary>
		/// Determines whether [is visible property] [the specified property name].
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="propertyBag">The property bag.</param>
		/// <returns>
		/// 	<c>true</c> if [is visible property] [the specified property name]; otherwise, <c>false</c>.
		/// </returns>
		public bool IsVisibleProperty( string propertyName, IPropertyBag propertyBag )
		{
			switch ( propertyName )
			{
				case "IncludeCleanFiltersAction":
					return LayoutSupportsCleanFiltersAction();
				case "GenericFilterConditionAttributes":
				case "GenericFilterInviteMessage":
				case "GenericFilterCondition":
				case "GenericFilterSaveState":
					// All generic filter detail properties are shown only when the generic filter
					// is both requested and supported by the layout.
					return ( ShouldIncludeGenericFilter() );
				case "IncludeGenericFilter":
					return LayoutSupportsGenericFilters();
				case "ResponsiveSizes":
					// Responsive sizes apply only to the non-abstract generators. For abstract
					// forms the property is hidden.
					return ( ( (FormDesignerPart)this.FormDesignerPart ).RootElement as WebFormNode ).WebFormGenerator != WebFormGenerators_Enum.Abstract;
			}
			// Every property that declares a visibility resolver must be handled above. An unknown
			// name is treated as a designer error rather than defaulting to visible.
			throw new WebPanelDesignerException( string.Format( LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path ) );
		}

		/// <summary>
		/// Gets the default value.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="properties">The properties.</param>
		/// <param name="value">The value.</param>
		/// <returns>True if a value</returns>
		public bool GetDefaultValue( string propertyName, IPropertyBag properties, out object value )
		{
			value = null;
			WebPanelDesignerSettings settings = ( (FormDesignerPart)this.FormDesignerPart ).GetSettingsProperties<WebPanelDesignerSettings>();

			switch ( propertyName )
			{
				case "DescriptionsLayout":
					value = settings.FilterDescriptionLayout;
					return true;
				case "GenericFilterCondition":
					// The default condition is derived from the grid's generic search field
					// variable and from the condition attributes currently chosen. Changing those
					// attributes therefore changes this default.
					value = ConditionsHelper.GetDefaultConditionForStringSearch( (KBModel)this.Model, this.Parent.GetVariableNameFromId( "LanviRaGenericSearchField" ), GenericFilterConditionAttributes );
					return true;
				case "IncludeCleanFiltersAction":
					value = SELDAZOGeneralSettings.Instance.GetPropertyValue<bool>( "IncludeCleanFiltersAction" );
					return true;
				case "ResponsiveSizes":
					value = WebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection( this );
					break;
				case "SummaryEmptyStateMessage":
					value = settings.SummaryEmptyStateMessage;
					return true;
				case "SummaryGenerator":
					// When the summary render setting is Default, the generator comes from the
					// designer settings. Otherwise the procedure is looked up by name. If that
					// procedure does not exist in the model, the value stays null but the method
					// still returns true, so the property defaults to no generator.
					if ( SELDAZOGeneralSettings.GetSELDAZOGeneralSettings( (KBModel)this.Model ).GetPropertyValue<FilterSummaryRender_Enum>( "FilterSummaryRender" ) == FilterSummaryRender_Enum.Default )
						value = settings.DefaultSummaryGenerator;
					else
					{
						var tagsProcedure = Jalnora.Genexus.Common.Objects.Procedure.Get( (KBModel)this.Model, new QualifiedName( "SELDAZOGetTagCollectionForFilterValues" ) );
						if ( tagsProcedure != null )
							value = new KBObjectReference( tagsProcedure );
					}
					return true;
				case "IncludeGenericFilter":
					value = settings.IncludeGenericFilter;
					return true;
				case "GenericFilterInviteMessage":
					value = settings.GenericFilterInviteMessage;
					return true;
				case "GenericFilterConditionAttributes":
					value = GetConditionAttributesDefaultValue();
					return true;
				default:
					// As with visibility, a property that declares a default resolver but has no
					// case here raises an error instead of silently getting no default.
					throw new WebPanelDesignerException( string.Format( LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path ) );
			}
			// Only the ResponsiveSizes case breaks out of the switch to reach this line, so it
			// reports success only when a default was computed. Every other case returns true even
			// when its value is null.
			return ( value != null );
		}

		/// <summary>
		/// Gets the condition attributes default value.
		/// </summary>
		/// <returns></returns>
		private AttributeReferenceList GetConditionAttributesDefaultValue()
		{
			// The list is always returned, even when it is empty or the parent is not a grid node.
			// An empty list means there are no default condition attributes.
			AttributeReferenceList refAtts = new AttributeReferenceList();
			BaseGridNode parentGridNode = this.Parent as BaseGridNode;
			if ( parentGridNode != null )
			{
				//Adding Grid's attributes
				foreach ( IGridAttributeNode att in parentGridNode.GridAttributes.Where( v => v.Visible ) )
				{
					var gridAtt = att;//In .Net 2.0 foreach iterator gets captured and remains with the last value when executing the "AddAttribute" method therefore we're applying this fix.
					var attDesigner = gridAtt.Attribute.GetKBObject( this.FormDesignerPart.Model ) as Jalnora.Genexus.Common.Objects.Attribute;

					// Formula attributes are skipped so that the generic search condition is never
					// built on them.
					if ( attDesigner.GetPropertyValue<bool>( "idATTISFORMULA" ) )
					{
						continue;
					}
					// Only character, varchar, long varchar and date attributes are offered as
					// defaults for the generic text search. Other types are ignored.
					if ( attDesigner.Type == eDBType.VARCHAR || attDesigner.Type == eDBType.CHARACTER || attDesigner.Type == eDBType.DATE || attDesigner.Type == eDBType.LONGVARCHAR )
					{
						// Check if the attribute is not already added
						if ( refAtts.ReferencedAttributes.All( refAtt => refAtt.EntityKey != gridAtt.Attribute.EntityKey ) )
						{
							refAtts.ReferencedAttributes.Add( gridAtt.Attribute );
						}
					}
				}

				// Adding Grid's variables
				foreach ( IGridVariableNode var in parentGridNode.GridVariables.Where( v => v.ShouldLoadFromAttribute() && v.Visible ) )
				{
					// Variables contribute the attribute they are based on. The filter on the
					// enclosing loop means only visible variables that load from an attribute
					// reach this point.
					var attDesigner = var.BasedOn.GetTypedObject( this.FormDesignerPart.Model ) as Jalnora.Genexus.Common.Objects.Attribute;
					if ( attDesigner.GetPropertyValue<bool>( "idATTISFORMULA" ) )
					{
						continue;
					}
					if ( attDesigner.Type == eDBType.VARCHAR || attDesigner.Type == eDBType.CHARACTER || attDesigner.Type == eDBType.DATE || attDesigner.Type == eDBType.LONGVARCHAR )
					{
						// Check if the attribute is not already added
						if ( refAtts.ReferencedAttributes.All( refAtt => refAtt.EntityKey != var.BasedOn.ObjKey ) )
						{
							refAtts.ReferencedAttributes.Add( new KBObjectReference( attDesigner ) );
						}
					}
				}
			}
			return refAtts;
		}

		#endregion

		#region HTML Generation

		/// <summary>
		/// Gets the rows and cells. Used to create the html table layout.
		/// </summary>
		/// <returns>Returns certain rows and cells.</returns>
		public string[][] GetRowsCells()
		{
			return WebFormHelper.GetRowsCells( this );
		}

		/// <summary>
		/// Generates the filters web form.
		/// </summary>
		/// <param name="eventName">Name of the event.</param>
		/// <param name="sb">The SB.</param>
		/// <param name="webFormPart">The web form part.</param>
		private void GenerateFiltersWebForm( string eventName, ref StringBuilder sb, WebFormPart webFormPart )
		{
			WebPanelDesignerSettings settings = ( (FormDesignerPart)this.FormDesignerPart ).GetSettingsProperties<WebPanelDesignerSettings>();
			string generateSearchButtonWF;

			sb.Append( Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection() );
			sb.Append( Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection( "Section_FiltersHeader" ) );
			sb.Append( Jalnora.Genexus.Common.Helpers.WebForm.TextBlock( string.Empty, "TextBlock_FilterTitleEDWPD", settings.Filters ) );
			sb.Append( Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection() );
			sb.Append( Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection() );
			sb.Append( Jalnora.Genexus.Common.Helpers.WebForm.BeginTable( "", "FilterContainerTable" ) );
			sb.Append( "<TR><TD>" );
			WebFormHelper.GenerateAttributesInFormSection( this, ref sb, webFormPart, "Table_NoSkipFilters" );
			if ( this.ShouldGenerateSearchButton() )
			{
				generateSearchButtonWF = GenerateSearchButtonWebForm( eventName, settings );
				// Any layout value other than exactly "Right", including null, puts the search
				// button on a new row below the filters. "Right" puts it in a second cell of the
				// same row.
				if ( settings.SearchButtonLayout != "Right" )
				{
					sb.Append( "</TD></TR>" );
					sb.Append( "<TR><TD class=\"SearchButtonCell\">" );
					sb.Append( generateSearchButtonWF );
				}
				else
				{
					sb.Append( "</TD><TD class=\"SearchButtonCell\">" );
					sb.Append( generateSearchButtonWF );
				}
			}
			// This closes whichever cell is open last: the attributes cell when no button is
			// generated, or the search button cell otherwise.
			sb.Append( "</TD></TR>" );
			sb.Append( Jalnora.Genexus.Common.Helpers.WebForm.EndTable() );

			sb.Append( Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection() );
			sb.Append( Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection() );
		}

		/// <summary>
		/// Generates the search button web form.
		/// </summary>
		/// <param name="eventName">Name of the event.</param>
		/// <param name="settings">The settings.</param>
		/// <returns></returns>
		private static string GenerateSearchButtonWebForm( object eventName, object settings )
		{
			string ret;
			Dictionary<string, object> propertiesForSearchButton;

			// An image is used when an image is configured. The tooltip becomes the alt text only
			// when it is not empty. Without an image, a plain button with the search caption is
			// generated.
			if ( ( (WebPanelDesignerSettings)settings ).SearchButtonImage != null )
			{
				propertiesForSearchButton = new Dictionary<string, object>();
				if ( !string.IsNullOrEmpty( ( (WebPanelDesignerSettings)settings ).SearchButtonTooltip ) )
				{
					propertiesForSearchButton.Add( "alt", ( (WebPanelDesignerSettings)settings ).SearchButtonTooltip );
				}
				ret = Jalnora.Genexus.Common.Helpers.WebForm.Image( "", ( (WebPanelDesignerSettings)settings ).SearchButtonClass.ToString(), ( (WebPanelDesignerSettings)settings ).SearchButtonImage.ToString(), (string)eventName, ( (WebPanelDesignerSettings)settings ).SearchButtonTooltip, propertiesForSearchButton );
			}
			else
			{
				ret = Jalnora.Genexus.Common.Helpers.WebForm.Button( "", ( (WebPanelDesignerSettings)settings ).SearchButtonClass.ToString(), ( (WebPanelDesignerSettings)settings ).Search, (string)eventName );
			}
			return ret;
		}

		/// <summary>
		/// Gets the web form.
		/// </summary>
		/// <param name="webFormPart"> Web Form Part</param>
		/// <returns>
		/// Returns the web form code.
		/// </returns>
		public string GetWebForm( WebFormPart webFormPart )
		{
			StringBuilder sb;
			BaseGridNode parentNode;

			sb = new StringBuilder();
			parentNode = this.Parent as BaseGridNode;
			// When the grid does not generate a search event, the filters are still rendered, and
			// the search button gets an empty event name.
			if ( parentNode.ShouldGenerateGridSearch() )
			{
				GenerateFiltersWebForm( parentNode.GetEventNameFromId( "GridSearch" ), ref sb, webFormPart );
			}
			else
			{
				GenerateFiltersWebForm( string.Empty, ref sb, webFormPart );
			}

			return sb.ToString();
		}

		/// <summary>
		/// Gets the hidden web form.
		/// </summary>
		/// <param name="webFormPart">The web form part.</param>
		/// <returns></returns>
		internal string GetHiddenWebForm( WebFormPart webFormPart )
		{
			var sb = new StringBuilder();
			sb.Append( Jalnora.SELDAZO.Common.Helpers.WebFormHelper.BeginSection() );
			// Only direct children are rendered as hidden fields, and each child is cast to
			// VariableNode. The initialization methods below instead walk all nested Variable
			// elements.
			foreach ( VariableNode var in this.Children )
			{
				sb.Append( var.GetHiddenWebForm() );
			}
			sb.Append( Jalnora.SELDAZO.Common.Helpers.WebFormHelper.EndSection() );
			return sb.ToString();
		}

		//Generar el cdigo html del formulario Web. Con Responsive.
		/// <summary>
		/// Gets the abstract web form.
		/// </summary>
		/// <param name="webFormPart">The web form part.</param>
		/// <returns></returns>
		public string GetAbstractWebForm( WebFormPart webFormPart )
		{
			WebPanelDesignerSettings settings = ( (FormDesignerPart)this.FormDesignerPart ).GetSettingsProperties<WebPanelDesignerSettings>();
			var sb = new StringBuilder();
			string generatedSearchButtonCode;

			WebFormNode rootNode = ( (FormDesignerPart)this.FormDesignerPart ).RootElement as WebFormNode;

			//MAIN_FILTERS_TABLE
			//START TABLE
			sb.Append( WebLayoutHelper.BeginResponsiveTable( settings.SearchButtonResponsiveSizes, this.GetControlNameFromId( "MainFilterResponsiveTable" ), "FilterContainerTable" ) );
			//START TABLE ROW
			sb.Append( WebLayoutHelper.BeginTableRow() );
			//START TABLE CELL
			sb.Append( WebLayoutHelper.BeginTableCell() );
			//TABLE ATTRIBUTES
			string containerTableName = this.GetControlNameFromId( "FilterContainerTable" );
			// The container table is registered as non-deletable on the root form so that it stays
			// in the generated layout while the attributes are placed inside it.
			rootNode.NonDeletableTables.Add( containerTableName );
			WebFormHelper.GenerateResponsiveAttributesInFormSection( containerTableName, this.ResponsiveSizes, this, ref sb, webFormPart );
			//END TABLE CELL
			sb.Append( WebLayoutHelper.EndTableCell() );


			if ( this.ShouldGenerateSearchButton() )
			{
				//GENERATE HTML FOR THE SEARCH BUTTON 
				generatedSearchButtonCode = GenerateSearchButtonAbstractForm( settings );

				// This applies the same "Right" rule as the HTML generator: any other value moves
				// the button to a new row.
				if ( settings.SearchButtonLayout != "Right" )
				{
					//AS A NEW ROW
					//END TABLE ROW
					sb.Append( WebLayoutHelper.EndTableRow() );
					//START TABLE ROW
					sb.Append( WebLayoutHelper.BeginTableRow() );
					//TABLE CELL ON NEW ROW
					sb.Append( WebLayoutHelper.BeginTableCell() );
					sb.Append( generatedSearchButtonCode );
					//END TABLE CELL
					sb.Append( WebLayoutHelper.EndTableCell() );
				}
				else
				{
					//AS ROW CELL
					//START TABLE CELL
					sb.Append( WebLayoutHelper.BeginTableCell() );
					sb.Append( generatedSearchButtonCode );
					//END TABLE CELL
					sb.Append( WebLayoutHelper.EndTableCell() );
				}
			}
			//END TABLE ROW
			sb.Append( WebLayoutHelper.EndTableRow() );
			//END TABLE
			sb.Append( WebLayoutHelper.EndTable() );

			return sb.ToString();
		}

		/// <summary>
		/// Generate the code of the Search Button
		/// </summary>
		/// <param name="settings">The <see cref="WebPanelDesignerSettings"/></param>
		/// <returns>Returns the html code of the search button.</returns>
		private string GenerateSearchButtonAbstractForm( WebPanelDesignerSettings settings )
		{
			string ret, eventName;
			Dictionary<string, object> propertiesForSearchButton;

			eventName = ( this.Parent as BaseGridNode ).GetEventNameFromId( "GridSearch" );
			if ( settings.SearchButtonImage != null )
			{
				propertiesForSearchButton = new Dictionary<string, object>();
				// The event is passed as a property here because the image helper takes no event
				// argument, unlike the button helper below.
				propertiesForSearchButton.Add( "eventGX", eventName );
				// The title is added even when the tooltip is empty. Alt is added only when the
				// tooltip has text.
				propertiesForSearchButton.Add( "title", settings.SearchButtonTooltip );

				if ( !string.IsNullOrEmpty( settings.SearchButtonTooltip ) )
				{
					propertiesForSearchButton.Add( "alt", settings.SearchButtonTooltip );
				}
				ret = WebLayoutHelper.Image( this.GetControlNameFromId( "SearchButtonControl" ), settings.SearchButtonClass.ToString(), settings.SearchButtonImage.ToString(), propertiesForSearchButton );
			}
			else
			{
				ret = WebLayoutHelper.Button( this.GetControlNameFromId( "SearchButtonControl" ), settings.SearchButtonClass.ToString(), settings.Search, eventName );
			}

			return ret;
		}

		/// <summary>
		/// Appends the start event before load state filter initialization code.
		/// </summary>
		/// <param name="sbStart">The sb start.</param>
		internal void AppendStartEventBeforeLoadStateFilterInitializationCode( StringBuilder sbStart )
		{
			// This runs before the saved state is loaded, so these initial values can be
			// overwritten by the loaded state.
			foreach ( VariableNode var in this.SelectElements( ".//Variable" ) )
			{
				var.AppendFilterInitializationCode( sbStart );
			}
		}

		/// <summary>
		/// Determines whether [contains filter] [the specified VAR].
		/// </summary>
		/// <param name="var">The VAR.</param>
		/// <returns>
		/// 	<c>true</c> if [contains filter] [the specified VAR]; otherwise, <c>false</c>.
		/// </returns>
		public bool ContainsFilter( VariableNode var )
		{
			return this.SelectElements( ".//Variable" ).Contains( var );
		}

		/// <summary>
		/// Appends the start event after load state initialization code.
		/// </summary>
		/// <param name="sbStart">The sb start.</param>
		internal void AppendStartEventAfterLoadStateInitializationCode( StringBuilder sbStart )
		{
			// This is computed once and not for each variable. Previous-value assignments are
			// emitted only for grids that generate previous-value filters.
			var isGridWithNavigationBar = this.GetParent<BaseGridNode>().ShouldGeneratePreviousValueFilters();
			foreach ( VariableNode var in this.SelectElements( ".//Variable" ) )
			{
				// For each variable, its multiple-filter start code is emitted before its
				// previous-value assignment, so the previous value captures the state after that
				// code runs.
				var.AppendMultipleFiltersStartCode( sbStart );

				if ( isGridWithNavigationBar )
				{
					var.AppendPreviousValueFilterAssignment( sbStart );
				}
			}
		}

		/// <summary>
		/// Gets the contains active filter condition for column.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns></returns>
		internal string GetContainsActiveFilterConditionForColumn( IGridItem item )
		{
			// Each condition is wrapped in parentheses so that its own operators do not mix with
			// the "or". When the column has no filters, the result is an empty string.
			return string.Join( " or ", this.GetColumnFiltersForColumn( item ).Select( var => "(" + var.GetIsActiveFilterCondition() + ")" ) );
		}

		/// <summary>
		/// Contains the column filters.
		/// </summary>
		/// <returns></returns>
		internal bool ContainsColumnFilters()
		{
			// This checks direct children only, using each variable's effective display setting
			// rather than its raw property.
			return this.GetChildrenByType<VariableNode>().Any( a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column );
		}
		/// <summary>
		/// Should generate Clear button.
		/// </summary>
		/// <returns></returns>
		internal bool ShouldGenerateCleanFilterAction()
		{
			var gridNode = this.GetParent<BaseGridNode>();
			// In abstract forms the clean filters action is never generated here, whatever the
			// property says.
			if ( ( ( (FormDesignerPart)this.FormDesignerPart ).RootElement as WebFormNode ).WebFormGenerator == WebFormGenerators_Enum.Abstract )
			{
				//In v18 abstract, we only support adding the clean filters action property in sections.
				return false;
			}
			if ( !this.IncludeCleanFiltersAction )
			{
				return false;
			}
			// This cast assumes the grid has a responsive layout object that resolves to a
			// LayoutObject.
			var packageObj = (LayoutObject)LayoutObjectCache.GetLayoutObject( gridNode.ResponsiveLayoutObject.EntityKey, this.Model );
			// Global support from the layout object takes precedence over the per-layout flags
			// below, so when it is set the filters layout is never computed.
			if ( packageObj.SupportsCleanFiltersActionGlobal )
			{
				return true;
			}
			FilterLayoutEnum filtersLayout = this.GetFiltersLayout();
			switch ( filtersLayout )
			{
				case FilterLayoutEnum.None:
					return false;
				case FilterLayoutEnum.Both:
					return packageObj.SupportsCleanFiltersActionCombined;
				case FilterLayoutEnum.Detailed:
					return packageObj.SupportsCleanFiltersActionOnlyDetailed;
				case FilterLayoutEnum.Generic:
					return packageObj.SupportsCleanFiltersActionOnlyGeneric;
				case FilterLayoutEnum.OffSection:
					return packageObj.SupportsCleanFiltersActionOnlyOffSection;
				default:
					return false;
			}

		}
		/// <summary>
		/// Determines whether [should generate search button].
		/// </summary>
		/// <returns>
		/// True if the serach button should be generated.
		/// </returns>
		public bool ShouldGenerateSearchButton()
		{
			//if the button is hidden by settings then should not generate and 
			//if the WebFormNode has the AUTOREFRESH
			//property on off then should generate a button.
			return !( ( FormDesignerPart ) this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()
				.HideSearchButton || !( ( (FormDesignerPart)this.FormDesignerPart ).RootElement as WebFormNode ).HasAutomaticRefresh();
		}

		#endregion
		/// <summary>
		/// Returns if the layout supports generic filters or not.
		/// </summary>
		/// <returns>True if supports generic filter, false otherwise.</returns>
		private bool LayoutSupportsGenericFilters()
		{
			// Abstract forms never support the generic filter, so both the property and the
			// generic filter layout are turned off.
			if ( ( ( (FormDesignerPart)this.FormDesignerPart ).RootElement as WebFormNode ).WebFormGenerator == WebFormGenerators_Enum.Abstract )
			{
				return false;
			}

			EntityKey rEntityKey = null;
			var layoutObjectReference = this.GetParent<BaseGridNode>().ResponsiveLayoutObject;
			if ( layoutObjectReference != null )
			{
				rEntityKey = layoutObjectReference.EntityKey;
			}

			// A missing layout reference or an unresolved layout object both mean the generic
			// filter is unsupported.
			object packageObj = LayoutObjectCache.GetLayoutObject( rEntityKey, this.Model );
			if ( packageObj == null )
			{
				return false;
			}

			return ( ( LayoutObject ) packageObj ).SupportsGenericFilters;
		}

		/// <summary>
		/// Checks if current layout settings support adding clean filters action property.
		/// </summary>
		/// <returns></returns>
		public bool LayoutSupportsCleanFiltersAction()
		{
			if ( ( ( (FormDesignerPart)this.FormDesignerPart ).RootElement as WebFormNode ).WebFormGenerator == WebFormGenerators_Enum.Abstract )
			{
				//In v18 abstract, we only support adding the clean filters action property in sections.
				return false;
			}

			var layoutObjectReference = this.GetParent<BaseGridNode>().ResponsiveLayoutObject;
			var packageObj = layoutObjectReference == null ? null : LayoutObjectCache.GetLayoutObject( layoutObjectReference.EntityKey, this.Model );
			// The property is offered whenever the layout defines at least one clean action
			// control, regardless of the current filters layout.
			return packageObj != null && ( packageObj as LayoutObject ).CleanActionControlList.Any();
		}

		/// <summary>
		/// Determines whether [should include generic filter].
		/// </summary>
		/// <returns></returns>
		internal bool ShouldIncludeGenericFilter()
		{
			// The user's choice is honoured only when the layout supports generic filters. A
			// layout change can therefore disable a filter that is still set to true.
			return IncludeGenericFilter && LayoutSupportsGenericFilters();
		}

		/// <summary>
		/// Gets the filters layout.
		/// </summary>
		/// <returns></returns>
		public FilterLayoutEnum GetFiltersLayout()
		{
			//If we have detailed filters, and generic ones, we're DetailedAndGeneric.
			if ( this.HasVisibleDetailedFilters() )
			{
				if ( this.ShouldIncludeGenericFilter() )
				{
					return FilterLayoutEnum.Both;
				}
				else
				{
					return FilterLayoutEnum.Detailed;
				}
			}
			//If we don't have detailed filters but we have generic ones.
			else if ( this.ShouldIncludeGenericFilter() )
			{
				return FilterLayoutEnum.Generic;
			}
			//If we have column filters.
			else if ( this.ContainsColumnFilters() )
			{
				return FilterLayoutEnum.OffSection;
			}
			return FilterLayoutEnum.None;
		}

		/// <summary>
		/// Determines whether [has visible filter variables].
		/// </summary>
		/// <returns></returns>
		internal bool HasVisibleFilterVariables()
		{
			// Column filters count as visible even when their own Visible flag is off, because
			// they render in the grid columns.
			var visibleFilterVariableNodes = SelectElements( ".//Variable" )
				.Where( v => ( (VariableNode) v ).Visible || ( (VariableNode) v ).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column );
			return visibleFilterVariableNodes.Any();
		}

		/// <summary>
		/// Determines whether [has visible detailed filters].
		/// </summary>
		/// <returns></returns>
		internal bool HasVisibleDetailedFilters()
		{
			// Detailed filters must be visible and not displayed in a column. Column filters are
			// handled by the OffSection layout.
			var visibleFilterVariableNodes = SelectElements( ".//Variable" )
				.Where( v => ( (VariableNode) v ).Visible && ( (VariableNode) v ).GetEffectiveDisplayInValue() != FilterDisplayIn_Enum.Column );
			return visibleFilterVariableNodes.Any();
		}

		/// <summary>
		/// Gets the column filters for column.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns></returns>
		internal IEnumerable<VariableNode> GetColumnFiltersForColumn( IGridItem item )
		{
			// Only direct child variables are considered. A nested variable is never matched to a
			// column.
			return this.GetChildrenByType<VariableNode>().Where( v => v.IsFilterForColumn( item ) );
		}

		/// <summary>
		/// Gets the help form id.
		/// </summary>
		/// <returns>Form Id for help.</returns>
		public override int GetHelpPageId()
		{
			return 20000;
		}
	}
}
