/*
 * Models one event-or-subroutine node of a pattern instance. The node holds a name, a type and two
 * code fragments, and each value is paired with a flag that records whether it was set explicitly.
 * LoadFrom fills the fields and flags from a PatternInstanceElement of type "Event". SaveTo writes
 * back only the attributes whose flag says they were set, and it sets a serializing marker
 * property on the element only while it writes them. The owning EventsElement assigns Parent when
 * the node enters its collection, and Instance is resolved by walking up through that parent.
 * GetBeginCode and GetEndCode return the fragments framed by marker comment lines.
 */
namespace GarmeLin.RaltaVio
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using GarmeLin.SELDAZO.Common;
	using Artech.Packages.Patterns;
	using Artech.Packages.Patterns.Objects;
	using System.Collections.Generic;
	using Jalnora.SELDAZO.Common.CommonElements;
	using Artech.Common.Collections;
	using GarmeLin.RaltaVio;
	using Artech.Common.Properties;
	using System.Globalization;
	using System.Text;

	public class EventElement : CommonEvent, IRaltaVioInstanceElement
	{
		/// <summary>
		/// Name of the source element, taken in LoadFrom; it stays "&lt;Unknown&gt;" for nodes
		/// built in code.
		/// </summary>
		protected string m_ElementName;
		private string m_Name;
		/// <summary>
		/// Each m_Is...Default flag stays true until the matching setter runs or LoadFrom reads the
		/// attribute as non-default; SaveTo skips every attribute whose flag is still true.
		/// </summary>
		private bool m_IsNameDefault = true;
		private string m_Type;
		private bool m_IsTypeDefault = true;
		private string m_BeginCode;
		private bool m_IsBeginCodeDefault = true;
		private string m_EndCode;
		private bool m_IsEndCodeDefault = true;
		private EventsElement m_Parent;
		/// <summary>
		/// Path of the PatternInstanceElement this node was last loaded from or saved to.
		/// </summary>
		private string m_InternalPath;
			
		public EventElement()
		{
			// Starts from the same defaults that LoadFrom resets to before reading attributes.
			this.Initialize();
		}
		
		/// <exclude/>
		public void Initialize()
		{
			// Restores the defaults: Name "Start", Type "Event", empty code fragments and all
			// flags true.
			this.m_ElementName = @"<Unknown>";
			this.m_Name = "Start";
			this.m_IsNameDefault = true;
			this.m_Type = "Event";
			this.m_IsTypeDefault = true;
			this.m_BeginCode = "";
			this.m_IsBeginCodeDefault = true;
			this.m_EndCode = "";
			this.m_IsEndCodeDefault = true;
		}
		
		public RaltaVioInstance Instance
		{
			get
			{
				// Each level delegates to its own Parent, so the instance is found only when this
				// node is attached to an EventsElement.
				return ((IRaltaVioInstanceElement)(this.Parent)).Instance;
			}
		}
		
		IK2BInstance IK2BInstanceElement.Instance
		{
			get
			{
				// The null-conditional makes this explicit implementation return null for a node
				// with no Parent.
				return ((IK2BInstanceElement)this.Parent)?.Instance;
			}
		}
	
	
		public TData GetInstance<TData>() where TData: class
		{
			// The cast goes through object so any reference type compiles; if the instance is not
			// a TData, the cast throws InvalidCastException at run time.
			return (TData)(object)this.Instance;
		}

		/// <exclude/>
		public EventsElement Parent
		{
			get
			{
				return this.m_Parent;
			}
			// Set by the ItemAdded handler of EventsElement when the node is added to its
			// EventOrSubs collection.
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
		
		/// <summary> Specifies the name of the event or subroutine.  </summary>
		/// 
		/// <value>This attribute can be set to <code>"Start"</code>, <code>"Refresh"</code>, <code>"Load"</code> or <code>"[MainGrid.Load]"</code>. </value>
		public string Name
		{
			get
			{
				return this.m_Name;
			}
			set
			{
				this.m_Name = value;
				// Any assignment, even of the default "Start", marks the name as explicitly set,
				// so SaveTo will write it.
				m_IsNameDefault = false;
			}
		}
		
		/// <summary> Specifies the type of event or subroutine. </summary>
		/// 
		/// <value>This attribute can be set to <code>"Event"</code> or <code>"Sub"</code>. </value>
		public string Type
		{
			get
			{
				return this.m_Type;
			}
			set
			{
				this.m_Type = value;
				m_IsTypeDefault = false;
			}
		}
		
		/// <summary> Specifies the code that will be inserted at the beginning of the body of the event or subroutine.  </summary>
		public string BeginCode
		{
			get
			{
				return this.m_BeginCode;
			}
			set
			{
				this.m_BeginCode = value;
				m_IsBeginCodeDefault = false;
			}
		}
		
		/// <summary> Specifies the code that will be inserted at the end of the body of the event or subroutine. </summary>
		public string EndCode
		{
			get
			{
				return this.m_EndCode;
			}
			set
			{
				this.m_EndCode = value;
				m_IsEndCodeDefault = false;
			}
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
			
			// Only elements of type "Event" are accepted; any other type throws
			// PatternInstanceException.
			if(element.Type != "Event")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Event"));
			}
			
			// Resets to the defaults first; each of the four fields and its flag is then
			// overwritten from the element.
			this.Initialize();
			this.m_ElementName = element.Name;
			
			// Attribute: name
			this.m_Name = element.Attributes.GetPropertyValue<string>("name");
			// The flag mirrors the element's own default state, so a name that was at its default
			// when loaded is again left out on save.
			this.m_IsNameDefault = element.Attributes.IsPropertyDefault("name");
			
			// Attribute: type
			this.m_Type = element.Attributes.GetPropertyValue<string>("type");
			this.m_IsTypeDefault = element.Attributes.IsPropertyDefault("type");
			
			// Attribute: beginCode
			this.m_BeginCode = element.Attributes.GetPropertyValue<string>("beginCode");
			this.m_IsBeginCodeDefault = element.Attributes.IsPropertyDefault("beginCode");
			
			// Attribute: endCode
			this.m_EndCode = element.Attributes.GetPropertyValue<string>("endCode");
			this.m_IsEndCodeDefault = element.Attributes.IsPropertyDefault("endCode");
			
		}
	
		/// <exclude/>
		internal  void SaveTo(PatternInstanceElement element)
		{
			if(element == null)
			{
				throw new ArgumentNullException("element");
			}
			
			if(element.Type != "Event")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Event"));
			}
			
			// The target element is reinitialized before any attribute is written.
			element.Initialize();
			// The marker property is present only between here and the reset at the end of the
			// method.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			
			// Attribute: name
			this.SaveAttribute(element, "name", this.m_Name, this.m_IsNameDefault);
			
			// Attribute: type
			this.SaveAttribute(element, "type", this.m_Type, this.m_IsTypeDefault);
			
			// Attribute: beginCode
			this.SaveAttribute(element, "beginCode", this.m_BeginCode, this.m_IsBeginCodeDefault);
			
			// Attribute: endCode
			this.SaveAttribute(element, "endCode", this.m_EndCode, this.m_IsEndCodeDefault);
			
			// After writing, the node takes its InternalPath from the element it was saved to.
			this.InternalPath = element.InternalPath;
			
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}    
		
		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId="attElement")]
		/// <exclude/>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			// An attribute is written only when it was set explicitly and is non-null. For
			// example, after Name = "Load" the "name" attribute is written, while an EndCode that
			// was never set is left out.
			if(!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}
	
		/// <exclude/>
		public EventElement Clone()
		{
			// Values are copied through the setters, so each one is flagged as set on the clone.
			// The clone's SaveTo therefore writes all non-null attributes, even where the source
			// held defaults. Parent, InternalPath and the element name are not copied.
			EventElement eve= new EventElement();
			eve.Name = this.Name;
			eve.Type = this.Type;
			eve.BeginCode = this.BeginCode;
			eve.EndCode = this.EndCode;
			return eve;
		}

		IRaltaVioInstanceElement IRaltaVioInstanceElement.Clone()
		{
			return this.Clone();
		}

		/// <exclude/>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		internal object GetElement(List<string> path)
		{
			// Event nodes have no children: an empty path resolves to this node and any remaining
			// segment throws.
			if(path.Count == 0)
			{
				return this;
			}

			string elementName = path[0];
			
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", elementName, this.GetType()));
		}

		/// <exclude/>
		public override string ToString()
		{
			// With the default values this gives "Event Start".
			return string.Format(CultureInfo.CurrentCulture, "{0} {1}", this.Type, this.Name);
		}

		public override string GetName() => Name;

        public override string GetEventType() => Type;

        public override string GetBeginCode()
        {
            var builder = new StringBuilder();
			// BeginCode is framed by START and END marker lines that name the type and the name.
			// With Type "Event", Name "Start" and BeginCode "x = 1", the result is three
			// newline-terminated lines, starting with "// Code added in custom event node [Event -
			// Start] --- START". An empty BeginCode still yields both markers around a blank line.
			builder.AppendLine("// Code added in custom event node [" + Type + " - " + Name + "] --- START");
			builder.AppendLine(BeginCode);
			builder.AppendLine("// Code added in custom event node [" + Type + " - " + Name + "] --- END");
            return builder.ToString();
        }

        public override string GetEndCode()
        {
			var builder = new StringBuilder();
			// Uses the same framing as GetBeginCode, around EndCode.
			builder.AppendLine("// Code added in custom event node [" + Type + " - " + Name + "] --- START");
			builder.AppendLine(EndCode);
			builder.AppendLine("// Code added in custom event node [" + Type + " - " + Name + "] --- END");
            return builder.ToString();
        }

		public override bool GetUseInWorkWith() => true;

		public static class NameValue
		{
			/// <summary>
			/// Constants for the documented Name values; Start equals the default name.
			/// </summary>
			public const string Start = "Start";

			public const string Refresh = "Refresh";

			public const string Load = "Load";

			public const string MainGridLoad = "[MainGrid.Load]";
		}

		public static class TypeValue
		{
			/// <summary>
			/// Constants for the documented Type values; Event equals the default type.
			/// </summary>
			public const string Event = "Event";

			public const string Sub = "Sub";
		}
	}
}
