/*
 * Groups string constants into nested static classes under InstanceChildren, one class per name
 * such as Action, Filter or WorkWith, each holding the values listed for it. The classes have no
 * methods and no state; they only supply compile-time string values. Most values are the
 * constant's identifier with its first letter lowered. Group, Columns, Tabs, Column, Tab,
 * AdvancedFilters and the two GeneXus90 entries keep their capital, so only those hold the same
 * text as the matching InstanceElements values. Many classes repeat the same set of values, and
 * each copy is independent.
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
	/// Because these are public const fields, any assembly that reads them at compile time gets a
	/// copy of each string, so a changed value is only seen after those assemblies are rebuilt.
	/// </summary>
	public static class InstanceChildren
	{ 
		#region Action
		/// <summary>
		/// The value arguments appears with the same spelling in Action, DataSelector,
		/// HistoryComponent, Link, PopOver, PromptInItem, UserDefined and WebComponent.
		/// </summary>
		public static class Action
		{
			public const string Arguments = "arguments";
		}
		#endregion Action

		#region ActionGroup
		public static class ActionGroup
		{
			public const string Action = "action";
		}
		#endregion ActionGroup

		#region Actions
		/// <summary>
		/// Actions.Action and ActionGroup.Action both hold action, while ActionGroup itself is
		/// named here as actionGroup.
		/// </summary>
		public static class Actions
		{
			public const string Action = "action";
			public const string ActionGroup = "actionGroup";
		}
		#endregion Actions

		#region AdvancedFilters
		public static class AdvancedFilters
		{
			public const string FilterAttribute = "filterAttribute";
		}
		#endregion AdvancedFilters

		#region Arguments
		public static class Arguments
		{
			public const string Argument = "argument";
		}
		#endregion Arguments

		#region Attribute
		/// <summary>
		/// Attribute lists link, popOver and controlInfo; Variable and VariableInFormSection add
		/// prompt as a fourth value.
		/// </summary>
		public static class Attribute
		{
			public const string Link = "link";
			public const string PopOver = "popOver";
			public const string ControlInfo = "controlInfo";
		}
		#endregion Attribute

		#region Attributes
		/// <summary>
		/// Attributes and LayoutAttributes hold the same two values, attribute and variable.
		/// </summary>
		public static class Attributes
		{
			public const string Attribute = "attribute";
			public const string Variable = "variable";
		}
		#endregion Attributes

		#region AttributesInFormSection
		/// <summary>
		/// This six-value set mixes lower-case attribute, variable and lineSeparator with
		/// capitalised Group, Columns and Tabs. Column, Group, LineSeparator and Tab repeat it, so
		/// editing it here leaves those copies unchanged.
		/// </summary>
		public static class AttributesInFormSection
		{
			public const string Attribute = "attribute";
			public const string Variable = "variable";
			public const string LineSeparator = "lineSeparator";
			public const string Group = "Group";
			public const string Columns = "Columns";
			public const string Tabs = "Tabs";
		}
		#endregion AttributesInFormSection

		#region AttributesSection
		public static class AttributesSection
		{
			public const string Attributes = "attributes";
		}
		#endregion AttributesSection

		#region BusinessAnalysisView
		/// <summary>
		/// BusinessAnalysisView and CalendarView each hold one value, queryObject and calendar
		/// respectively.
		/// </summary>
		public static class BusinessAnalysisView
		{
			public const string QueryObject = "queryObject";
		}
		#endregion BusinessAnalysisView

		#region CalendarView
		public static class CalendarView
		{
			public const string Calendar = "calendar";
		}
		#endregion CalendarView

		#region Column
		public static class Column
		{
			public const string Attribute = "attribute";
			public const string Variable = "variable";
			public const string LineSeparator = "lineSeparator";
			public const string Group = "Group";
			public const string Columns = "Columns";
			public const string Tabs = "Tabs";
		}
		#endregion Column

		#region ColumnFilter
		/// <summary>
		/// The filter form of that set replaces attribute and variable with filterAttribute and
		/// keeps the other four. GroupFilters, LineSeparatorFilters and TabFilter carry the same
		/// five values, and Filter adds AdvancedFilters.
		/// </summary>
		public static class ColumnFilter
		{
			public const string FilterAttribute = "filterAttribute";
			public const string LineSeparator = "lineSeparator";
			public const string Group = "Group";
			public const string Columns = "Columns";
			public const string Tabs = "Tabs";
		}
		#endregion ColumnFilter

		#region Columns
		/// <summary>
		/// Column is capitalised here and equals InstanceElements.Column exactly; ColumnsFilters
		/// holds the same value.
		/// </summary>
		public static class Columns
		{
			public const string Column = "Column";
		}
		#endregion Columns

		#region ColumnsFilters
		public static class ColumnsFilters
		{
			public const string Column = "Column";
		}
		#endregion ColumnsFilters

		#region Components
		/// <summary>
		/// The last member has a leading underscore because C# does not allow a member to share the
		/// name of its enclosing class; its value is still components.
		/// </summary>
		public static class Components
		{
			public const string General = "general";
			public const string ParalelTransaction = "paralelTransaction";
			public const string SubWorkWith = "subWorkWith";
			public const string UserDefined = "userDefined";
			public const string HistoryComponent = "historyComponent";
			public const string _Components = "components";
		}
		#endregion Components

		#region DataSelector
		public static class DataSelector
		{
			public const string Arguments = "arguments";
		}
		#endregion DataSelector

		#region EntityManager
		/// <summary>
		/// The two GeneXus90 values keep the identifier's exact spelling and capitals, so they
		/// equal the matching InstanceElements constants. The same pair closes General,
		/// ParalelTransaction, SubWorkWith, Transaction, UserDefined and WorkWith.
		/// </summary>
		public static class EntityManager
		{
			public const string Parameters = "parameters";
			public const string FixedData = "fixedData";
			public const string Components = "components";
			public const string Variables = "variables";
			public const string Rules = "rules";
			public const string Events = "events";
			public const string FormSection = "formSection";
			public const string GeneXus90ErrorToFixInConversion = "GeneXus90ErrorToFixInConversion";
			public const string GeneXus90WaringInConversion = "GeneXus90WaringInConversion";
		}
		#endregion EntityManager

		#region Events
		public static class Events
		{
			public const string EventOrSub = "eventOrSub";
		}
		#endregion Events

		#region Filter
		/// <summary>
		/// AdvancedFilters is the only capitalised value here and equals
		/// InstanceElements.AdvancedFilters; the separate AdvancedFilters class holds only
		/// filterAttribute.
		/// </summary>
		public static class Filter
		{
			public const string FilterAttribute = "filterAttribute";
			public const string LineSeparator = "lineSeparator";
			public const string Group = "Group";
			public const string Columns = "Columns";
			public const string Tabs = "Tabs";
			public const string AdvancedFilters = "AdvancedFilters";
		}
		#endregion Filter

		#region FilterAttribute
		/// <summary>
		/// FilterAttribute holds controlInfo and prompt, which is Variable's set without link and
		/// popOver.
		/// </summary>
		public static class FilterAttribute
		{
			public const string ControlInfo = "controlInfo";
			public const string Prompt = "prompt";
		}
		#endregion FilterAttribute

		#region FixedData
		public static class FixedData
		{
			public const string Attributes = "attributes";
		}
		#endregion FixedData

		#region FormSection
		/// <summary>
		/// FormSection names webComponent and attributesSection; AttributesSection in turn holds
		/// only attributes.
		/// </summary>
		public static class FormSection
		{
			public const string WebComponent = "webComponent";
			public const string AttributesSection = "attributesSection";
		}
		#endregion FormSection

		#region General
		/// <summary>
		/// General and ParalelTransaction hold the same ten values in the same order.
		/// </summary>
		public static class General
		{
			public const string Modes = "modes";
			public const string Parameters = "parameters";
			public const string Attributes = "attributes";
			public const string Actions = "actions";
			public const string Variables = "variables";
			public const string FormSection = "formSection";
			public const string Rules = "rules";
			public const string Events = "events";
			public const string GeneXus90ErrorToFixInConversion = "GeneXus90ErrorToFixInConversion";
			public const string GeneXus90WaringInConversion = "GeneXus90WaringInConversion";
		}
		#endregion General

		#region Group
		/// <summary>
		/// _Group takes an underscore for the same naming rule as Components._Components, and its
		/// value Group stays capitalised.
		/// </summary>
		public static class Group
		{
			public const string Attribute = "attribute";
			public const string Variable = "variable";
			public const string LineSeparator = "lineSeparator";
			public const string _Group = "Group";
			public const string Columns = "Columns";
			public const string Tabs = "Tabs";
		}
		#endregion Group

		#region GroupFilters
		public static class GroupFilters
		{
			public const string FilterAttribute = "filterAttribute";
			public const string LineSeparator = "lineSeparator";
			public const string Group = "Group";
			public const string Columns = "Columns";
			public const string Tabs = "Tabs";
		}
		#endregion GroupFilters

		#region HistoryComponent
		public static class HistoryComponent
		{
			public const string Arguments = "arguments";
		}
		#endregion HistoryComponent

		#region Instance
		/// <summary>
		/// Instance holds a single value, transaction, the lower-case form of
		/// InstanceElements.Transaction.
		/// </summary>
		public static class Instance
		{
			public const string Transaction = "transaction";
		}
		#endregion Instance

		#region LayoutAttributes
		public static class LayoutAttributes
		{
			public const string Attribute = "attribute";
			public const string Variable = "variable";
		}
		#endregion LayoutAttributes

		#region LayoutContent
		/// <summary>
		/// LayoutContent lists layoutVariable, layoutActions and layoutAttributes, each the
		/// lower-cased InstanceElements constant of the same name.
		/// </summary>
		public static class LayoutContent
		{
			public const string LayoutVariable = "layoutVariable";
			public const string LayoutActions = "layoutActions";
			public const string LayoutAttributes = "layoutAttributes";
		}
		#endregion LayoutContent

		#region LineSeparator
		/// <summary>
		/// _LineSeparator also avoids the clash with its class name; unlike Group, its value
		/// lineSeparator is lower-case.
		/// </summary>
		public static class LineSeparator
		{
			public const string Attribute = "attribute";
			public const string Variable = "variable";
			public const string _LineSeparator = "lineSeparator";
			public const string Group = "Group";
			public const string Columns = "Columns";
			public const string Tabs = "Tabs";
		}
		#endregion LineSeparator

		#region LineSeparatorFilters
		public static class LineSeparatorFilters
		{
			public const string FilterAttribute = "filterAttribute";
			public const string LineSeparator = "lineSeparator";
			public const string Group = "Group";
			public const string Columns = "Columns";
			public const string Tabs = "Tabs";
		}
		#endregion LineSeparatorFilters

		#region Link
		public static class Link
		{
			public const string Arguments = "arguments";
		}
		#endregion Link

		#region Order
		public static class Order
		{
			public const string Attribute = "attribute";
		}
		#endregion Order

		#region Orders
		/// <summary>
		/// Orders holds simpleOrder and order; the Order class then lists attribute as its only
		/// value.
		/// </summary>
		public static class Orders
		{
			public const string SimpleOrder = "simpleOrder";
			public const string Order = "order";
		}
		#endregion Orders

		#region ParalelTransaction
		public static class ParalelTransaction
		{
			public const string Modes = "modes";
			public const string Parameters = "parameters";
			public const string Attributes = "attributes";
			public const string Actions = "actions";
			public const string Variables = "variables";
			public const string FormSection = "formSection";
			public const string Rules = "rules";
			public const string Events = "events";
			public const string GeneXus90ErrorToFixInConversion = "GeneXus90ErrorToFixInConversion";
			public const string GeneXus90WaringInConversion = "GeneXus90WaringInConversion";
		}
		#endregion ParalelTransaction

		#region Parameters
		public static class Parameters
		{
			public const string Parameter = "parameter";
		}
		#endregion Parameters

		#region PopOver
		public static class PopOver
		{
			public const string Arguments = "arguments";
		}
		#endregion PopOver

		#region PromptInItem
		public static class PromptInItem
		{
			public const string Arguments = "arguments";
		}
		#endregion PromptInItem

		#region Rules
		public static class Rules
		{
			public const string Rule = "rule";
		}
		#endregion Rules

		#region SubWorkWith
		/// <summary>
		/// SubWorkWith has sixteen values. WorkWith has the same ones plus fixedData, and there
		/// formSection comes after events instead of after variables.
		/// </summary>
		public static class SubWorkWith
		{
			public const string Modes = "modes";
			public const string Parameters = "parameters";
			public const string Attributes = "attributes";
			public const string CalendarView = "calendarView";
			public const string LayoutContent = "layoutContent";
			public const string BusinessAnalysisView = "businessAnalysisView";
			public const string Filter = "filter";
			public const string Orders = "orders";
			public const string Actions = "actions";
			public const string Variables = "variables";
			public const string FormSection = "formSection";
			public const string Rules = "rules";
			public const string Events = "events";
			public const string DataSelector = "dataSelector";
			public const string GeneXus90ErrorToFixInConversion = "GeneXus90ErrorToFixInConversion";
			public const string GeneXus90WaringInConversion = "GeneXus90WaringInConversion";
		}
		#endregion SubWorkWith

		#region Tab
		public static class Tab
		{
			public const string Attribute = "attribute";
			public const string Variable = "variable";
			public const string LineSeparator = "lineSeparator";
			public const string Group = "Group";
			public const string Columns = "Columns";
			public const string Tabs = "Tabs";
		}
		#endregion Tab

		#region TabFilter
		public static class TabFilter
		{
			public const string FilterAttribute = "filterAttribute";
			public const string LineSeparator = "lineSeparator";
			public const string Group = "Group";
			public const string Columns = "Columns";
			public const string Tabs = "Tabs";
		}
		#endregion TabFilter

		#region Tabs
		/// <summary>
		/// Tabs and TabsFilters both hold Tab, capitalised like InstanceElements.Tab.
		/// </summary>
		public static class Tabs
		{
			public const string Tab = "Tab";
		}
		#endregion Tabs

		#region TabsFilters
		public static class TabsFilters
		{
			public const string Tab = "Tab";
		}
		#endregion TabsFilters

		#region Transaction
		/// <summary>
		/// Transaction names entitySummary, workWith and entityManager, the lower-case forms of
		/// three InstanceElements values, plus the GeneXus90 pair.
		/// </summary>
		public static class Transaction
		{
			public const string EntitySummary = "entitySummary";
			public const string WorkWith = "workWith";
			public const string EntityManager = "entityManager";
			public const string GeneXus90ErrorToFixInConversion = "GeneXus90ErrorToFixInConversion";
			public const string GeneXus90WaringInConversion = "GeneXus90WaringInConversion";
		}
		#endregion Transaction

		#region UserDefined
		/// <summary>
		/// UserDefined is the only class that pairs arguments with the GeneXus90 values.
		/// </summary>
		public static class UserDefined
		{
			public const string Arguments = "arguments";
			public const string GeneXus90ErrorToFixInConversion = "GeneXus90ErrorToFixInConversion";
			public const string GeneXus90WaringInConversion = "GeneXus90WaringInConversion";
		}
		#endregion UserDefined
		
		#region Variable
		/// <summary>
		/// Variable and VariableInFormSection hold identical four-value sets.
		/// </summary>
		public static class Variable
		{
			public const string Link = "link";
			public const string PopOver = "popOver";
			public const string ControlInfo = "controlInfo";
			public const string Prompt = "prompt";
		}
		#endregion Variable

		#region VariableInFormSection
		public static class VariableInFormSection
		{
			public const string Link = "link";
			public const string PopOver = "popOver";
			public const string ControlInfo = "controlInfo";
			public const string Prompt = "prompt";
		}
		#endregion VariableInFormSection

		#region VariablesDefinition
		/// <summary>
		/// Sdt and SdtItem become sdt and sdtItem, which differ in more than case from
		/// InstanceElements.SDTDefinition and SDTItemDefinition.
		/// </summary>
		public static class VariablesDefinition
		{
			public const string Variable = "variable";
			public const string Sdt = "sdt";
			public const string BusinessComponent = "businessComponent";
			public const string SdtItem = "sdtItem";
		}
		#endregion VariablesDefinition

		#region WebComponent
		public static class WebComponent
		{
			public const string Arguments = "arguments";
		}
		#endregion WebComponent

		#region WorkWith
		public static class WorkWith
		{
			public const string Modes = "modes";
			public const string Parameters = "parameters";
			public const string FixedData = "fixedData";
			public const string Attributes = "attributes";
			public const string CalendarView = "calendarView";
			public const string LayoutContent = "layoutContent";
			public const string BusinessAnalysisView = "businessAnalysisView";
			public const string Filter = "filter";
			public const string Orders = "orders";
			public const string Actions = "actions";
			public const string Variables = "variables";
			public const string Rules = "rules";
			public const string Events = "events";
			public const string FormSection = "formSection";
			public const string DataSelector = "dataSelector";
			public const string GeneXus90ErrorToFixInConversion = "GeneXus90ErrorToFixInConversion";
			public const string GeneXus90WaringInConversion = "GeneXus90WaringInConversion";
		}
		#endregion WorkWith
		
	}
	#endregion Constants
}
