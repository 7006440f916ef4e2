/*
 * Holds the configuration tree for one pattern: a root object owning a fixed set of child settings
 * elements plus a list of context variables, each re-parented to the root whenever it is assigned.
 * Settings are loaded from and saved to a pattern instance element whose type must be "Config",
 * walking its named children and delegating each to the matching child element's own LoadFrom or
 * SaveTo. Slash-separated internal paths are resolved back to objects by dropping the leading
 * "Config" segment and recursing segment by segment into the children. A single static cache,
 * shared by every instance, serves Get, ResetCache and Save for a model, building new objects from
 * the pattern settings of that model's knowledge base design model.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

using Artech.Common.Helpers;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using PropertiesObject = Artech.Common.Properties.PropertiesObject;
using System.Collections.Generic;
using GarmeLin.SELDAZO.Common;
using System.Text.RegularExpressions;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// This class represents the settings part of GarroTix.
	/// </summary>
	public class GarroTixSettings : IGarroTixSettingsElement, ISavePatternSettings
	{
        /// <summary>
        /// Model passed at construction; it is never reassigned and is handed to Clone so copies
        /// belong to the same model.
        /// </summary>
        private readonly KBModel m_Model;
        /// <summary>
        /// Name of the loaded element; it stays "&lt;Unknown&gt;" until LoadFrom copies the
        /// element's name.
        /// </summary>
        protected string m_ElementName;
        private string m_Metadata;
        /// <summary>
        /// True while Metadata holds its default; SaveAttribute skips writing Metadata while this
        /// is set.
        /// </summary>
        private bool m_IsMetadataDefault;
        private SettingsTemplateElement m_Template;
        private SettingsTransactionElement m_Transaction;
        private SettingsObjectsElement m_Objects;
        private SettingsThemeElement m_Theme;
        private SettingsLabelsElement m_Labels;
        private SettingsGridElement m_Grid;
        private SettingsStandardActionsElement m_StandardActions;
        private SettingsContextElement m_Context;
        private SettingsLayoutElement m_Layout;
		private string m_InternalPath;

		#region Static members
		/// <summary>
		/// Shared by all instances; backs the static Get and ResetCache and the instance Save.
		/// </summary>
		private static readonly GarroTixSettingsCache m_instance = new GarroTixSettingsCache();
		#endregion  // Static members

		#region Constructors

		/// <summary>
		/// Initialize creates every child element with this object as parent, so no child property
		/// starts null.
		/// </summary>
		public GarroTixSettings(KBModel model)
		{
			m_Model = model;
			Initialize();
		}

		/// <summary>
		/// Runs the model constructor first so defaults exist, then overwrites them from the
		/// settings' root element.
		/// </summary>
		public GarroTixSettings(PatternSettings settings) : this(settings.Model)
		{
			LoadFrom(settings);
		}
		#endregion  // Constructors

		/// <summary>
		/// Resets to defaults by replacing every child with a fresh instance and emptying Context.
		/// Both constructors and each LoadFrom run this, so elements missing from loaded data keep
		/// these defaults.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>"; // Will be set when the settings object is loaded from a PatternInstanceElement.
            m_Metadata = "";
            m_IsMetadataDefault = true;
            m_Template = new SettingsTemplateElement();
            // Each child gets this object as its Parent, the same link the child property setters
            // maintain.
            m_Template.Parent = this;
            m_Transaction = new SettingsTransactionElement();
            m_Transaction.Parent = this;
            m_Objects = new SettingsObjectsElement();
            m_Objects.Parent = this;
            m_Theme = new SettingsThemeElement();
            m_Theme.Parent = this;
            m_Labels = new SettingsLabelsElement();
            m_Labels.Parent = this;
            m_Grid = new SettingsGridElement();
            m_Grid.Parent = this;
            m_StandardActions = new SettingsStandardActionsElement();
            m_StandardActions.Parent = this;
            m_Context = new SettingsContextElement();
            m_Context.Parent = this;
            m_Context.ElementName = "Context";
            m_Layout = new SettingsLayoutElement();
            m_Layout.Parent = this;
		}

		#region Public members

		/// <summary>
		/// Returns the model associated with these settings.
		/// </summary>
        public KBModel Model
		{
			get { return m_Model; }
		}

        #region IGarroTixSettingsElement Members

        /// <summary>
        /// As the root of the element tree, the object is its own Settings and has no Parent.
        /// </summary>
        GarroTixSettings IGarroTixSettingsElement.Settings { get { return this; } }

        IGarroTixSettingsElement IGarroTixSettingsElement.Parent { get { return null; } }
        #endregion

        internal string ElementName { get { return m_ElementName; } }
		public string Metadata
		{
			get { return m_Metadata; }
			// Any assignment, even of the same value, clears the default flag, so SaveTo writes
			// the value unless it is null.
			set { m_Metadata = value; m_IsMetadataDefault = false; }
		}
		public SettingsTemplateElement Template
		{
			get { return m_Template; }
			// Null is rejected so the child properties stay non-null, and the new element is
			// re-parented to this object; every child setter below keeps the same rule.
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_Template = value;
				m_Template.Parent = this;
			}
		}
		public SettingsTransactionElement Transaction
		{
			get { return m_Transaction; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_Transaction = value;
				m_Transaction.Parent = this;
			}
		}
		public SettingsObjectsElement Objects
		{
			get { return m_Objects; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_Objects = value;
				m_Objects.Parent = this;
			}
		}
		public SettingsThemeElement Theme
		{
			get { return m_Theme; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_Theme = value;
				m_Theme.Parent = this;
			}
		}
		public SettingsLabelsElement Labels
		{
			get { return m_Labels; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_Labels = value;
				m_Labels.Parent = this;
			}
		}
		public SettingsGridElement Grid
		{
			get { return m_Grid; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_Grid = value;
				m_Grid.Parent = this;
			}
		}
		public SettingsStandardActionsElement StandardActions
		{
			get { return m_StandardActions; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_StandardActions = value;
				m_StandardActions.Parent = this;
			}
		}
		/// <summary>
		/// Has no setter: the context list is filled only through Add, via AddContextVariable,
		/// LoadFrom and Clone.
		/// </summary>
		public SettingsContextElement Context
		{
			get { return m_Context; }
		}
		public SettingsLayoutElement Layout
		{
			get { return m_Layout; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				m_Layout = value;
				m_Layout.Parent = this;
			}
		}
		/// <summary>
		/// Creates an empty context variable, appends it at the end of Context and returns it for
		/// the caller to fill.
		/// </summary>
		public SettingsContextVariableElement AddContextVariable()
		{
			var child = new SettingsContextVariableElement();
			m_Context.Add(child);
			return child;
		}
        #endregion

        #region Private methods

        /// <summary>
		/// Loads this object with information from a specified <see cref="PatternSettings"/> instance.
		/// </summary>
		/// <param name="settings">Pattern settings instance representing this object.</param>
		/// <remarks>The <see cref="PatternSettings"/> instance passed to this method must be of the class associated with <see cref="PatternDefinition"/> GarroTix.</remarks>
		private void LoadFrom(PatternSettings settings)
        {
            Initialize();
            // Reads from the pattern part's root element, which must be of type "Config" or the
            // overload throws.
            LoadFrom(settings.PatternPart.RootElement);
        }

        /// <summary>
		/// Saves this object's information into a specified <see cref="PatternSettings"/> instance.
		/// </summary>
		/// <param name="settings">Pattern settings instance representing this object.</param>
		/// <remarks>The <see cref="PatternSettings"/> instance passed to this method must be of the class associated with <see cref="PatternDefinition"/> GarroTix.</remarks>
		public void SaveTo(PatternSettings settings)
        {
            // Writes into the pattern part's root element; the same "Config" type rule applies.
            SaveTo(settings.PatternPart.RootElement);
        }

		public String InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}
		#endregion

        #region PatternInstanceElement methods

        /// <summary>
        /// Rebuilds the whole tree from element. After Initialize, each recognized child replaces
        /// the matching default, and children with any other name are ignored, leaving their
        /// defaults in place. If a name repeats, the last occurrence wins for single elements,
        /// while every entry under each "Context" child is appended.
        /// </summary>
        internal void LoadFrom(PatternInstanceElement element)
        {
			InternalPath = element.InternalPath;
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "Config")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "Config"));
			}
			Initialize();
			m_ElementName = element.Name;
			m_Metadata = element.Attributes.GetPropertyValue<string> ("Metadata");
			// Remembers whether Metadata was left at its default so a later SaveTo can skip it
			// again.
			m_IsMetadataDefault = element.Attributes.IsPropertyDefault("Metadata");
			foreach (var child in element.Children)
			{
				switch (child.Name)
				{
				case "Template":
					var settingsTemplateElement = new SettingsTemplateElement();
					// Each child is loaded into a new object before assignment, so the setter
					// re-parents the finished object to this one.
					settingsTemplateElement.LoadFrom(child);
					Template = settingsTemplateElement;
					break;

				case "Transaction":
					var settingsTransactionElement = new SettingsTransactionElement();
					settingsTransactionElement.LoadFrom(child);
					Transaction = settingsTransactionElement;
					break;

				case "Objects":
					var settingsObjectsElement = new SettingsObjectsElement();
					settingsObjectsElement.LoadFrom(child);
					Objects = settingsObjectsElement;
					break;

				case "Theme":
					var settingsThemeElement = new SettingsThemeElement();
					settingsThemeElement.LoadFrom(child);
					Theme = settingsThemeElement;
					break;

				case "Labels":
					var settingsLabelsElement = new SettingsLabelsElement();
					settingsLabelsElement.LoadFrom(child);
					Labels = settingsLabelsElement;
					break;

				case "Grid":
					var settingsGridElement = new SettingsGridElement();
					settingsGridElement.LoadFrom(child);
					Grid = settingsGridElement;
					break;

				case "StandardActions":
					var settingsStandardActionsElement = new SettingsStandardActionsElement();
					settingsStandardActionsElement.LoadFrom(child);
					StandardActions = settingsStandardActionsElement;
					break;

				case "Context":
					// Each entry under Context becomes one context variable, kept in source order.
					foreach (var context in child.Children)
					{
						var settingsContextVariableElement = new SettingsContextVariableElement();
						settingsContextVariableElement.LoadFrom(context);
						Context.Add(settingsContextVariableElement);
					}
					break;

				case "Layout":
					var settingsLayoutElement = new SettingsLayoutElement();
					settingsLayoutElement.LoadFrom(child);
					Layout = settingsLayoutElement;
					break;

				}
			}
		}
        /// <summary>
        /// Writes Metadata and then each child into the same-named child of element. Context
        /// variables are appended one per entry as "ContextVariable" children of "Context", in list
        /// order.
        /// </summary>
        internal void SaveTo(PatternInstanceElement element)
		 {
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "Config")
			{
               throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "Config"));
            }
            element.Initialize();
            Artech.Common.Properties.PropertiesObject attributes = element.Attributes;
            // This property is set for the duration of the save and reset once all children have
            // been written.
            attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
            // Metadata is written only if it was set away from its default and is not null.
            SaveAttribute(element, "Metadata", Metadata, m_IsMetadataDefault);

			if (Template != null)
			{
				PatternInstanceElement templateElement = element.Children["Template"];
				Template.SaveTo(templateElement);
			}

			if (Transaction != null)
			{
				PatternInstanceElement transactionElement = element.Children["Transaction"];
				Transaction.SaveTo(transactionElement);
			}

			if (Objects != null)
			{
				PatternInstanceElement objectsElement = element.Children["Objects"];
				Objects.SaveTo(objectsElement);
			}

			if (Theme != null)
			{
				PatternInstanceElement themeElement = element.Children["Theme"];
				Theme.SaveTo(themeElement);
			}

			if (Labels != null)
			{
				PatternInstanceElement labelsElement = element.Children["Labels"];
				Labels.SaveTo(labelsElement);
			}

			if (Grid != null)
			{
				PatternInstanceElement gridElement = element.Children["Grid"];
				Grid.SaveTo(gridElement);
			}

			if (StandardActions != null)
			{
				PatternInstanceElement standardActionsElement = element.Children["StandardActions"];
				StandardActions.SaveTo(standardActionsElement);
			}

			if (Context != null)
			{
				foreach(var context in Context)
				{
					PatternInstanceElement contextVariableElement = element.Children["Context"].Children.AddNewElement("ContextVariable");
					context.SaveTo(contextVariableElement);
				}
			}

			if (Layout != null)
			{
				PatternInstanceElement layoutElement = element.Children["Layout"];
				Layout.SaveTo(layoutElement);
			}
            // Records the element's internal path after saving, as LoadFrom does on load.
            InternalPath = element.InternalPath;
            attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }
        /// <summary>
        /// Writes attValue only when it is marked non-default and is not null; otherwise the
        /// attribute is not touched.
        /// </summary>
        void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            if (!isAttDefault && attValue != null)
            {
                element.Attributes.SilentSetPropertyValue(attName, attValue);
            }
        }
        #endregion

#region Object Clone
		/// <summary>
		/// Copies into a fresh default object, cloning each child through its own Clone so the
		/// setters re-parent the copies to the clone. Metadata is assigned through its setter,
		/// which marks it non-default on the clone.
		/// </summary>
		public GarroTixSettings Clone()
		{
			GarroTixSettings clone = new GarroTixSettings(Model);

			clone.Metadata = this.Metadata;
			clone.Template = this.Template.Clone();
			clone.Transaction = this.Transaction.Clone();
			clone.Objects = this.Objects.Clone();
			clone.Theme = this.Theme.Clone();
			clone.Labels = this.Labels.Clone();
			clone.Grid = this.Grid.Clone();
			clone.StandardActions = this.StandardActions.Clone();
			// Context has no setter, so variables are cloned one by one and appended to the
			// clone's empty list.
			foreach (var context in this.Context)
			{
				clone.Context.Add(context.Clone());
			}
			clone.Layout = this.Layout.Clone();

			return clone;
		}

		IGarroTixSettingsElement IGarroTixSettingsElement.Clone()
		{
			return Clone();
		}
#endregion

		#region Path methods
		/// <summary>
		/// Resolves element's internal path to the object it maps to. Example:
		/// "/Config/Context/ContextVariable[2]" splits into Config, Context and ContextVariable[2];
		/// Config is dropped, and the empty remainder is handed to Context[1].GetElement. A null
		/// result passes through, while a non-null result of the wrong type throws.
		/// </summary>
		public TElement GetElement<TElement>(PatternInstanceElement element) where TElement : class
		{
			if (element == null) { throw new ArgumentNullException("element"); }
			string internalPath = element.InternalPath;
			// RemoveEmptyEntries drops the empty segments that come from leading, trailing or
			// doubled slashes.
			List<string> path = new List<string>(internalPath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
			if (path.Count < 1 || path[0] != "Config")
			{
				throw new PatternInstanceException(string.Format("Element with path {0} not found in settings", element.Path));
			}
			path.RemoveAt(0);
			var childElement = GetElement(path);
			if ((childElement != null) && !(childElement is TElement))
			{
				throw new PatternInstanceException(string.Format("Element with path {0} is not of type {1}", internalPath, typeof(TElement).FullName));
			}
			return (TElement)childElement;

		}
		/// <summary>
		/// Parses childPath in format childName[childIndex]
		/// and sets out parameters childName and childIndex.
		/// </summary>
		internal static void ParseChildPath(string childPath, out string childName, out int childIndex)
		{
			// The pattern matches any string, possibly with an empty name. A bracketed index is
			// 1-based and is turned 0-based. Examples: "ContextVariable[2]" gives name
			// ContextVariable and index 1, "Grid" gives index 0, and "X[0]" gives -1.
			Match match = ms_Regex.Match(childPath);

			// If no word characters lead the segment, the whole segment is used as the name.
			childName = childPath;
			if (match.Groups["name"].Length > 0)
			{
				childName = match.Groups["name"].Value;
			}

			childIndex = 0;
			// When the index does not fit an int, TryParse fails and leaves childIndex at 0, with
			// no decrement.
			if (match.Groups["index"].Length > 0 && int.TryParse(match.Groups["index"].Value, out childIndex))
			{
				childIndex--;
			}
		}

		/// <summary>
		/// Consumes path from the front: each call removes the segment it handles and passes the
		/// rest to the chosen child, so callers must not reuse the list. An empty path means this
		/// object itself, and an unknown name throws.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
			{
				return this;
			}
			string childName;
			int indexListIndex;
			ParseChildPath(path[0], out childName, out indexListIndex);
			path.RemoveAt(0);
			switch (childName)
			{
				case "Template":
					return Template != null ? Template.GetElement(path) : null;
				case "Transaction":
					return Transaction != null ? Transaction.GetElement(path) : null;
				case "Objects":
					return Objects != null ? Objects.GetElement(path) : null;
				case "Theme":
					return Theme != null ? Theme.GetElement(path) : null;
				case "Labels":
					return Labels != null ? Labels.GetElement(path) : null;
				case "Grid":
					return Grid != null ? Grid.GetElement(path) : null;
				case "StandardActions":
					return StandardActions != null ? StandardActions.GetElement(path) : null;
				case "Context":
					// The path "Context" alone returns the list itself.
					if (path.Count == 0)
					{
						return Context;
					}
					string subChildName;
					int subIndexListIndex;
					ParseChildPath(path[0], out subChildName, out subIndexListIndex);
					// Under Context only ContextVariable segments are valid; for example
					// "Context/ContextVariable[3]" selects index 2.
					if (subChildName != "ContextVariable")
					{
						throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName + "/" + subChildName, GetType()));
					}
					path.RemoveAt(0);
					// Out-of-range indexes, including -1 from "[0]", return null rather than
					// throwing.
					return (Context != null && subIndexListIndex >= 0 && subIndexListIndex < Context.Count) ? Context[subIndexListIndex].GetElement(path) : null;
				case "Layout":
					return Layout != null ? Layout.GetElement(path) : null;
        }
			throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
		}

		#endregion Path methods

		/// <summary>
		/// Returns a string that represents the current settings.
		/// </summary>
		public override string ToString()
		{
			// Fixed label regardless of the settings' content.
			return "Entity Services Configuration";
		}

        static Regex ms_Regex = new Regex(@"(?<name>\w*)(\[(?<index>[0-9]+)\])?", RegexOptions.Compiled);

		/// <summary>
		/// Delegates to the shared cache for model.
		/// </summary>
		public static GarroTixSettings Get(KBModel model)
		{
			return m_instance.Get(model);
		}

		public static void ResetCache(KBModel model)
		{
			m_instance.ResetCache(model);
		}

		/// <summary>
		/// Saving goes through the shared cache for the given model.
		/// </summary>
		public void Save(KBModel model)
		{
			m_instance.Save(model);
		}

		/// <summary>
		/// Binds the generic cache to this type by supplying the model-cache key, the source
		/// pattern settings and construction through the PatternSettings constructor.
		/// </summary>
		class GarroTixSettingsCache : PatternSettingsCache<GarroTixSettings>
		{
			public override string MODEL_CACHE_PROPERTY
			{
				// The key embeds the pattern definition name between a fixed prefix and suffix.
				get { return string.Format("Model::{0}::Settings", K2BESPattern.Definition.Name); }
			}

			public override PatternSettings GetPatternSettings(KBModel model)
			{
				// Settings are always read for the knowledge base's design model, whatever model
				// is passed.
				return K2BPattern.EntityServices.Instance.Get(model.KB.DesignModel);
			}

			public override GarroTixSettings CreatePatternSettingsInstance(PatternSettings patternSettings)
			{
				// The constructor loads the new instance from patternSettings.
				return new GarroTixSettings(patternSettings);
			}
		}
    }
}
