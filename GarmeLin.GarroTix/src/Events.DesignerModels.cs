/*
 * Holds the ordered list of events and subroutines of a pattern instance and maps it to a
 * PatternInstanceElement of type "Events". In that element, each child named "eventOrSub" holds
 * one EventElement. Adding to EventOrSubs, whether through AddEvent, LoadFrom or Clone, fires
 * ItemAdded, which makes this object the item's Parent so that events can reach the instance.
 * LoadFrom and SaveTo recurse into each child in list order, and GetElement walks a list of path
 * segments down to a single event.
 */
namespace GarmeLin.GarroTix
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using System.ComponentModel;
	using System.Xml.Serialization;

	using Artech.Common.Diagnostics;
	using Artech.Common.Collections;
	using Artech.Common.Framework.Commands;
	using Artech.Architecture.Common.Services;
	using Artech.Common.Properties;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Descriptors;
	using Artech.Architecture.UI.Framework.Objects;
	using Artech.Architecture.UI.Framework.Packages;
	using Artech.Architecture.UI.Framework.Services;
	using Artech.Genexus.Common.Parts;
	using Artech.Packages.Patterns;
	using Artech.Packages.Patterns.Objects;
	
	using CommonElements = GarmeLin.SELDAZO.Common.CommonElements;
	using Element = Artech.Packages.Patterns.Objects.PatternInstanceElement;
	
	[System.Xml.Serialization.XmlInclude(typeof(EventElement))]
	public partial class EventsElement : GarmeLin.SELDAZO.Common.CommonElements.CommonEvents, IGarroTixInstanceElement

	{
		protected string m_ElementName;
		private string m_Hidden;
		private bool m_IsHiddenDefault;

		/// <summary>
		/// Created together with its ItemAdded subscription in Initialize; the handler is attached
		/// only to this instance, so replacing the collection anywhere else would stop parents from
		/// being set on new items.
		/// </summary>
		private BaseCollection<EventElement> m_EventOrSubs;

		/// <summary>
		/// Set by the owning node; Instance and the interface members all resolve through it.
		/// </summary>
		private IGarroTixInstanceElement m_Parent;
		private string m_InternalPath;
		
		public EventsElement() { Initialize(); }

		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Hidden = "";
			m_IsHiddenDefault = true;

			m_EventOrSubs = new BaseCollection<EventElement>();
			m_EventOrSubs.ItemAdded += EventOrSubs_ItemAdded;
		}

		#region Instance Element

		/// <summary>
		/// Throws NullReferenceException when Parent is null; the explicit interface version below
		/// returns null instead.
		/// </summary>
		public GarroTixInstance Instance
		{
			[DebuggerStepThrough, UIIgnore]
			get { return Parent.Instance; }
		}
		
		[UIIgnore]
		GarmeLin.SELDAZO.Common.IK2BInstance GarmeLin.SELDAZO.Common.IK2BInstanceElement.Instance
		{
			[DebuggerStepThrough]
			get { return ((GarmeLin.SELDAZO.Common.IK2BInstanceElement)Parent)?.Instance; }
		}

		/// <summary>
		/// Throws InvalidCastException when the instance is not a TData.
		/// </summary>
		[UIIgnore]
		public TData GetInstance<TData>() where TData : class
		{
			return (TData)(object)this.Instance;
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[UIIgnore]
		public IGarroTixInstanceElement Parent
		{
			[DebuggerStepThrough]
			get
			{
				return m_Parent;
			}
			internal set
			{
				m_Parent = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[UIIgnore]
		IGarroTixInstanceElement IGarroTixInstanceElement.Parent
		{
			[DebuggerStepThrough]
			get
			{
				return Parent;
			}
		}
		
		[UIIgnore]
		GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Parent
		{
			[DebuggerStepThrough]
			get
			{
				return Parent;
			}
		}
		
		[UIIgnore]
		GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Clone()
		{
			return Clone();
		}
		#endregion

		[UIIgnore]
		internal string ElementName
		{
			[DebuggerStepThrough]
			get
			{
				return m_ElementName;
			}
		}
		
		[DefaultValue("")]
		[UITextAreaEditor]
		public string Hidden
		{
			[DebuggerStepThrough]
			get
			{
				return m_Hidden;
			}
			[DebuggerStepThrough]
			set
			{
				m_Hidden = value;
				m_IsHiddenDefault = false;
			}
		}

		public IBaseCollection<EventElement> EventOrSubs
		{
			[DebuggerStepThrough]
			get
			{
				return m_EventOrSubs;
			}
		}

		
		/// <summary>
		/// Adds an event with the Initialize defaults (type Event, name Start, all still marked
		/// default) and returns it so the caller can set it up.
		/// </summary>
		public EventElement AddEvent()
		{
			EventElement element = new EventElement();
			m_EventOrSubs.Add(element);
			return element;
		}

		/// <summary>
		/// Keeps the rule that every event in the collection points back to this node.
		/// </summary>
		private void EventOrSubs_ItemAdded(object sender, CollectionItemEventArgs<EventElement> e)
		{
			e.Data.Parent = this;
		}

		#region Manual
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[UIIgnore]
		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}
		#endregion

		#region LoadFrom / SaveTo

		/// <summary>
		/// Requires an element of type "Events". Initialize replaces the collection, so any events
		/// held before loading are dropped.
		/// </summary>
		internal void LoadFrom(Element element)
		{
			this.InternalPath = element.InternalPath;

			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "Events")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Events"));

			Initialize();

			m_ElementName = element.Name;

			m_Hidden = element.Attributes.GetPropertyValue<string>("hidden");
			m_IsHiddenDefault = element.Attributes.IsPropertyDefault("hidden");

			// Children with any other name are skipped. An "eventOrSub" child whose type is not
			// "Event" throws out of the loop, leaving the events loaded before it in the
			// collection.
			foreach (Element childElement in element.Children)
			{
				if (childElement.Name == "eventOrSub")
				{
					EventElement eventOrSub = new EventElement();
					eventOrSub.LoadFrom(childElement);
					this.EventOrSubs.Add(eventOrSub);
				}
			}

		}

		internal void SaveTo(Element element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "Events")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Events"));

			element.Initialize();

			element.Attributes.SilentSetPropertyValue(PatternInstance.PatternInstanceElementIsSerializing, true);

			SaveAttribute(element, "hidden", m_Hidden, m_IsHiddenDefault);

			// Children are appended in collection order, so the element's child order matches
			// EventOrSubs.
			if (m_EventOrSubs != null)
			{
				foreach (EventElement eventOrSub in this.EventOrSubs)
				{
					Element childElement = element.Children.AddNewElement("eventOrSub");
					eventOrSub.SaveTo(childElement);
				}
			}

			this.InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty(PatternInstance.PatternInstanceElementIsSerializing);
		}
	
		void SaveAttribute(Element element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}

		#endregion

		#region Cloning

		/// <summary>
		/// Deep copy: each event is cloned and then added, which sets this clone as its parent.
		/// Hidden goes through its setter and is therefore marked as explicitly set.
		/// </summary>
		public EventsElement Clone()
		{
			EventsElement clone = new EventsElement();

			clone.Hidden = this.Hidden;
			foreach (EventElement eventOrSub in this.EventOrSubs)
			{
				clone.EventOrSubs.Add(eventOrSub.Clone());
			}
			return clone;
		}
		
		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return Clone();
		}
		#endregion

		#region Helper methods

		/// <summary>
		/// Removes the first segment from the caller's list, so the list shrinks as the walk
		/// descends. Example: with three events, if ParseChildPath yields "eventOrSub" and index 1,
		/// the rest of the path goes to the second event. Index 3 or -1 gives null, and any other
		/// name throws.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;

			string name;
			int index;
			GarroTixInstance.ParseChildPath(path[0], out name, out index);
			path.RemoveAt(0);

			if (name == "eventOrSub")
			{
				if (this.EventOrSubs != null && index >= 0 && index < this.EventOrSubs.Count)
					return this.EventOrSubs[index].GetElement(path);

				return null;
			}
			else
			{
				throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", name, this.GetType()));
			}
		}
		#endregion	
	
		public override string ToString()
		{
			return "Events & Subroutines";
		}

		/// <summary>
		/// Returns the live collection itself, viewed as its base element type, so callers see
		/// later additions.
		/// </summary>
		public override IEnumerable<Jalnora.SELDAZO.Common.CommonElements.CommonEvent> GetEventOrSubs()
		{
			return this.EventOrSubs;
		}

	}
	
}
