/*
 * Lists element names as flat public string constants on the static InstanceElements class, with
 * no nesting, methods or state. Each constant's value is exactly its identifier, in PascalCase.
 * For most names it therefore differs from the matching InstanceChildren value only in the case of
 * the first letter, and a case-sensitive comparison treats the two as different. Group, Columns,
 * Column, Tabs, Tab, AdvancedFilters and the two GeneXus90 constants are the exceptions, holding
 * the same text in both classes.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Helpers;
using Artech.Common;
using System.Windows.Forms;
using GarmeLin.SELDAZO.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common;
using Artech.Common.Diagnostics;

namespace GarmeLin.GarroTix
{
	#region Constants
	/// <summary>
	/// The regions each wrap a single constant and have no effect on the compiled code. Values are
	/// copied into callers at compile time, so a changed value needs those callers rebuilt.
	/// </summary>
	public static class InstanceElements
	{ 
		#region Instance
		public const string Instance = "Instance";
		#endregion

		#region Arguments
		/// <summary>
		/// Arguments and Argument are separate values; InstanceChildren uses lower-case arguments
		/// and argument for the same words.
		/// </summary>
		public const string Arguments = "Arguments";
		#endregion 

		#region Argument
		public const string Argument = "Argument";
		#endregion 

		#region Action
		public const string Action = "Action";
		#endregion

		#region ActionGroup
		public const string ActionGroup = "ActionGroup";
		#endregion

		#region Actions
		public const string Actions = "Actions";
		#endregion

		#region Attribute
		/// <summary>
		/// Attribute here holds Attribute, while the InstanceChildren values for it are attribute,
		/// so the two do not compare equal.
		/// </summary>
		public const string Attribute = "Attribute";
		#endregion

		#region Attributes
		public const string Attributes = "Attributes";
		#endregion

		#region ControlInfo
		public const string ControlInfo = "ControlInfo";
		#endregion ControlInfo

		#region Filter
		public const string Filter = "Filter";
		#endregion

		#region FilterAttribute
		/// <summary>
		/// FilterAttribute corresponds to the filterAttribute value shared by six InstanceChildren
		/// classes.
		/// </summary>
		public const string FilterAttribute = "FilterAttribute";
		#endregion

		#region PromptInItem
		public const string PromptInItem = "PromptInItem";
		#endregion PromptInItem

		#region GroupFilters
		public const string GroupFilters = "GroupFilters";
		#endregion

		#region TabsFilters
		public const string TabsFilters = "TabsFilters";
		#endregion

		#region TabFilter
		public const string TabFilter = "TabFilter";
		#endregion

		#region ColumnsFilters
		public const string ColumnsFilters = "ColumnsFilters";
		#endregion

		#region ColumnFilter
		public const string ColumnFilter = "ColumnFilter";
		#endregion

		#region FixedData
		public const string FixedData = "FixedData";
		#endregion

		#region Link
		public const string Link = "Link";
		#endregion Link

		#region PopOver
		public const string PopOver = "PopOver";
		#endregion

		#region Modes
		public const string Modes = "Modes";
		#endregion

		#region TabularModes
		/// <summary>
		/// TabularModes has no counterpart among InstanceChildren values, unlike Modes, which
		/// appears there as modes.
		/// </summary>
		public const string TabularModes = "TabularModes";
		#endregion

		#region Order
		public const string Order = "Order";
		#endregion

		#region SimpleOrder
		public const string SimpleOrder = "SimpleOrder";
		#endregion SimpleOrder

		#region Orders
		public const string Orders = "Orders";
		#endregion

		#region OrderAttribute
		/// <summary>
		/// OrderAttribute has no InstanceChildren counterpart; the Order class there lists
		/// attribute instead.
		/// </summary>
		public const string OrderAttribute = "OrderAttribute";
		#endregion OrderAttribute

		#region Parameter
		public const string Parameter = "Parameter";
		#endregion

		#region Parameters
		public const string Parameters = "Parameters";
		#endregion

		#region VariablesDefinition
		public const string VariablesDefinition = "VariablesDefinition";
		#endregion

		#region SDTItemDefinition
		/// <summary>
		/// The four definition constants do not match the InstanceChildren.VariablesDefinition
		/// values by case alone: those are variable, sdt, businessComponent and sdtItem.
		/// </summary>
		public const string SDTItemDefinition = "SDTItemDefinition";
		#endregion

		#region BusinessComponentDefinition
		public const string BusinessComponentDefinition = "BusinessComponentDefinition";
		#endregion BusinessComponentDefinition

		#region VariableDefinition
		public const string VariableDefinition = "VariableDefinition";
		#endregion

		#region SDTDefinition
		public const string SDTDefinition = "SDTDefinition";
		#endregion

		#region WorkWith
		public const string WorkWith = "WorkWith";
		#endregion

		#region SubWorkWith
		public const string SubWorkWith = "SubWorkWith";
		#endregion

		#region DataSelector
		public const string DataSelector = "DataSelector";
		#endregion

		#region General
		public const string General = "General";
		#endregion

		#region ParalelTransaction
		public const string ParalelTransaction = "ParalelTransaction";
		#endregion ParalelTransaction

		#region UserDefined
		public const string UserDefined = "UserDefined";
		#endregion

		#region HistoryComponent
		public const string HistoryComponent = "HistoryComponent";
		#endregion

		#region Components
		public const string Components = "Components";
		#endregion

		#region Transaction
		public const string Transaction = "Transaction";
		#endregion

		#region EntityManager
		/// <summary>
		/// EntityManager and EntitySummary pair with entityManager and entitySummary in
		/// InstanceChildren.Transaction.
		/// </summary>
		public const string EntityManager = "EntityManager";
		#endregion

		#region EntitySummary
		public const string EntitySummary = "EntitySummary";
		#endregion EntitySummary

		#region Variable
		public const string Variable = "Variable";
		#endregion

		#region Rule
		public const string Rule = "Rule";
		#endregion

		#region Rules
		public const string Rules = "Rules";
		#endregion

		#region Event
		/// <summary>
		/// Event is singular here, while InstanceChildren.Events holds eventOrSub.
		/// </summary>
		public const string Event = "Event";
		#endregion

		#region Events
		public const string Events = "Events";
		#endregion

		#region FormSection
		public const string FormSection = "FormSection";
		#endregion

		#region WebComponent
		public const string WebComponent = "WebComponent";
		#endregion WebComponent

		#region AttributesSection
		public const string AttributesSection = "AttributesSection";
		#endregion AttributesSection

		#region AttributesInFormSection
		public const string AttributesInFormSection = "AttributesInFormSection";
		#endregion AttributesInFormSection

		#region Group
		/// <summary>
		/// Group holds the same text as InstanceChildren.Group._Group and the other Group entries
		/// there.
		/// </summary>
		public const string Group = "Group";
		#endregion

		#region Columns
		public const string Columns = "Columns";
		#endregion

		#region Column
		public const string Column = "Column";
		#endregion

		#region Tabs
		public const string Tabs = "Tabs";
		#endregion

		#region Tab
		public const string Tab = "Tab";
		#endregion

		#region VariableInFormSection
		public const string VariableInFormSection = "VariableInFormSection";
		#endregion

		#region LineSeparator
		public const string LineSeparator = "LineSeparator";
		#endregion

		#region LineSeparatorFilters
		public const string LineSeparatorFilters = "LineSeparatorFilters";
		#endregion LineSeparatorFilters

		#region GeneXus90ErrorToFixInConversion
		/// <summary>
		/// The GeneXus90 pair is written identically in both classes, so these two compare equal to
		/// their InstanceChildren copies.
		/// </summary>
		public const string GeneXus90ErrorToFixInConversion = "GeneXus90ErrorToFixInConversion";
		#endregion

		#region GeneXus90WaringInConversion
		public const string GeneXus90WaringInConversion = "GeneXus90WaringInConversion";
		#endregion

		#region AdvancedFilters
		public const string AdvancedFilters = "AdvancedFilters";
		#endregion AdvancedFilters 

		#region BusinessAnalysisView
		public const string BusinessAnalysisView = "BusinessAnalysisView";
		#endregion BusinessAnalysisView

		#region QueryObject
		public const string QueryObject = "QueryObject";
		#endregion QueryObject

		#region LayoutContent
		public const string LayoutContent = "LayoutContent";
		#endregion LayoutContent

		#region LayoutVariable
		public const string LayoutVariable = "LayoutVariable";
		#endregion LayoutVariable

		#region LayoutActions
		/// <summary>
		/// LayoutActions, like LayoutVariable and LayoutAttributes, matches a lower-cased value in
		/// InstanceChildren.LayoutContent.
		/// </summary>
		public const string LayoutActions = "LayoutActions";
		#endregion

		#region LayoutAttributes
		public const string LayoutAttributes = "LayoutAttributes";
		#endregion

		#region CalendarView
		public const string CalendarView = "CalendarView";
		#endregion CalendarView

		#region Calendar
		/// <summary>
		/// Calendar and CalendarView close the list; InstanceChildren.CalendarView holds calendar.
		/// </summary>
		public const string Calendar = "Calendar";
		#endregion Calendar
	}
	#endregion Constants
}
