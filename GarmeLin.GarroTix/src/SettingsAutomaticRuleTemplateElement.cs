/*
 * Holds the settings of one automatic rule template (name, description, name-matching regex,
 * domain and rules text) and moves them to and from a pattern instance element of type
 * "AutomaticRuleTemplate". Each value is paired with an is-default flag: public setters clear the
 * flag, LoadFrom reads it back from the element, and SaveTo writes only values whose flag is
 * cleared and which are not null. The domain is stored as a reference and resolved lazily through
 * the parent's settings model. For that reason Parent must be set before Domain or DomainName is
 * read while only a reference is held.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix
{
	public class SettingsAutomaticRuleTemplateElement : IGarroTixSettingsElement
	{
		/// <summary>
		/// Set to the source element's name by LoadFrom; stays "&lt;Unknown&gt;" for instances that
		/// were built or cloned.
		/// </summary>
		protected	string	m_ElementName;

		private		string				m_Name;
		private		bool				m_IsNameDefault;
		private		string				m_Description;
		private		bool				m_IsDescriptionDefault;
		private		string				m_NameMatchRegex;
		private		bool				m_IsNameMatchRegexDefault;
		/// <summary>
		/// The domain object, its reference and its name are three views of one value; the
		/// reference is what gets saved, and the other two are filled on demand.
		/// </summary>
		private		Domain				m_Domain;
		private		KBObjectReference	m_DomainReference;
		private		string				m_DomainName;
		private		bool				m_IsDomainDefault;
		private		string				m_RulesTemplate;
		private		bool				m_IsRulesTemplateDefault;
		/// <summary>
		/// Settings is reached through this parent, so a null parent makes Settings, and any lazy
		/// domain lookup, throw a NullReferenceException.
		/// </summary>
		private		SettingsTransactionElement	m_Parent;
		private		string				m_InternalPath;

		#region Init

		public SettingsAutomaticRuleTemplateElement()
			: base()
		{
			Initialize();
		}

		public SettingsAutomaticRuleTemplateElement(string name)
			: base()
		{
			Initialize();
			// Going through the setter marks the name as non-default, so SaveTo will write it.
			Name = name;
		}

		/// <summary>
		/// Resets values and flags but leaves Parent and InternalPath untouched; LoadFrom relies on
		/// this because it sets InternalPath before calling Initialize.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";

			m_Name = "";
			m_IsNameDefault = true;
			m_Description = "";
			m_IsDescriptionDefault = true;
			m_NameMatchRegex = "";
			m_IsNameMatchRegexDefault = true;
			m_Domain = null;
			m_DomainReference = null;
			m_DomainName = null;
			m_IsDomainDefault = true;
			m_RulesTemplate = "";
			m_IsRulesTemplateDefault = true;
		}

		#endregion

		#region Properties

		public GarroTixSettings Settings
		{
			get { return ((IGarroTixSettingsElement)this.Parent).Settings; }
		}

		public SettingsTransactionElement Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}

		IGarroTixSettingsElement IGarroTixSettingsElement.Parent
		{
			get { return this.Parent; }
		}

		internal string ElementName
		{
			get { return m_ElementName; }
		}

		public string Name
		{
			get { return m_Name; }
			set
			{
				m_Name = value;
				m_IsNameDefault = false;
			}
		}

		public string Description
		{
			get { return m_Description; }
			set
			{
				m_Description = value;
				m_IsDescriptionDefault = false;
			}
		}

		public string NameMatchRegex
		{
			get { return m_NameMatchRegex; }
			set
			{
				m_NameMatchRegex = value;
				m_IsNameMatchRegexDefault = false;
			}
		}

		public Domain Domain
		{
			get
			{
				// Resolves only while nothing is cached. A null result is not cached, so the
				// lookup runs again on the next read.
				if (m_Domain == null && m_DomainReference != null)
				{
					m_Domain = (Domain)m_DomainReference.GetKBObject(this.Settings.Model);
				}
				return m_Domain;
			}
			set
			{
				m_Domain = value;
				// Setting null clears the reference and the cached name as well, so SaveTo then
				// skips the domain, because SaveAttribute ignores null values.
				m_DomainReference = (m_Domain != null) ? new KBObjectReference(m_Domain) : null;
				m_DomainName = (m_Domain != null) ? m_Domain.Name : null;
				m_IsDomainDefault = false;
			}
		}

		public string DomainName
		{
			get
			{
				// Gets the name from the reference without loading the domain object itself.
				if (m_DomainName == null && m_DomainReference != null)
				{
					m_DomainName = m_DomainReference.GetName(this.Settings.Model);
				}
				return m_DomainName;
			}
		}

		public string RulesTemplate
		{
			get { return m_RulesTemplate; }
			set
			{
				m_RulesTemplate = value;
				m_IsRulesTemplateDefault = false;
			}
		}

		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}

		#endregion

		internal void LoadFrom(PatternInstanceElement element)
		{
			#region Validations
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "AutomaticRuleTemplate")
			{
				throw new Artech.Packages.Patterns.PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "AutomaticRuleTemplate"));
			}
			#endregion
			InternalPath = element.InternalPath;

			// The domain object and name stay null after this reset and are resolved later from
			// the loaded reference.
			Initialize();
			m_ElementName = element.Name;
			m_Name = element.Attributes.GetPropertyValue<string>("name");
			m_IsNameDefault = element.Attributes.IsPropertyDefault("name");
			m_Description = element.Attributes.GetPropertyValue<string>("description");
			m_IsDescriptionDefault = element.Attributes.IsPropertyDefault("description");
			m_NameMatchRegex = element.Attributes.GetPropertyValue<string>("nameMatchRegex");
			m_IsNameMatchRegexDefault = element.Attributes.IsPropertyDefault("nameMatchRegex");
			m_DomainReference = element.Attributes.GetPropertyValue<KBObjectReference>("domainReference");
			m_IsDomainDefault = element.Attributes.IsPropertyDefault("domain");
			m_RulesTemplate = element.Attributes.GetPropertyValue<string>("rulesTemplate");
			m_IsRulesTemplateDefault = element.Attributes.IsPropertyDefault("rulesTemplate");
		}

		internal void SaveTo(PatternInstanceElement element)
		{
			#region Validations
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "AutomaticRuleTemplate")
			{
				throw new Artech.Packages.Patterns.PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "AutomaticRuleTemplate"));
			}
			#endregion

			element.Initialize();

			// The serializing marker brackets the attribute writes below and is reset once they
			// are done.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			SaveAttribute(element, "name", m_Name, m_IsNameDefault);
			SaveAttribute(element, "description", m_Description, m_IsDescriptionDefault);
			SaveAttribute(element, "nameMatchRegex", m_NameMatchRegex, m_IsNameMatchRegexDefault);
			SaveAttribute(element, "domainReference", m_DomainReference, m_IsDomainDefault);
			SaveAttribute(element, "rulesTemplate", m_RulesTemplate, m_IsRulesTemplateDefault);
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Writes nothing when the value is default or null; for example, a Name set to null
		/// through the setter is non-default but still skipped.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		/// <summary>
		/// Copies through the setters, so every copied value counts as non-default. Parent,
		/// InternalPath and ElementName are not copied, and reading this.Domain may first resolve
		/// the reference through this instance's parent.
		/// </summary>
		public SettingsAutomaticRuleTemplateElement Clone()
		{
			SettingsAutomaticRuleTemplateElement clone = new SettingsAutomaticRuleTemplateElement();

			clone.Name = this.Name;
			clone.Description = this.Description;
			clone.NameMatchRegex = this.NameMatchRegex;
			clone.Domain = this.Domain;
			clone.RulesTemplate = this.RulesTemplate;

			return clone;
		}

		IGarroTixSettingsElement IGarroTixSettingsElement.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// The element has no children: an empty path returns itself, and any other path throws,
		/// naming its first segment.
		/// </summary>
		internal Object GetElement(List<string> path)
		{
			if (path.Count == 0)
			{
				return this;
			}
			else
			{
				string childName = path[0];
				throw new Artech.Packages.Patterns.PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", childName, this.GetType()));
			}
		}

		public override string ToString()
		{
			// Formats with the current culture; a null Name shows as an empty string after the
			// prefix.
			return string.Format(CultureInfo.CurrentCulture, "Automatic rule: {0}", this.Name);
		}
	}
}
