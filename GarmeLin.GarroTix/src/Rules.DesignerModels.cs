/*
 * Holds the rules of a pattern instance and maps them to a PatternInstanceElement of type "Rules".
 * In that element, each child named "rule" holds one RuleElement. Adding a rule to Rules, whether
 * through AddRule, LoadFrom or Clone, fires ItemAdded, which sets this object as the rule's
 * Parent. LoadFrom rebuilds the list from the element's children in their order, and SaveTo writes
 * one child per rule in list order. GetElement resolves a path segment to a rule by its index.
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
	
	[System.Xml.Serialization.XmlInclude(typeof(RuleElement))]
	public partial class RulesElement : GarmeLin.SELDAZO.Common.CommonElements.CommonRules, IGarroTixInstanceElement

	{
		protected string m_ElementName;
		private string m_Hidden;
		private bool m_IsHiddenDefault;

		/// <summary>
		/// Created with its ItemAdded subscription in Initialize; each call replaces the previous
		/// collection together with its rules.
		/// </summary>
		private BaseCollection<RuleElement> m_Rules;

		private IGarroTixInstanceElement m_Parent;
		private string m_InternalPath;
		
		public RulesElement() { Initialize(); }

		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Hidden = "";
			m_IsHiddenDefault = true;

			m_Rules = new BaseCollection<RuleElement>();
			m_Rules.ItemAdded += Rules_ItemAdded;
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

		public IBaseCollection<RuleElement> Rules
		{
			[DebuggerStepThrough]
			get
			{
				return m_Rules;
			}
		}

		
		/// <summary>
		/// Creates a rule with empty Code, still marked default, adds it so its parent is set, and
		/// returns it.
		/// </summary>
		public RuleElement AddRule()
		{
			RuleElement element = new RuleElement();
			m_Rules.Add(element);
			return element;
		}

		/// <summary>
		/// Keeps each rule in the collection pointing back to this node.
		/// </summary>
		private void Rules_ItemAdded(object sender, CollectionItemEventArgs<RuleElement> e)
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
		/// Requires an element of type "Rules". Initialize runs after the type check and discards
		/// any rules held before loading.
		/// </summary>
		internal void LoadFrom(Element element)
		{
			this.InternalPath = element.InternalPath;

			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "Rules")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Rules"));

			Initialize();

			m_ElementName = element.Name;

			m_Hidden = element.Attributes.GetPropertyValue<string>("hidden");
			m_IsHiddenDefault = element.Attributes.IsPropertyDefault("hidden");

			// Children with other names are skipped. A "rule" child of the wrong type throws
			// mid-loop, keeping the rules added so far.
			foreach (Element childElement in element.Children)
			{
				if (childElement.Name == "rule")
				{
					RuleElement rule = new RuleElement();
					rule.LoadFrom(childElement);
					this.Rules.Add(rule);
				}
			}

		}

		/// <summary>
		/// The target must be of type "Rules". The serializing flag stays set on the element while
		/// the hidden attribute and all rule children are written.
		/// </summary>
		internal void SaveTo(Element element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			if (element.Type != "Rules")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Rules"));

			element.Initialize();

			element.Attributes.SilentSetPropertyValue(PatternInstance.PatternInstanceElementIsSerializing, true);

			SaveAttribute(element, "hidden", m_Hidden, m_IsHiddenDefault);

			// Writes one "rule" child per item in list order; an empty list writes no children.
			if (m_Rules != null)
			{
				foreach (RuleElement rule in this.Rules)
				{
					Element childElement = element.Children.AddNewElement("rule");
					rule.SaveTo(childElement);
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
		/// Deep copy: each rule is cloned and added, which makes this clone its parent. Hidden is
		/// marked as explicitly set because it is assigned through its setter.
		/// </summary>
		public RulesElement Clone()
		{
			RulesElement clone = new RulesElement();

			clone.Hidden = this.Hidden;
			foreach (RuleElement rule in this.Rules)
			{
				clone.Rules.Add(rule.Clone());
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
		/// Removes the first segment from the caller's list. Example: with three rules, if
		/// ParseChildPath yields "rule" and index 2, the rest of the path goes to the third rule.
		/// Index 5 gives null, and any other name throws.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
				return this;

			string name;
			int index;
			GarroTixInstance.ParseChildPath(path[0], out name, out index);
			path.RemoveAt(0);

			if (name == "rule")
			{
				if (this.Rules != null && index >= 0 && index < this.Rules.Count)
					return this.Rules[index].GetElement(path);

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
			return "Rules";
		}

		/// <summary>
		/// Builds a new collection instance on each call, typed as the base rule type. Adding to it
		/// does not run Rules_ItemAdded, which is subscribed only on m_Rules.
		/// </summary>
		public override IBaseCollection<GarmeLin.SELDAZO.Common.CommonElements.CommonRule> GetRules()
		{
			return new BaseCollection<GarmeLin.SELDAZO.Common.CommonElements.CommonRule> (this.Rules.ConvertEnumerable<GarmeLin.SELDAZO.Common.CommonElements.CommonRule>());
		}

	}
	
}
