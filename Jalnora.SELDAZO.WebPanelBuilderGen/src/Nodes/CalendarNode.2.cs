/*
 * A calendar element in the form designer keeps all its settings in the node's Attributes
 * collection, reading and writing each one through a property definition's Instance. Validation
 * hands those attributes to CalendarValidations, together with a flag for previous-generation web
 * forms and the node's position for messages. When data comes from a GXDataProvider, the node also
 * offers its item references as default condition attributes.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers.Calendar;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.Calendar;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar;
using Jalnora.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Calendar", true, "Calendar", CaptionProperties="InternalName;Description")]
	internal class CalendarNode : BaseDesignerNode, ICalendarNode
	{
		public override string InternalCaption 
		{
			get 
			{
				// The caption joins the two values with " - ", so InternalName "Cal1" and
				// Description "Holidays" give "Cal1 - Holidays".
				return this.InternalName + " - " + this.Description;
			}
		}

		#region Properties

		public string Id
		{
			// Id stores nothing of its own; renaming the node changes its Id.
			get{return this.InternalName;}
		}

		[NodePropertyDefinition(Definition=typeof(DescriptionProperty))]
		public string Description
		{
			get{return DescriptionProperty.Instance.GetValue(this.Attributes);}
			set{DescriptionProperty.Instance.SetValue(this.Attributes, value);}
		}

		[NodePropertyDefinition(Definition=typeof(DataSourceFromProperty))]
		public DataSourceFromValues DataSourceFrom
		{
			get{ return DataSourceFromProperty.Instance.GetValue(this.Attributes);}
			set{ DataSourceFromProperty.Instance.SetValue(this.Attributes, value);}
		}

		public KBObjectReference DataProvider
		{
			get{return DataProviderReferenceProperty.Instance.GetValue(this.Attributes);}
			set{DataProviderReferenceProperty.Instance.SetValue(this.Attributes, value);}
		}

		public KBObjectReference ItemId
		{
			get { return ItemIdProperty.Instance.GetValue(this.Attributes); }
			set { ItemIdProperty.Instance.SetValue(this.Attributes, value); }
		}

		public KBObjectReference ItemDescription
		{
			// The namespace qualification picks the WebPanelBuilderGen subclasses, because both
			// imported Calendar namespaces declare a type with this name and the bare name would
			// be ambiguous.
			get { return PropertyDefinitions.Calendar.ItemDescriptionProperty.Instance.GetValue(this.Attributes); }
			set { PropertyDefinitions.Calendar.ItemDescriptionProperty.Instance.SetValue(this.Attributes, value); }
		}

		public KBObjectReference ItemDateFrom
		{
			get { return PropertyDefinitions.Calendar.ItemDateFromProperty.Instance.GetValue(this.Attributes); }
			set { PropertyDefinitions.Calendar.ItemDateFromProperty.Instance.SetValue(this.Attributes, value); }
		}

		public KBObjectReference ItemDateTo
		{
			get { return PropertyDefinitions.Calendar.ItemDateToProperty.Instance.GetValue(this.Attributes); }
			set { PropertyDefinitions.Calendar.ItemDateToProperty.Instance.SetValue(this.Attributes, value); }
		}

		#endregion

		#region Private methods
		
		public ICalendarViewNode GetCalendarView()
		{
			// Any parent that is not a CalendarViewNode makes the cast throw InvalidCastException;
			// a null parent returns null.
			return (CalendarViewNode)this.Parent;
		}

		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			// The flag is true only when the root element is a WebFormNode whose generator is
			// PreviousGeneration; the is check keeps the cast from failing on other roots.
			return CalendarValidations.Validate(this.Attributes, this.FormDesignerPart.RootElement is WebFormNode && ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.PreviousGeneration, new FormDesignerPosition(this), output);
		}

		internal IEnumerable<KBObjectReference> GetConditionAttributesDefaultList()
		{
			// The iterator runs lazily, so DataSourceFrom is read only when enumeration starts;
			// any other source yields an empty sequence.
			if (this.DataSourceFrom == DataSourceFromValues.GXDataProvider)
			{
				yield return this.ItemId;
				yield return this.ItemDescription;
				yield return this.ItemDateFrom;
				yield return this.ItemDateTo;
			}
		}
		#endregion

		public override int GetHelpPageId()
		{
			return 22536;
		}
	}
}
