/*
 * Holds the settings of one event or subroutine node of a pattern instance and moves them to and
 * from a PatternInstanceElement of type "Event". Every setting has a companion default flag.
 * Initialize sets each flag to true, and the property setter clears it. LoadFrom fills values and
 * flags from the element's attributes, and SaveTo writes back only the settings whose flag is
 * false. The owning EventsElement assigns Parent, which is how Instance is reached. GetBeginCode
 * and GetEndCode return the user's code wrapped in marker comment lines that name the node.
 */
namespace GarmeLin.GarroTix
{
    using System;
	using System.Diagnostics;

	using System.ComponentModel;
	using System.Xml.Serialization;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using System.Globalization;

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

    public partial class EventElement : Jalnora.SELDAZO.Common.CommonElements.CommonEvent, IGarroTixInstanceElement

    {
		/// <summary>
		/// Name of the element this object was last loaded from; it stays "&lt;Unknown&gt;" for
		/// objects built in code or by Clone.
		/// </summary>
		protected string m_ElementName;
		private string m_Name;
		/// <summary>
		/// Each m_Is...Default flag pairs with the field just above it: true means the value was
		/// never explicitly set, so SaveTo leaves that attribute out of the element.
		/// </summary>
		private bool m_IsNameDefault;
		private string m_Type;
		private bool m_IsTypeDefault;
		private string m_BeginCode;
		private bool m_IsBeginCodeDefault;
		private string m_EndCode;
		private bool m_IsEndCodeDefault;
		private bool m_UseInWorkWith;
		private bool m_IsUseInWorkWithDefault;
		private bool m_UseInReport;
		private bool m_IsUseInReportDefault;
		private bool m_UseInExport;
		private bool m_IsUseInExportDefault;
		private bool m_UseInSecondaryView;
		private bool m_IsUseInSecondaryViewDefault;

		/// <summary>
		/// Owning node, assigned by EventsElement when this event is added to its EventOrSubs
		/// collection; it is null until then.
		/// </summary>
		private EventsElement m_Parent;
		private string m_InternalPath;

		/// <summary>
		/// Known values for Name; Start is the same value that Initialize and the DefaultValue
		/// attribute on Name use.
		/// </summary>
		public static class NameValue
		{
			public const string Start = "Start";
			public const string Refresh = "Refresh";				
			public const string MainGridLoad = "[MainGrid.Load]";			
		}

		/// <summary>
		/// Values for Type; Event is the one Initialize starts with.
		/// </summary>
		public static class TypeValue
		{
			public const string Event = "Event";
			public const string Sub = "Sub";
		}

		public EventElement() { Initialize(); }

		/// <summary>
		/// Resets every setting to the value named by its DefaultValue attribute below and marks
		/// each one as default. LoadFrom calls this before reading, so attributes absent from the
		/// element keep these values. If a default changes, change it both here and in the
		/// attribute.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Name = "Start";
			m_IsNameDefault = true;
			m_Type = "Event";
			m_IsTypeDefault = true;
			m_BeginCode = "";
			m_IsBeginCodeDefault = true;
			m_EndCode = "";
			m_IsEndCodeDefault = true;
			m_UseInWorkWith = true;
			m_IsUseInWorkWithDefault = true;
			m_UseInReport = false;
			m_IsUseInReportDefault = true;
			m_UseInExport = false;
			m_IsUseInExportDefault = true;
			m_UseInSecondaryView = false;
			m_IsUseInSecondaryViewDefault = true;
		}

		#region Instance Element

		/// <summary>
		/// Reaches the instance through Parent, so it throws NullReferenceException while the event
		/// has not yet been added to an EventsElement.
		/// </summary>
		public GarroTixInstance Instance
		{
			[DebuggerStepThrough, UIIgnore]
			get { return ((IGarroTixInstanceElement)Parent).Instance; }
		}
		
		/// <summary>
		/// Unlike the public Instance, this uses a null-conditional access and yields null when
		/// there is no parent.
		/// </summary>
		[UIIgnore]
		GarmeLin.SELDAZO.Common.IK2BInstance GarmeLin.SELDAZO.Common.IK2BInstanceElement.Instance
		{
			[DebuggerStepThrough]
			get { return ((GarmeLin.SELDAZO.Common.IK2BInstanceElement)Parent)?.Instance; }
		}

		/// <summary>
		/// The cast through object lets any class type be requested; it throws InvalidCastException
		/// when the instance is not a TData.
		/// </summary>
		[UIIgnore]
		public TData GetInstance<TData>() where TData : class
		{
			return (TData)(object)this.Instance;
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[UIIgnore]
		public EventsElement Parent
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
		
		/// <summary>
		/// This setter, like each setter below, marks its value as explicitly set even when it
		/// assigns the default, so SaveTo will then write it.
		/// </summary>
		[DefaultValue("Start")]
		public string Name
		{
			[DebuggerStepThrough]
			get
			{
				return m_Name;
			}
			[DebuggerStepThrough]
			set
			{
				m_Name = value;
				m_IsNameDefault = false;
			}
		}

		[DefaultValue("Event")]
		public string Type
		{
			[DebuggerStepThrough]
			get
			{
				return m_Type;
			}
			[DebuggerStepThrough]
			set
			{
				m_Type = value;
				m_IsTypeDefault = false;
			}
		}

		[DefaultValue("")]
		[UITextAreaEditor]
		public string BeginCode
		{
			[DebuggerStepThrough]
			get
			{
				return m_BeginCode;
			}
			[DebuggerStepThrough]
			set
			{
				m_BeginCode = value;
				m_IsBeginCodeDefault = false;
			}
		}

		[DefaultValue("")]
		[UITextAreaEditor]
		public string EndCode
		{
			[DebuggerStepThrough]
			get
			{
				return m_EndCode;
			}
			[DebuggerStepThrough]
			set
			{
				m_EndCode = value;
				m_IsEndCodeDefault = false;
			}
		}

		[DefaultValue(true)]
		public bool UseInWorkWith
		{
			[DebuggerStepThrough]
			get
			{
				return m_UseInWorkWith;
			}
			[DebuggerStepThrough]
			set
			{
				m_UseInWorkWith = value;
				m_IsUseInWorkWithDefault = false;
			}
		}

		[DefaultValue(false)]
		public bool UseInReport
		{
			[DebuggerStepThrough]
			get
			{
				return m_UseInReport;
			}
			[DebuggerStepThrough]
			set
			{
				m_UseInReport = value;
				m_IsUseInReportDefault = false;
			}
		}

		[DefaultValue(false)]
		public bool UseInExport
		{
			[DebuggerStepThrough]
			get
			{
				return m_UseInExport;
			}
			[DebuggerStepThrough]
			set
			{
				m_UseInExport = value;
				m_IsUseInExportDefault = false;
			}
		}

		[DefaultValue(false)]
		public bool UseInSecondaryView
		{
			[DebuggerStepThrough]
			get
			{
				return m_UseInSecondaryView;
			}
			[DebuggerStepThrough]
			set
			{
				m_UseInSecondaryView = value;
				m_IsUseInSecondaryViewDefault = false;
			}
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
		/// Reads each attribute's value together with its default flag, so a later SaveTo writes
		/// back only the attributes the element had set. Throws PatternInstanceException when the
		/// element's type is not "Event".
		/// </summary>
		internal void LoadFrom(Element element)
		{
			this.InternalPath = element.InternalPath;

			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "Event")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Event"));

			// Runs after the type check, so a rejected element leaves the settings untouched,
			// although InternalPath has already been copied by then.
			Initialize();

			m_ElementName = element.Name;

			m_Name = element.Attributes.GetPropertyValue<string>("name");
			m_IsNameDefault = element.Attributes.IsPropertyDefault("name");

			m_Type = element.Attributes.GetPropertyValue<string>("type");
			m_IsTypeDefault = element.Attributes.IsPropertyDefault("type");

			m_BeginCode = element.Attributes.GetPropertyValue<string>("beginCode");
			m_IsBeginCodeDefault = element.Attributes.IsPropertyDefault("beginCode");

			m_EndCode = element.Attributes.GetPropertyValue<string>("endCode");
			m_IsEndCodeDefault = element.Attributes.IsPropertyDefault("endCode");

			m_UseInWorkWith = element.Attributes.GetPropertyValue<bool>("useInWorkWith");
			m_IsUseInWorkWithDefault = element.Attributes.IsPropertyDefault("useInWorkWith");

			m_UseInReport = element.Attributes.GetPropertyValue<bool>("useInReport");
			m_IsUseInReportDefault = element.Attributes.IsPropertyDefault("useInReport");

			m_UseInExport = element.Attributes.GetPropertyValue<bool>("useInExport");
			m_IsUseInExportDefault = element.Attributes.IsPropertyDefault("useInExport");

			m_UseInSecondaryView = element.Attributes.GetPropertyValue<bool>("useInSecondaryView");
			m_IsUseInSecondaryViewDefault = element.Attributes.IsPropertyDefault("useInSecondaryView");

		}

		/// <summary>
		/// The target must be of type "Event". The serializing flag is set on the element while the
		/// attributes are written and reset once they are done.
		/// </summary>
		internal void SaveTo(Element element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "Event")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Event"));

			element.Initialize();

			element.Attributes.SilentSetPropertyValue(PatternInstance.PatternInstanceElementIsSerializing, true);

			SaveAttribute(element, "name", m_Name, m_IsNameDefault);
			SaveAttribute(element, "type", m_Type, m_IsTypeDefault);
			SaveAttribute(element, "beginCode", m_BeginCode, m_IsBeginCodeDefault);
			SaveAttribute(element, "endCode", m_EndCode, m_IsEndCodeDefault);
			SaveAttribute(element, "useInWorkWith", m_UseInWorkWith, m_IsUseInWorkWithDefault);
			SaveAttribute(element, "useInReport", m_UseInReport, m_IsUseInReportDefault);
			SaveAttribute(element, "useInExport", m_UseInExport, m_IsUseInExportDefault);
			SaveAttribute(element, "useInSecondaryView", m_UseInSecondaryView, m_IsUseInSecondaryViewDefault);

			// Taken from the element after writing, so this object records the element it was last
			// saved to.
			this.InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty(PatternInstance.PatternInstanceElementIsSerializing);
		}
	
		/// <summary>
		/// Skips values still at their default and null values. For example, a Name never assigned
		/// is left out, while a Name explicitly set to "Start" is written.
		/// </summary>
		void SaveAttribute(Element element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}

		#endregion

		#region Cloning

		/// <summary>
		/// Copies each setting through its property setter, so every copied value is marked as
		/// explicitly set, including those that were defaults. ElementName, InternalPath and Parent
		/// are not copied; the parent is set when the clone is added to an EventsElement.
		/// </summary>
		public EventElement Clone()
		{
			EventElement clone = new EventElement();

			clone.Name = this.Name;
			clone.Type = Type;
			clone.BeginCode = this.BeginCode;
			clone.EndCode = this.EndCode;
			clone.UseInWorkWith = this.UseInWorkWith;
			clone.UseInReport = this.UseInReport;
			clone.UseInExport = this.UseInExport;
			clone.UseInSecondaryView = UseInSecondaryView;
			return clone;
		}
		
		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return Clone();
		}
		#endregion

		#region Helper methods
		/// <summary>
		/// Events have no children. An empty path returns this event, and any remaining segment
		/// throws PatternInstanceException naming that segment.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;

			string name = path[0];
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", name, this.GetType()));
		}
		#endregion	
	
		/// <summary>
		/// Example: Type "Sub" with Name "Refresh" gives "Sub Refresh".
		/// </summary>
		public override string ToString()
		{
			return string.Format(CultureInfo.CurrentCulture, "{0} {1}", Type, Name);
		}

		public override string GetName()
		{
			return this.Name;
		}

		public override string GetEventType()
		{
			return Type;
		}

		/// <summary>
		/// Returns null for a null or empty BeginCode so callers can skip it; whitespace-only code
		/// is still wrapped. Example: Type "Event", Name "Start" and BeginCode "x = 1" give three
		/// lines: a START marker naming [Event - Start], then "x = 1", then the END marker, each
		/// ending with a newline.
		/// </summary>
		public override string GetBeginCode()
		{
			if (string.IsNullOrEmpty(BeginCode))
				return null;

			StringBuilder codeBuilder = new StringBuilder();
			codeBuilder.AppendLine("// Code added in custom event node [" + Type + " - " + Name + "] --- START");
			codeBuilder.AppendLine(BeginCode);
			codeBuilder.AppendLine("// Code added in custom event node [" + Type + " - " + Name + "] --- END");

			return codeBuilder.ToString();
		}

		/// <summary>
		/// Applies the same wrapping and null rule as GetBeginCode, but to EndCode, with identical
		/// marker lines.
		/// </summary>
		public override string GetEndCode()
		{
			if (string.IsNullOrEmpty(EndCode))
				return null;

			StringBuilder codeBuilder = new StringBuilder();
			codeBuilder.AppendLine("// Code added in custom event node [" + Type + " - " + Name + "] --- START");
			codeBuilder.AppendLine(EndCode);
			codeBuilder.AppendLine("// Code added in custom event node [" + Type + " - " + Name + "] --- END");

			return codeBuilder.ToString();
		}

		public override bool GetUseInWorkWith()
		{
			return UseInWorkWith;
		}

	}
}
