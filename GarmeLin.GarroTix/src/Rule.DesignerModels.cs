/*
 * Holds the code text of one rule of a pattern instance and maps it to a PatternInstanceElement of
 * type "Rule" that has a single "code" attribute. Code has a default flag that Initialize sets and
 * the setter clears. LoadFrom reads both the value and the flag, and SaveTo writes the attribute
 * only when the flag is false and the value is not null. The owning RulesElement assigns Parent,
 * which is how the instance is reached.
 */
namespace GarmeLin.GarroTix
{
    using System;
	using System.Diagnostics;

	using System.ComponentModel;
	using System.Xml.Serialization;
	using System.Collections.Generic;
	using System.Linq;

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

    public partial class RuleElement : GarmeLin.SELDAZO.Common.CommonElements.CommonRule, IGarroTixInstanceElement

    {
		/// <summary>
		/// Name of the element last loaded from; it stays "&lt;Unknown&gt;" for rules created in
		/// code or by Clone.
		/// </summary>
		protected string m_ElementName;
		private string m_Code;
		private bool m_IsCodeDefault;

		/// <summary>
		/// Assigned by RulesElement when this rule is added to its Rules collection; it is null
		/// until then.
		/// </summary>
		private RulesElement m_Parent;
		private string m_InternalPath;

		public RuleElement() { Initialize(); }

		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Code = "";
			m_IsCodeDefault = true;
		}

		#region Instance Element

		/// <summary>
		/// Throws NullReferenceException while the rule has no parent; the explicit interface
		/// version below returns null instead.
		/// </summary>
		public GarroTixInstance Instance
		{
			[DebuggerStepThrough, UIIgnore]
			get { return ((IGarroTixInstanceElement)Parent).Instance; }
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
		public RulesElement Parent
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
		/// Any assignment, even of "", marks Code as explicitly set, so SaveTo will write it.
		/// </summary>
		[DefaultValue("")]
		[UITextAreaEditor]
		public string Code
		{
			[DebuggerStepThrough]
			get
			{
				return m_Code;
			}
			[DebuggerStepThrough]
			set
			{
				m_Code = value;
				m_IsCodeDefault = false;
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
		/// Requires an element of type "Rule". Initialize runs after the type check, and only a
		/// code attribute the element actually holds overrides the empty default.
		/// </summary>
		internal void LoadFrom(Element element)
		{
			this.InternalPath = element.InternalPath;

			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "Rule")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Rule"));

			Initialize();

			m_ElementName = element.Name;

			m_Code = element.Attributes.GetPropertyValue<string>("code");
			m_IsCodeDefault = element.Attributes.IsPropertyDefault("code");

		}

		/// <summary>
		/// The target must be of type "Rule". The serializing flag is set on the element while the
		/// code attribute is written and reset afterwards.
		/// </summary>
		internal void SaveTo(Element element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "Rule")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Rule"));

			element.Initialize();

			element.Attributes.SilentSetPropertyValue(PatternInstance.PatternInstanceElementIsSerializing, true);

			SaveAttribute(element, "code", m_Code, m_IsCodeDefault);

			this.InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty(PatternInstance.PatternInstanceElementIsSerializing);
		}
	
		/// <summary>
		/// Leaves the attribute out when Code is still at its default or is null.
		/// </summary>
		void SaveAttribute(Element element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
				element.Attributes.SilentSetPropertyValue(attName, attValue);
		}

		#endregion

		#region Cloning

		/// <summary>
		/// Copies only Code, through its setter, so the clone always treats Code as explicitly set.
		/// The clone's parent comes from the collection it is later added to.
		/// </summary>
		public RuleElement Clone()
		{
			RuleElement clone = new RuleElement();

			clone.Code = this.Code;
			return clone;
		}
		
		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return Clone();
		}
		#endregion

		#region Helper methods
		/// <summary>
		/// A rule has no children. An empty path returns this rule, and any segment left over
		/// throws.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;

			string name = path[0];
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", name, this.GetType()));
		}
		#endregion	
	
		public override string ToString()
		{
			return "Rule";
		}

		/// <summary>
		/// Returns the raw text with no marker lines, unlike the event code hooks.
		/// </summary>
		public override String GetCode()
        {
			return this.Code;
        }
	}
}
