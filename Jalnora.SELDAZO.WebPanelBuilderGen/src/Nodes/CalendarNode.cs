/*
 * Holds the settings of one calendar in a form design: its description, the source of its data, a
 * data provider reference, and references for item id, description and date range. Each setting is
 * kept in Attributes through a property definition's Instance. Validation passes the whole
 * attribute set to CalendarValidations, together with whether the root form is generated as a web
 * component. When data comes from current attributes, GetConditionAttributesDefaultList supplies
 * the four item references as defaults, and GetCalendarView expects the parent to be a
 * CalendarViewNode.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Calendar;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.Calendar;
using LanviRa.Utils;
using System.Collections.Generic;
using ItemIdProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.Calendar.ItemIdProperty;
using ItemDescriptionProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.Calendar.ItemDescriptionProperty;
using ItemDateToProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.Calendar.ItemDateToProperty;
using ItemDateFromProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.Calendar.ItemDateFromProperty;
using DescriptionProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.Calendar.DescriptionProperty;
using DataSourceFromProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.Calendar.DataSourceFromProperty;
using DataProviderReferenceProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.Calendar.DataProviderReferenceProperty;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Calendar", true, "Calendar", CaptionProperties = "InternalName;Description")]
    class CalendarNode : BaseDesignerNode, ICalendarNode
    {
        public CalendarNode(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart) : base(parentNode, formDesignerPart)
        {
        }

        /// <summary>
        /// Joins the name and the description with a dash: Cal1 and Meetings give "Cal1 -
        /// Meetings", and an empty Description leaves the trailing " - ".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                return InternalName + " - " + Description;
            }
        }

        /// <summary>
        /// The calendar id is the node's InternalName, so renaming the node changes the id.
        /// </summary>
        public string Id
        {
            get { return InternalName;  }
        }

        /// <summary>
        /// Listed with InternalName in CaptionProperties and also used by InternalCaption.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(DescriptionProperty))]
        public string Description
        {
            get { return DescriptionProperty.Instance.GetValue(Attributes); }
            set { DescriptionProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(DataSourceFromProperty))]
        public DataSourceFromValues DataSourceFrom
        {
            get { return DataSourceFromProperty.Instance.GetValue(Attributes); }
            set { DataSourceFromProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(DataProviderReferenceProperty))]
        public KBObjectReference DataProvider
        {
            get { return DataProviderReferenceProperty.Instance.GetValue(Attributes); }
            set { DataProviderReferenceProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ItemIdProperty))]
        public KBObjectReference ItemId
        {
            get { return ItemIdProperty.Instance.GetValue(Attributes); }
            set { ItemIdProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ItemDescriptionProperty))]
        public KBObjectReference ItemDescription
        {
            get { return ItemDescriptionProperty.Instance.GetValue(Attributes); }
            set { ItemDescriptionProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ItemDateFromProperty))]
        public KBObjectReference ItemDateFrom
        {
            get { return ItemDateFromProperty.Instance.GetValue(Attributes); }
            set { ItemDateFromProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ItemDateToProperty))]
        public KBObjectReference ItemDateTo
        {
            get { return ItemDateToProperty.Instance.GetValue(Attributes); }
            set { ItemDateToProperty.Instance.SetValue(Attributes, value); }
        }

        /// <summary>
        /// This is a direct cast, so it throws InvalidCastException when the parent is not a
        /// CalendarViewNode.
        /// </summary>
        public ICalendarViewNode GetCalendarView()
        {
            return (CalendarViewNode)Parent;
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            var calendarProperties = Attributes;
            // The as-cast gives null when the root element is not a WebFormNode, and the flag
            // passed below is then false.
            var calendarView = FormDesignerPart.RootElement as WebFormNode;
            // The second argument is true only for a WebFormNode root whose WebFormGenerator is
            // GxWebComponent.
            return CalendarValidations.Validate(calendarProperties,
                calendarView != null && calendarView.WebFormGenerator == ObjectDesigner.Interop.WebFormGenerators_Enum.GxWebComponent,
                new FormDesignerPosition(this),
                output);
        }

        /// <summary>
        /// This is a lazy iterator, so the properties are read when the result is enumerated, not
        /// when the method is called. With CurrentAttributes it yields id, description, date from
        /// and date to in that order; with any other DataSourceFrom value it yields nothing.
        /// </summary>
        internal IEnumerable<KBObjectReference> GetConditionAttributesDefaultList()
        {
            if (DataSourceFrom == DataSourceFromValues.CurrentAttributes)
            {
                yield return ItemId;
                yield return ItemDescription;
                yield return ItemDateFrom;
                yield return ItemDateTo;
            }
        }
        public override int GetHelpPageId()
        {
            return 22536;
        }
    }
}
