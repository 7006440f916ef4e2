/*
 * Describes a calendar view placed in a grid element, and writes the event and subroutine source
 * text that drives it into a StringBuilder. Subclasses supply the calendars, the related actions
 * and the related transaction, and this class combines them with fixed variable names.
 * OnLoadedFromPatternInstanceElement must run before any generation, because Model, ControlName
 * and Readonly come from the properties it sets. AppendCalendarEvents emits the load subroutine
 * and event first, then the draft and action-click events only when the view is not read-only, and
 * the item-click event last. Item and action events appear only when the related transaction has a
 * single-attribute primary key and some calendar takes its items from that transaction by that
 * key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers.Calendar;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Helpers.Actions;
using Artech.Udm.Framework;
using LanviRa.Utils;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
	/// <summary>
	/// Implements both the calendar contract and the grid-content contract, so one instance
	/// supplies calendar settings and also the code and form fragments the grid places around it.
	/// </summary>
	public abstract class CommonCalendarViewNode : ICalendarViewNode, IGridElementContent
	{
		#region Abstract members

		public abstract ICollectionView GetCollectionView();
		public abstract IFilterContext GetFilterContext();
		public abstract IEnumerable<ICalendarNode> GetCalendars();
		public abstract CommonActions GetRelatedActions();
		public abstract Artech.Genexus.Common.Objects.Transaction GetRelatedTransaction();

		#endregion

		#region Fields

		public string ControlName { get; private set; }
		public bool ShowHeader { get; private set; }
		public bool ShowCalendarNavigation { get; private set; }
		public bool ShowPeriodNavigation { get; private set; }
		public bool ShowCalendarSelection { get; private set; }
		public bool ShowViewSelection { get; private set; }
		public int StartHour { get; private set; }
		public int EndHour { get; private set; }
		public int ItemsPerDayInMonthView { get; private set; }
		public bool Readonly { get; private set; }
		public bool DayViewEnabled { get; private set; }
		public bool WeekViewEnabled { get; private set; }
		public bool WorkWeekViewEnabled { get; private set; }
		public bool MonthViewEnabled { get; private set; }
		public ContentViewOptions DefaultContentView { get; private set; }
		public WeekStartDay_Values WeekStartDay { get; private set; }
		/// <summary>
		/// Set during load and read by GetButtonImage, GetAbstractWebForm and the draft calendar
		/// lookup; AppendCalendarEvents instead receives its model as a parameter for the load
		/// subroutine.
		/// </summary>
		private KBModel Model { get; set; }

		#endregion

		#region Variables

		public string GetCalendarItemVariableName()
		{
			return "K2BT_CalendarItem";
		}

		public string GetCalendarsVariableName()
		{
			return "K2BT_Calendars";
		}

		public string GetCalendarUserControlName()
		{
			return ControlName;
		}

		public string GetCalendarVariableName()
		{
			return "K2BT_Calendar";
		}

		public string GetDateFromVariableName()
		{
			return "K2BT_CalendarDateFrom";
		}

		public string GetDateToVariableName()
		{
			return "K2BT_CalendarDateTo";
		}

		public string GetDraftItemVariableName()
		{
			return "K2BT_CalendarDraftItem";
		}

		public string GetSelectedItemVariableName()
		{
			return "K2BT_CalendarSelectedItem";
		}

		/// <summary>
		/// The item-click and action-click subroutines below write the selected-calendar,
		/// selected-item and executed-action variable names as literals, so changing these return
		/// values also requires changing those literals.
		/// </summary>
		public string GetSelectedCalendarVariableName()
		{
			return "K2BT_CalendarSelectedCalendar";
		}

		public string GetExecutedActionVariableName()
		{
			return "K2BT_CalendarExecutedAction";
		}

		public string GetCalendarActionVariableName()
		{
			return "K2BT_CalendarAction";
		}

		public string GetSetPeriodAppointmentsParmVariableName()
		{
			return "K2BT_SetPeriodAppointmentsParms";
		}

		#endregion

		#region ICalendarView methods

		/// <summary>
		/// Update and Delete are offered only for calendars that CalendarMatchesPK accepts; a
		/// missing action becomes null and OfType drops it, so the result holds zero, one or two
		/// entries, and each Id is the action name that AppendOnActionClickedEvent later compares
		/// against.
		/// </summary>
		public IEnumerable<CalendarActionDefinition> GetCalendarActions(ICalendarNode calendarNode)
		{
			if (CalendarMatchesPK(calendarNode, GetRelatedTransaction().Structure.Root.PrimaryKey))
			{
				return Enumerable.Empty<CommonAction>()
								.Append(GetRelatedActionByName("Update"))
								.Append(GetRelatedActionByName("Delete"))
								.OfType<CommonAction>()
								.Select(a => new CalendarActionDefinition { Id = a.GetName(), Name = a.GetCaption(), Image = a.GetImage() });
			}

			return Enumerable.Empty<CalendarActionDefinition>();
		}

		/// <summary>
		/// Returns the first action whose name matches exactly, or null when none matches or the
		/// match is not a CommonAction.
		/// </summary>
		private CommonAction GetRelatedActionByName(string name)
		{
			return GetRelatedActions().GetAllActions().FirstOrDefault(a => a.GetName() == name) as CommonAction;
		}

		#endregion

		#region Load

		/// <summary>
		/// Each setting is read from the element's attributes through its property definition
		/// singleton; Model is stored first so later image and form lookups have a model.
		/// </summary>
		protected void OnLoadedFromPatternInstanceElement(PatternInstanceElement element)
		{
			Model = element.Instance.Model;
			ControlName = PropertyDefinitions.Calendar.CalendarViewControlNameProperty.Instance.GetValue(element.Attributes);
			ShowHeader = Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.ShowHeaderProperty.Instance.GetValue(element.Attributes);
			ShowCalendarNavigation = Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.ShowCalendarNavigationProperty.Instance.GetValue(element.Attributes);
			ShowPeriodNavigation = Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.ShowPeriodNavigationProperty.Instance.GetValue(element.Attributes);
			ShowCalendarSelection = Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.ShowCalendarSelectionProperty.Instance.GetValue(element.Attributes);
			ShowViewSelection = Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.ShowViewSelectionProperty.Instance.GetValue(element.Attributes);
			StartHour = Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.StartHourProperty.Instance.GetValue(element.Attributes);
			EndHour = Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.EndHourProperty.Instance.GetValue(element.Attributes);
			ItemsPerDayInMonthView = Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.ItemsPerDayInMonthViewProperty.Instance.GetValue(element.Attributes);
			Readonly = Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.ReadonlyProperty.Instance.GetValue(element.Attributes);
			DayViewEnabled = Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.DayViewEnabledProperty.Instance.GetValue(element.Attributes);
			WeekViewEnabled = Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.WeekViewEnabledProperty.Instance.GetValue(element.Attributes);
			WorkWeekViewEnabled = Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.WorkWeekViewEnabledProperty.Instance.GetValue(element.Attributes);
			MonthViewEnabled = Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.MonthViewEnabledProperty.Instance.GetValue(element.Attributes);
			DefaultContentView = Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.DefaultContentViewProperty.Instance.GetValue(element.Attributes);
			WeekStartDay = Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.WeekStartDayProperty.Instance.GetValue(element.Attributes);
		}

		#endregion

		#region Code generation

		/// <summary>
		/// The control name serves as this content's code, so it is null until loading has run.
		/// </summary>
		string IGridElementContent.GetCode()
		{
			return ControlName;
		}

		Image IGridElementContent.GetButtonImage()
		{
			return GlobalSettings.GetCalendarViewImage(Model);
		}

		string IGridElementContent.GetOnActiveViewSecurityCondition()
		{
			// No security condition is produced, which matches HasSecurity being false.
			return null;
		}

		string IGridElementContent.GetContainerControlName()
		{
			return CalendarViewHelper.GetContainerControlName(this);
		}

		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			return Enumerable.Empty<string>();
		}

		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
			CalendarViewHelper.AppendOnActiveViewCode(this, sb);
		}

		string IGridElementContent.GetAbstractWebForm()
		{
			return CalendarViewHelper.GetAbstractWebForm(this, Model);
		}

		bool IGridElementContent.HasSecurity => false;

		/// <summary>
		/// Draft and action-click events are left out for read-only views, while the load and
		/// item-click events are always attempted.
		/// </summary>
		public void AppendCalendarEvents(StringBuilder sb, KBModel model)
		{
			CalendarViewHelper.AppendLoadCalendarEventsSubroutine(this, sb, model);
			CalendarViewHelper.AppendLoadCalendarEventsEvent(this, sb);

			if (!Readonly)
			{
				AppendOnNewDraftEvent(sb);
				AppendOnActionClickedEvent(sb);
			}

			AppendItemClickedEvent(sb);
		}

		private void AppendItemClickedEvent(StringBuilder sb)
		{
			// Falls back to the action named LanviRa_Reserved_DisplayDA when no action is named
			// Display.
			CommonAction displayAction = GetRelatedActions().GetAllActions().FirstOrDefault(a => a.GetName() == "Display") as CommonAction;
			if (displayAction == null)
				displayAction = GetRelatedActions().GetAllActions().FirstOrDefault(a => a.GetName() == "LanviRa_Reserved_DisplayDA") as CommonAction;

			Artech.Common.Collections.IBaseCollection<TransactionAttribute> primaryKey = GetRelatedTransaction().Structure.Root.PrimaryKey;
			// Skip(1).Any() is true when the key has more than one attribute; for a key such as
			// (OrderId, LineId), no calendar qualifies and no event is written.
			IEnumerable<ICalendarNode> calendars = primaryKey.Skip(1).Any() ?
				Enumerable.Empty<ICalendarNode>() :
				GetCalendars().Where(c => CalendarMatchesPK(c, primaryKey));

			// Both a display action and at least one matching calendar are required; otherwise
			// nothing is appended.
			if (displayAction != null && calendars.Any())
			{
				sb.AppendLine("Event " + this.GetCalendarUserControlName() + ".OnItemClicked");
				sb.AppendLine("Do '" + this.GetCalendarUserControlName() + "_ItemClicked'");
				sb.AppendLine("EndEvent");

				sb.AppendLine("Sub '" + this.GetCalendarUserControlName() + "_ItemClicked'");
				// Joins one test per matching calendar; for calendar ids A and B the line reads If
				// &K2BT_CalendarSelectedCalendar = !"A" or &K2BT_CalendarSelectedCalendar = !"B".
				sb.AppendLine("If " + String.Join(" or ", calendars.Select(c => "&K2BT_CalendarSelectedCalendar = !\"" + c.Id + "\"")));
				sb.AppendLine(string.Format("For Each {0}", GetRelatedTransaction().QualifiedName));
				// The single key attribute is compared as trimmed text with the selected item's
				// id, so calendar item ids must be the key's text form.
				sb.AppendLine("Where " + primaryKey.First().Attribute.Name + ".ToString().Trim() = &K2BT_CalendarSelectedItem.id.Trim()");
				// The action body is placed inside the For Each, so it runs on the record located
				// by the selected item.
				displayAction.GetImplementationForCalendarView().AppendEventBody(sb);
				sb.AppendLine("EndFor");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndSub");
			}
		}

		private void AppendOnActionClickedEvent(StringBuilder sb)
		{
			// Each action is looked up on its own, so the event is written when either one exists.
			CommonAction updateAction = GetRelatedActions().GetAllActions().FirstOrDefault(a => a.GetName() == "Update") as CommonAction;
			CommonAction deleteAction = GetRelatedActions().GetAllActions().FirstOrDefault(a => a.GetName() == "Delete") as CommonAction;

			Artech.Common.Collections.IBaseCollection<TransactionAttribute> primaryKey = GetRelatedTransaction().Structure.Root.PrimaryKey;
			IEnumerable<ICalendarNode> calendars = primaryKey.Skip(1).Any() ?
				Enumerable.Empty<ICalendarNode>() :
				GetCalendars().Where(c => CalendarMatchesPK(c, primaryKey));

			if ((updateAction != null || deleteAction != null) && calendars.Any())
			{
				sb.AppendLine("Event " + this.GetCalendarUserControlName() + ".OnActionClicked");
				sb.AppendLine("Do '" + this.GetCalendarUserControlName() + "_ActionClicked'");
				sb.AppendLine("EndEvent");

				sb.AppendLine("Sub '" + this.GetCalendarUserControlName() + "_ActionClicked'");
				sb.AppendLine("If " + String.Join(" or ", calendars.Select(c => "&K2BT_CalendarSelectedCalendar = !\"" + c.Id + "\"")));
				sb.AppendLine(string.Format("For Each {0}", GetRelatedTransaction().QualifiedName));
				sb.AppendLine("Where " + primaryKey.First().Attribute.Name + ".ToString().Trim() = &K2BT_CalendarSelectedItem.id.Trim()");

				// Adds one Case per existing action, comparing the executed action against the
				// action name, which is the same Id GetCalendarActions gives its definitions.
				sb.AppendLine("Do Case");
				if (updateAction != null)
				{
					sb.AppendLine("Case &K2BT_CalendarExecutedAction = !\"" + updateAction.GetName() + "\"");
					updateAction.GetImplementationForCalendarView().AppendEventBody(sb);
				}
				if (deleteAction != null)
				{
					sb.AppendLine("Case &K2BT_CalendarExecutedAction = !\"" + deleteAction.GetName() + "\"");
					deleteAction.GetImplementationForCalendarView().AppendEventBody(sb);
				}
				sb.AppendLine("EndCase");

				sb.AppendLine("EndFor");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndSub");
			}
		}

		/// <summary>
		/// Accepts a calendar only when the key has exactly one attribute, the calendar's data
		/// comes from a transaction, and its item id refers to that key attribute; a null ItemId
		/// compares unequal and yields false.
		/// </summary>
		private static bool CalendarMatchesPK(ICalendarNode c, Artech.Common.Collections.IBaseCollection<TransactionAttribute> primaryKey)
		{
			return Artech.Common.Collections.EnumerableExtensions.IsEmpty(primaryKey.Skip(1)) && c.DataSourceFrom == DataSourceFromValues.Transaction && c.ItemId?.EntityKey == primaryKey.First().Attribute.Key;
		}

		/// <summary>
		/// The OnNewDraft event is written only when an Insert action exists.
		/// </summary>
		private void AppendOnNewDraftEvent(StringBuilder sb)
		{
			CommonAction insertAction = GetRelatedActions().GetAllActions().FirstOrDefault(a => a.GetName() == "Insert") as CommonAction;
			if (insertAction != null)
			{
				sb.AppendLine("Event " + this.GetCalendarUserControlName() + ".OnNewDraft");

				Artech.Genexus.Common.Objects.Transaction relatedTrn = GetRelatedTransaction();
				// Picks the first transaction-based calendar whose date-from and date-to
				// attributes both have contextual defaults in the related transaction.
				ICalendarNode draftCalendar = GetCalendars().FirstOrDefault(c => c.DataSourceFrom == DataSourceFromValues.Transaction && ContextualDefault.HasContextualDefault(c.ItemDateFrom.GetKBObject(Model) as Artech.Genexus.Common.Objects.Attribute, relatedTrn) && ContextualDefault.HasContextualDefault(c.ItemDateTo.GetKBObject(Model) as Artech.Genexus.Common.Objects.Attribute, relatedTrn));
				if (draftCalendar != null)
				{
					String trnName = relatedTrn.QualifiedNameString;
					// Reads the transaction context, writes the draft's dateFrom and dateTo into
					// it as defaults, and stores it again, so the Insert body that follows runs
					// with that context.
					sb.AppendLine("SELDAZOGetTrnContextByName.Call(!\"" + trnName + "\", " + StandardVariables.TrnContext.Name + ")");
					ContextualDefault.SetAttributeDefaultValueInContext(sb, draftCalendar.ItemDateFrom.GetName(Model), "&" + GetDraftItemVariableName() + ".dateFrom.ToString()");
					ContextualDefault.SetAttributeDefaultValueInContext(sb, draftCalendar.ItemDateTo.GetName(Model), "&" + GetDraftItemVariableName() + ".dateTo.ToString()");
					sb.AppendLine("SELDAZOSetTrnContextByName.Call(!\"" + trnName + "\", " + StandardVariables.TrnContext.Name + ")");
				}

				// The Insert body is appended even when no draft calendar was found, so the event
				// exists without date defaults.
				insertAction.GetImplementationForCalendarView().AppendEventBody(sb);
				sb.AppendLine("EndEvent");
			}
		}

		/// <summary>
		/// Reloads the calendar's events and then cancels any pending draft on the control.
		/// </summary>
		public void AppendGridRefreshCode(StringBuilder sb)
		{
			CalendarViewHelper.AppendLoadCalendarEventsEventContents(this, sb);
			sb.AppendLine(this.GetCalendarUserControlName() + ".CancelDraft()");
		}

		#endregion
	}
}
