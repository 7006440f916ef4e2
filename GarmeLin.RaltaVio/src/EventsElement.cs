/*
 * Holds the events-and-subroutines section of a pattern instance: a Hidden attribute plus an
 * ordered collection of EventElement children. The ItemAdded handler points each child's Parent at
 * this section when it is added, whether through AddEvent, LoadFrom or Clone. LoadFrom rebuilds
 * the collection from the "eventOrSub" children of an "Events" element. SaveTo writes one
 * "eventOrSub" child per event, in collection order. GetElement resolves the next path segment to
 * a child by index and hands the rest of the path to that child.
 */
namespace GarmeLin.RaltaVio
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using GarmeLin.SELDAZO.Common;
	using Artech.Packages.Patterns;
	using Artech.Packages.Patterns.Objects;
	using System.Collections.Generic;
	using GarmeLin.SELDAZO.Common.CommonElements;
	using Artech.Common.Collections;
	using GarmeLin.RaltaVio;
	using Artech.Common.Properties;
	using Jalnora.SELDAZO.Common.CommonElements;
	using CommonEvent = Jalnora.SELDAZO.Common.CommonElements.CommonEvent;

	public class EventsElement : CommonEvents, IRaltaVioInstanceElement
	{
		protected string m_ElementName;
		private string m_Hidden;
		/// <summary>
		/// Stays true until Hidden is assigned or loaded as non-default; while it is true, SaveTo
		/// omits "hidden".
		/// </summary>
		private bool m_IsHiddenDefault = true;
		/// <summary>
		/// Created in Initialize, where the ItemAdded subscription links each child back to this
		/// section.
		/// </summary>
		private BaseCollection<EventElement> m_EventOrSubs;
		private PromptElement m_Parent;
		private string m_InternalPath;
			
		public EventsElement()
		{
			this.Initialize();
		}
		
		/// <exclude/>
		public void Initialize()
		{
			this.m_ElementName = @"<Unknown>";
			this.m_Hidden = "";
			this.m_IsHiddenDefault = true;
			// A fresh collection is created on every call, so a LoadFrom discards the events held
			// before it.
			this.m_EventOrSubs = new BaseCollection<EventElement>();
			// The handler is attached only to the new collection; without it, added events would
			// have no Parent and could not resolve Instance.
			this.m_EventOrSubs.ItemAdded += new EventHandler<CollectionItemEventArgs<EventElement>>(EventOrSubs_ItemAdded);
		}
		
		public RaltaVioInstance Instance
		{
			get
			{
				// The instance comes from the PromptElement parent.
				return ((IRaltaVioInstanceElement)(this.Parent)).Instance;
			}
		}
		
		IK2BInstance IK2BInstanceElement.Instance
		{
			get
			{
				// Returns null when this section has no Parent.
				return ((IK2BInstanceElement)this.Parent)?.Instance;
			}
		}
	
	
		public TData GetInstance<TData>() where TData: class
		{
			return (TData)(object)this.Instance;
		}

		/// <exclude/>
		public PromptElement Parent
		{
			get
			{
				return this.m_Parent;
			}
			internal set
			{
				this.m_Parent = value;
			}
		}
		
		IRaltaVioInstanceElement IRaltaVioInstanceElement.Parent
		{
			get
			{
				return this.Parent;
			}
		}
		
		IK2BInstanceElement IK2BInstanceElement.Parent
		{
			get
			{
				return this.Parent;
			}
		}
			
		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return this.Clone();
		}
			
		internal string ElementName
		{
			get
			{
				return this.m_ElementName;
			}
		}
		
		/// <summary> Is the definition available in the visual editor?  </summary>
		/// 
		/// <value>This attribute can be set to <code>"Yes"</code>. </value>
		public string Hidden
		{
			get
			{
				return this.m_Hidden;
			}
			set
			{
				this.m_Hidden = value;
				m_IsHiddenDefault = false;
			}
		}
			
		/// <summary>  "Event" (LGX &lt;eventOrSub type="Event" /&gt;) or "sub" (LGX &lt;eventOrSub type="Sub" /&gt;) rules of the LGX &lt;eventOrSubs /&gt; section.   </summary>
		public IBaseCollection<EventElement> EventOrSubs
		{
			get
			{
				return this.m_EventOrSubs;
			}
		}
		
		/// <summary> Create a new "Event" (LGX &lt;eventOrSub type="Event" /&gt;) or "sub" (LGX &lt;eventOrSub type="Sub" /&gt;) rule of the LGX &lt;eventOrSubs /&gt; section. This element will be added to the events and subroutines. </summary>
		public EventElement AddEvent()
		{
			// The new event starts with the EventElement defaults, gets its Parent during Add, and
			// is appended last.
			EventElement eventElement = new EventElement();
			this.m_EventOrSubs.Add(eventElement);
			return eventElement;
		}

		/// <exclude/>
		private void EventOrSubs_ItemAdded(object sender, CollectionItemEventArgs<EventElement> e)
		{
			// Keeps the child's Parent in step with membership in this collection.
			e.Data.Parent = this;
		}
			    
		/// <exclude/>
		public string InternalPath
		{
			get
			{
				return this.m_InternalPath;
			}
			internal set
			{
				this.m_InternalPath = value;
			}
		}
		
		/// <exclude/>
		internal void LoadFrom(PatternInstanceElement element)
		{
			this.InternalPath = element.InternalPath;
	
			if(element == null)
			{
				throw new ArgumentNullException("element");
			}
			
			// Only elements of type "Events" are accepted; any other type throws
			// PatternInstanceException.
			if(element.Type != "Events")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Events"));
			}
			
			// Replaces the collection, so children from earlier loads or additions are dropped
			// before the new ones are read.
			this.Initialize();
			this.m_ElementName = element.Name;
			
			// Attribute: hidden
			this.m_Hidden = element.Attributes.GetPropertyValue<string>("hidden");
			this.m_IsHiddenDefault = element.Attributes.IsPropertyDefault("hidden");
			
			// Children are matched by element name and read in order; any child not named
			// "eventOrSub" is skipped.
			foreach(PatternInstanceElement childElement in element.Children)
			{
				if(childElement.Name == "eventOrSub")
				{
					// Element: eventOrSub
					EventElement eventElement = new EventElement();
					// The event is fully loaded before it is added, so ItemAdded sets Parent on an
					// already populated node.
					eventElement.LoadFrom(childElement);
					this.EventOrSubs.Add(eventElement);
					continue;
				}
				
			}
		}
	
		/// <exclude/>
		internal  void SaveTo(PatternInstanceElement element)
		{
			if(element == null)
			{
				throw new ArgumentNullException("element");
			}
			
			if(element.Type != "Events")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Events"));
			}
			
			element.Initialize();
			// The marker property is present only until the reset at the end of the method.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			
			// Attribute: hidden
			this.SaveAttribute(element, "hidden", this.m_Hidden, this.m_IsHiddenDefault);
			
			if (this.m_EventOrSubs != null)
			{
				// Each event gets a new "eventOrSub" child element, in collection order, which is
				// the order LoadFrom reads back.
				foreach(EventElement child in this.EventOrSubs)
				{
					PatternInstanceElement childElement = element.Children.AddNewElement("eventOrSub");
					child.SaveTo(childElement);
				}
				
			}
			
			this.InternalPath = element.InternalPath;
			
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}    
		
		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId="attElement")]
		/// <exclude/>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if(!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}
	
		/// <exclude/>
		public EventsElement Clone()
		{
			EventsElement events= new EventsElement();
			events.Hidden = this.Hidden;

			// Each event is cloned and added through the new collection, so every clone gets the
			// new section as Parent. Hidden is copied through its setter, so it is flagged as set
			// on the copy.
			foreach(EventElement childNode in this.EventOrSubs)
			{
				events.EventOrSubs.Add(childNode.Clone());
			}
			return events;
		}

		IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone()
		{
			return this.Clone();
		}

		/// <exclude/>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		internal object GetElement(List<string> path)
		{
			if(path.Count == 0)
			{
				return this;
			}

			// Get next Child Type and Index
			string elementName;
			int elementIndex;
			// ParseChildPath splits the first segment into a child name and an index. The segment
			// is then removed from the caller's list, so the list is consumed as the walk
			// descends.
			RaltaVioInstance.ParseChildPath(path[0], out elementName, out elementIndex);
			path.RemoveAt(0);

			if(elementName == "eventOrSub")
			{
				// An index outside 0 to Count-1 returns null rather than throwing; for example,
				// index 2 with two events gives null.
				if(this.EventOrSubs != null && elementIndex >= 0 && elementIndex < this.EventOrSubs.Count)
				{
					return this.EventOrSubs[elementIndex].GetElement(path);
				}
				
				return null;
			}
			
			// Any child name other than "eventOrSub" throws.
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", elementName, this.GetType()));
		}

		/// <exclude/>
		public override string ToString()
		{
			return "Events & Subroutines";
		}

		/// <summary>"Event" (LGX &lt;ioEvent /&gt;) or "sub" (LGX &lt;ioSub /&gt;) rules of the attribute eventOrSubs.</summary>
		public override IEnumerable<CommonEvent> GetEventOrSubs() => this.EventOrSubs;
    }
}
