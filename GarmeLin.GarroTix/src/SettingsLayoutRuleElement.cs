/*
 * Holds one layout rule in a settings tree, made of up to three optional parts: a condition
 * operator, a pattern condition and a list of transformations. Each part gets this rule as its
 * parent when it is assigned, and its Settings lookup climbs back through that link. LoadFrom
 * rebuilds the parts from a "LayoutRule" pattern instance element by matching child names, and
 * SaveTo writes back only the parts that are present. Clone copies the parts deeply, and
 * GetElement follows a path of child names down into them. Validation for generation is passed
 * straight to the base class.
 */
using Artech.Packages.Patterns.Objects;
using Artech.Common.Diagnostics;
using System;
using System.Collections.Generic;

using Artech.Common.Properties;
using Artech.Common.Collections;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using Artech.Packages.Patterns;
using Artech.Architecture.Common.Objects;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Helpers;
using Artech.Genexus.Common;

namespace GarmeLin.GarroTix
{
	public class SettingsLayoutRuleElement : BaseSettingsLayoutRuleElement, IGarroTixSettingsElement, ISettingsLayoutRuleElement, IValidateRule
	{
		#region Members
		/// <summary>
		/// Set by LoadFrom to the name of the source element. It stays "&lt;Unknown&gt;" for rules
		/// that are built in code or cloned.
		/// </summary>
		protected string m_ElementName;

		private SettingsConditionOpElement m_ConditionOp;

		private SettingsPatternConditionElement m_PatternCondition;

		private SettingsTransformationsElement m_Transformations;

		/// <summary>
		/// Null until an owner attaches this rule. Settings dereferences it, so reading Settings on
		/// a detached rule throws a NullReferenceException.
		/// </summary>
		private IGarroTixSettingsElement m_Parent;

		private string m_InternalPath;
		#endregion

		#region Constructors
		public SettingsLayoutRuleElement()
		{
			Initialize();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Resets the name and drops all three parts. Parent and InternalPath are kept, so a reload
		/// stays attached to its owner.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_ConditionOp = null;
			m_PatternCondition = null;
			m_Transformations = null;
		}

		/// <summary>
		/// Resolved recursively by asking each ancestor in turn, so there is no cached copy to keep
		/// in sync.
		/// </summary>
		public GarroTixSettings Settings
		{
			get
			{
				return Parent.Settings;
			}
		}

		public IGarroTixSettingsElement Parent
		{
			get
			{
				return m_Parent;
			}
			// We want to be able to set the parent only internally
			internal set
			{
				m_Parent = value;
			}
		}

		/// <summary>
		/// Explicit interface member that returns the same parent to callers holding only
		/// IGarroTixSettingsElement.
		/// </summary>
		IGarroTixSettingsElement IGarroTixSettingsElement.Parent
		{
			get
			{
				return Parent;
			}
		}

		internal string ElementName
		{
			get
			{
				return m_ElementName;
			}
		}

		public SettingsConditionOpElement ConditionOp
		{
			get
			{
				return m_ConditionOp;
			}
			// Assigning a part also claims it by setting its Parent to this rule. Assigning null
			// removes the part but leaves the old child's Parent pointing here.
			set
			{
				m_ConditionOp = value;
				if (m_ConditionOp != null)
					m_ConditionOp.Parent = this;
			}
		}

		public SettingsPatternConditionElement PatternCondition
		{
			get
			{
				return m_PatternCondition;
			}
			set
			{
				m_PatternCondition = value;
				if (m_PatternCondition != null)
					m_PatternCondition.Parent = this;
			}
		}

		public SettingsTransformationsElement Transformations
		{
			get
			{
				return m_Transformations;
			}
			set
			{
				m_Transformations = value;
				if (m_Transformations != null)
					m_Transformations.Parent = this;
			}
		}

		public string InternalPath
		{
			get
			{
				return m_InternalPath;
			}
			internal set
			{
				m_InternalPath = value;
			}
		}

		#region Serialization
		/// <summary>
		/// The rule is rebuilt from scratch: each child element whose name is known becomes a fresh
		/// part. If a name appears twice, the later child replaces the earlier one.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "LayoutRule")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "LayoutRule"));

			// Runs only after the type check, so an element of the wrong type throws before the
			// existing parts are dropped.
			Initialize();
			m_ElementName = element.Name;

			foreach (PatternInstanceElement child in element.Children)
			{
				switch (child.Name)
				{
					case "ConditionOp":
						SettingsConditionOpElement childSettingsConditionOpElement = new SettingsConditionOpElement();
						childSettingsConditionOpElement.LoadFrom(child);
						// Assigned through the property rather than the field so that the child's
						// Parent is set.
						ConditionOp = childSettingsConditionOpElement;
						break;
					case "PatternCondition":
						SettingsPatternConditionElement childSettingsPatternConditionElement = new SettingsPatternConditionElement();
						childSettingsPatternConditionElement.LoadFrom(child);
						PatternCondition = childSettingsPatternConditionElement;
						break;
					case "Transformations":
						SettingsTransformationsElement childSettingsTransformationsElement = new SettingsTransformationsElement();
						childSettingsTransformationsElement.LoadFrom(child);
						Transformations = childSettingsTransformationsElement;
						break;
					default:
						// Just ignore this child
						break;
				}
			}
		}

		/// <summary>
		/// Each part present is written as a child element, in the fixed order ConditionOp,
		/// PatternCondition, Transformations. A missing part writes no child, and LoadFrom reads
		/// that back as null.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "LayoutRule")
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "LayoutRule"));

			element.Initialize();

			if (m_ConditionOp != null)
			{
				PatternInstanceElement childConditionOp = element.Children.AddNewElement("ConditionOp");
				m_ConditionOp.SaveTo(childConditionOp);
			}

			if (m_PatternCondition != null)
			{
				PatternInstanceElement childPatternCondition = element.Children.AddNewElement("PatternCondition");
				m_PatternCondition.SaveTo(childPatternCondition);
			}

			if (m_Transformations != null)
			{
				PatternInstanceElement childTransformations = element.Children.AddNewElement("Transformations");
				m_Transformations.SaveTo(childTransformations);
			}
		// Taken from the target after writing, so this rule reports the path it was last saved to.
		InternalPath = element.InternalPath;
		// Clears the serializing marker without raising property events.
		element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Writes an attribute only when it was set explicitly and is not null. Defaults are left
		/// out, so they read back as defaults.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				// We use this way of setting the properties because we want
				// to avoid events firing because during serialization we
				// shouldn't let the attributes get changed in the serialized
				// form.
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}
		#endregion

		#region Cloning
		/// <summary>
		/// Creates deep copies of each part that is present, and each copy's Parent becomes the new
		/// rule. The clone itself has no parent, so it must be attached before Settings is read.
		/// </summary>
		public SettingsLayoutRuleElement Clone()
		{
			SettingsLayoutRuleElement cloned = new SettingsLayoutRuleElement();

			if (ConditionOp != null)
				cloned.ConditionOp = ConditionOp.Clone();

			if (PatternCondition != null)
				cloned.PatternCondition = PatternCondition.Clone();

			if (Transformations != null)
				cloned.Transformations = Transformations.Clone();

			return cloned;
		}

		IGarroTixSettingsElement IGarroTixSettingsElement.Clone()
		{
			return Clone();
		}
		#endregion

		#region GetElement method
		/// <summary>
		/// Consumes the path list in place: the first segment is parsed into a name and an index,
		/// removed, and the rest is handed to the matching part. Each part occurs only once, so the
		/// index is not used here. For example, with two segments whose first names
		/// "Transformations", that segment is removed and the one remaining segment is resolved by
		/// Transformations.GetElement. An empty path resolves to this rule itself.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
			{
				return this;
			}

			string childName;
			int childIndex;
			GarroTixSettings.ParseChildPath(path[0], out childName, out childIndex);
			path.RemoveAt(0);

			switch (childName)
			{
				case "ConditionOp":
					// A known name whose part is null ends in a null result rather than an
					// exception.
					if (ConditionOp != null)
						return ConditionOp.GetElement(path);
					else
						break;
				case "PatternCondition":
					if (PatternCondition != null)
						return PatternCondition.GetElement(path);
					else
						break;
				case "Transformations":
					if (Transformations != null)
						return Transformations.GetElement(path);
					else
						break;
				// Names other than the three parts are rejected outright.
				default:
					throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, this.GetType()));
			}
			return null;
		}
		#endregion


		public override string ToString()
		{
			return "LayoutRule";
		}
		#endregion

		#region Class attributes
		#endregion

		#region Element members as interface members
		#region IConditionOp implementation
		public ISettingsConditionOpElement IConditionOp
		{
			get
			{
				return this.ConditionOp;
			}
		}
		#endregion

		#region IPatternCondition implementation
		public ISettingsPatternConditionElement IPatternCondition
		{
			get
			{
				return this.PatternCondition;
			}
		}
		#endregion

		#region IGarroTixSettingsLayoutRuleElement implementation
		/// <summary>
		/// The rule serves as its own interface view for the base class.
		/// </summary>
		protected override ISettingsLayoutRuleElement ISettingsLayoutRuleElement
		{
			get { return this; }
		}
		#endregion

		#region ITransformations implementation
		public ISettingsTransformationsElement ITransformations
		{
			get
			{
				return this.Transformations;
			}
		}
		#endregion

		#endregion
		#region Support for generation integration
		#region Implementation of IValidateRule interface
		/// <summary>
		/// Explicit IValidateRule member that forwards both helpers to the base class check
		/// unchanged.
		/// </summary>
		bool IValidateRule.IsValid(BaseObjectLayoutHelper webFormHelper, IReplaceObjectLayoutObject baseAllObject)
		{
			return base.IsValid(webFormHelper, baseAllObject);
		}
		#endregion
		#endregion
	}
}
