/*
 * Models the settings of one grid element in a pattern instance, keeping each value with a flag
 * that records whether it still holds its default. LoadFrom fills the fields from a "Grid"
 * PatternInstanceElement and its "WorkWithGrid" and "SubWorkWithGrid" children. SaveTo writes back
 * only explicitly set, non-null values and then saves both children. The four image settings store
 * a reference and resolve the image and its name lazily through Settings.Model, which is reached
 * via Parent. GetElement walks a path of child names, and Clone builds a copy through the public
 * setters.
 */
namespace GarmeLin.GarroTix
{
	using System;
	using System.Collections.Generic;

	using Artech.Architecture.Common.Objects;
	using Artech.Common.Properties;
	using Artech.Genexus.Common.Objects;
	using Artech.Packages.Patterns;
	using Artech.Packages.Patterns.Objects;

	/// <summary>
	/// Each setting pairs a value with an Is...Default flag: Initialize sets every flag to true,
	/// each public setter sets its flag to false, and LoadFrom copies the flag from the stored
	/// attribute, so assigning a value equal to the default still marks it as explicitly set and
	/// makes SaveTo write it.
	/// </summary>
	public class SettingsGridElement : IGarroTixSettingsElement
	{
		/// <summary>
		/// Holds "&lt;Unknown&gt;" until LoadFrom copies the source element's name into it; Clone
		/// does not copy it.
		/// </summary>
		protected string m_ElementName;

		// AllowRuntimeColumnSelection
		private bool m_AllowRuntimeColumnSelection;
		/// <summary>
		/// While true, SaveTo skips this attribute, so it is left out of the saved element.
		/// </summary>
		private bool m_IsAllowRuntimeColumnSelectionDefault;

		// SearchButtonEventName
		private string m_SearchButtonEventName;
		private bool m_IsSearchButtonEventNameDefault;		

        // pageDefaultOptions
        private string m_PageDefaultOptions;
        private bool m_IsPageDefaultOptionsDefault;

        // ShowGridViewImage
        private Image m_ShowGridViewImage;
        /// <summary>
        /// The reference is the persisted form of the image; the Image field and the name field are
        /// caches filled from it on first read, and LoadFrom sets only the reference.
        /// </summary>
        private KBObjectReference m_ShowGridViewImageReference;
        /// <summary>
        /// Filled by the setter from the image itself, or on the first read of
        /// ShowGridViewImageName from the reference; stays null while no reference is present.
        /// </summary>
        private string m_ShowGridViewImageName;
        private bool m_IsShowGridViewImageDefault;

        // ShowBusinessAnalysisViewImage
        private Image m_ShowBusinessAnalysisViewImage;
        private KBObjectReference m_ShowBusinessAnalysisViewImageReference;
        private string m_ShowBusinessAnalysisViewImageName;
        private bool m_IsShowBusinessAnalysisViewImageDefault;

        // ShowLayoutContentViewImage
        private Image m_ShowLayoutContentViewImage;
        private KBObjectReference m_ShowLayoutContentViewImageReference;
        private string m_ShowLayoutContentViewImageName;
        private bool m_IsShowLayoutContentViewImageDefault;

        // ShowCalendarViewImage
        private Image m_ShowCalendarViewImage;
        private KBObjectReference m_ShowCalendarViewImageReference;
        private string m_ShowCalendarViewImageName;
        private bool m_IsShowCalendarViewImageDefault;

        // WorkWithGrid
        private SettingsWWGridElement m_WorkWithGrid;

        // SubWorkWithGrid
        private SettingsSubWWGridElement m_SubWorkWithGrid;

		/// <summary>
		/// Owning settings object, assigned through the internal setter by code outside this class;
		/// it is null on new and cloned instances, and any call that reaches Settings through a
		/// null parent throws.
		/// </summary>
		private GarroTixSettings m_Parent;
		/// <summary>
		/// Copied from the source element by LoadFrom and from the target element at the end of
		/// SaveTo; Clone does not copy it.
		/// </summary>
		private string m_InternalPath;
		#region Constructor

		public SettingsGridElement()
		{
			this.Initialize();
		}

		#endregion

		#region Public methods
		/// <summary>
		/// Resets every setting to its default, marks each as default, and replaces both child
		/// elements with fresh instances owned by this element; LoadFrom calls it first so that
		/// state from an earlier load, such as cached images or names, is cleared.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";

			// AllowRuntimeColumnSelection
			m_AllowRuntimeColumnSelection = false;
			m_IsAllowRuntimeColumnSelectionDefault = true;

			// SearchButtonEventName
			m_SearchButtonEventName = "Enter";
			m_IsSearchButtonEventNameDefault = true;

            // pageDefaultOptions
            m_PageDefaultOptions = "10,20,50,100,200";
            m_IsPageDefaultOptionsDefault = true;

            // ShowGridViewImage
            m_ShowGridViewImage = null;
            m_ShowGridViewImageReference = null;
            m_ShowGridViewImageName = null;
            m_IsShowGridViewImageDefault = true;

            // ShowBusinessAnalysisViewImage
            m_ShowBusinessAnalysisViewImage = null;
            m_ShowBusinessAnalysisViewImageReference = null;
            m_ShowBusinessAnalysisViewImageName = null;
            m_IsShowBusinessAnalysisViewImageDefault = true;

            // ShowLayoutContentViewImage
            m_ShowLayoutContentViewImage = null;
            m_ShowLayoutContentViewImageReference = null;
            m_ShowLayoutContentViewImageName = null;
            m_IsShowLayoutContentViewImageDefault = true;

            // ShowCalendarViewImage
            m_ShowCalendarViewImage = null;
            m_ShowCalendarViewImageReference = null;
            m_ShowCalendarViewImageName = null;
            m_IsShowCalendarViewImageDefault = true;

            // WorkWithGrid
            m_WorkWithGrid = new SettingsWWGridElement();
            // Children get this element as their parent; the WorkWithGrid and SubWorkWithGrid
            // setters do the same for replacement instances.
            m_WorkWithGrid.Parent = this;                        

            // SubWorkWithGrid
            m_SubWorkWithGrid = new SettingsSubWWGridElement();
            m_SubWorkWithGrid.Parent = this ;
        }
		#endregion
		
		#region Public properties

		/// <summary>
		/// Delegates upward: Parent is treated as a settings element and asked for its own
		/// Settings, so the result depends on the parent chain and throws if Parent is null.
		/// </summary>
		public GarroTixSettings Settings
		{
			get { return ((IGarroTixSettingsElement)Parent).Settings; }
		}

		public GarroTixSettings Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}
		/// <summary>
		/// Returns the same object as Parent, typed as the interface; Settings relies on that view
		/// of the parent to query it.
		/// </summary>
		IGarroTixSettingsElement IGarroTixSettingsElement.Parent
		{
			get { return this.Parent; }
		}

		internal string ElementName
		{
			get { return m_ElementName; }
		}

		// AllowRuntimeColumnSelection
		public bool AllowRuntimeColumnSelection
		{
			get { return m_AllowRuntimeColumnSelection; }
			set 
			{
				m_AllowRuntimeColumnSelection = value;
				// Any assignment, even of false, counts as an explicit value from here on.
				m_IsAllowRuntimeColumnSelectionDefault = false;
			}
		}

		// SearchButtonEventName
		public string SearchButtonEventName
		{
			get { return m_SearchButtonEventName; }
			set 
			{
				m_SearchButtonEventName = value;
				m_IsSearchButtonEventNameDefault = false;
			}
		}

        // pageDefaultOptions
        public string PageDefaultOptions
        {
            get { return m_PageDefaultOptions; }
            set
            {
                // The options are kept as one comma-separated string; this class does not parse or
                // check them.
                m_PageDefaultOptions = value;
                m_IsPageDefaultOptionsDefault = false;
            }
        }

        // ShowGridViewImage
        public Image ShowGridViewImage
        {
            get 
            {
                // Lazy lookup: only when no image is cached but a reference exists is the object
                // fetched from Settings.Model and cached, so later reads skip the lookup; a lookup
                // here needs a non-null Parent.
                if( m_ShowGridViewImage == null && m_ShowGridViewImageReference != null )
                {
                    m_ShowGridViewImage = (Image)m_ShowGridViewImageReference.GetKBObject(Settings.Model);
                }
			    return m_ShowGridViewImage;
            }
            set
            {
                m_ShowGridViewImage = value;
                // Setting an image rebuilds the reference and name from it; setting null clears
                // both, and SaveTo then skips the attribute even though the default flag is now
                // false.
                m_ShowGridViewImageReference = m_ShowGridViewImage != null ? new KBObjectReference(m_ShowGridViewImage) : null;
                m_ShowGridViewImageName = m_ShowGridViewImage != null ? m_ShowGridViewImage.Name : null;
                m_IsShowGridViewImageDefault = false;
            }
        }
        public string ShowGridViewImageName
        {
            get 
            {
                // Resolves only the name from the reference, independently of whether the Image
                // field has been fetched, which is why the name has its own cache.
                if( m_ShowGridViewImageName == null && m_ShowGridViewImageReference != null )
                {
                    m_ShowGridViewImageName = m_ShowGridViewImageReference.GetName(Settings.Model);
                }
			    return m_ShowGridViewImageName;
            }
        }

        // ShowBusinessAnalysisViewImage
        public Image ShowBusinessAnalysisViewImage
        {
            get 
            {
                // This and the two remaining image settings follow the same lazy-lookup and
                // caching pattern as ShowGridViewImage, each with its own reference, cache and
                // flag.
                if( m_ShowBusinessAnalysisViewImage == null && m_ShowBusinessAnalysisViewImageReference != null )
                {
                    m_ShowBusinessAnalysisViewImage = (Image)m_ShowBusinessAnalysisViewImageReference.GetKBObject(Settings.Model);
                }
			    return m_ShowBusinessAnalysisViewImage;
            }
            set
            {
                m_ShowBusinessAnalysisViewImage = value;
                m_ShowBusinessAnalysisViewImageReference = m_ShowBusinessAnalysisViewImage != null ? new KBObjectReference(m_ShowBusinessAnalysisViewImage) : null;
                m_ShowBusinessAnalysisViewImageName = m_ShowBusinessAnalysisViewImage != null ? m_ShowBusinessAnalysisViewImage.Name : null;
                m_IsShowBusinessAnalysisViewImageDefault = false;
            }
        }
        public string ShowBusinessAnalysisViewImageName
        {
            get 
            {
                if( m_ShowBusinessAnalysisViewImageName == null && m_ShowBusinessAnalysisViewImageReference != null )
                {
                    m_ShowBusinessAnalysisViewImageName = m_ShowBusinessAnalysisViewImageReference.GetName(Settings.Model);
                }
			    return m_ShowBusinessAnalysisViewImageName;
            }
        }

        // ShowLayoutContentViewImage
        public Image ShowLayoutContentViewImage
        {
            get 
            {
                if( m_ShowLayoutContentViewImage == null && m_ShowLayoutContentViewImageReference != null )
                {
                    m_ShowLayoutContentViewImage = (Image)m_ShowLayoutContentViewImageReference.GetKBObject(Settings.Model);
                }
			    return m_ShowLayoutContentViewImage;
            }
            set
            {
                m_ShowLayoutContentViewImage = value;
                m_ShowLayoutContentViewImageReference = m_ShowLayoutContentViewImage != null ? new KBObjectReference(m_ShowLayoutContentViewImage) : null;
                m_ShowLayoutContentViewImageName = m_ShowLayoutContentViewImage != null ? m_ShowLayoutContentViewImage.Name : null;
                m_IsShowLayoutContentViewImageDefault = false;
            }
        }
        public string ShowLayoutContentViewImageName
        {
            get 
            {
                if( m_ShowLayoutContentViewImageName == null && m_ShowLayoutContentViewImageReference != null )
                {
                    m_ShowLayoutContentViewImageName = m_ShowLayoutContentViewImageReference.GetName(Settings.Model);
                }
			    return m_ShowLayoutContentViewImageName;
            }
        }

        // ShowCalendarViewImage
        public Image ShowCalendarViewImage
        {
            get 
            {
                if( m_ShowCalendarViewImage == null && m_ShowCalendarViewImageReference != null )
                {
                    m_ShowCalendarViewImage = (Image)m_ShowCalendarViewImageReference.GetKBObject(Settings.Model);
                }
			    return m_ShowCalendarViewImage;
            }
            set
            {
                m_ShowCalendarViewImage = value;
                m_ShowCalendarViewImageReference = m_ShowCalendarViewImage != null ? new KBObjectReference(m_ShowCalendarViewImage) : null;
                m_ShowCalendarViewImageName = m_ShowCalendarViewImage != null ? m_ShowCalendarViewImage.Name : null;
                m_IsShowCalendarViewImageDefault = false;
            }
        }
        public string ShowCalendarViewImageName
        {
            get 
            {
                if( m_ShowCalendarViewImageName == null && m_ShowCalendarViewImageReference != null )
                {
                    m_ShowCalendarViewImageName = m_ShowCalendarViewImageReference.GetName(Settings.Model);
                }
			    return m_ShowCalendarViewImageName;
            }
        }

        // Element WorkWithGrid
        public SettingsWWGridElement WorkWithGrid
        {
            get 
            {
                return m_WorkWithGrid;
            }
            set
            {
                // Null is rejected, which lets Clone call Clone on the child directly; the
                // assigned element is re-parented to this instance.
                if (value == null)
					throw new ArgumentNullException("value");

                m_WorkWithGrid = value;
                m_WorkWithGrid.Parent = this;
            }
        }
        // Element SubWorkWithGrid
        public SettingsSubWWGridElement SubWorkWithGrid
        {
            get 
            {
                return m_SubWorkWithGrid;
            }
            set
            {
                if (value == null)
					throw new ArgumentNullException("value");

                m_SubWorkWithGrid = value;
                m_SubWorkWithGrid.Parent = this;
            }
        }

		/// <summary>
		/// Gets the element's internal path
		/// </summary>
		/// <value>
		/// The internal path.
		/// </value>
		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}

		#endregion

		#region Save/Load/Reset

		/// <summary>
		/// Replaces the whole state of this element from a "Grid" element. After Initialize, each
		/// scalar value and its default flag are read from the element's attributes, and the images
		/// get only their references. Children named "WorkWithGrid" or "SubWorkWithGrid" are loaded
		/// into fresh instances. Elements of any other type raise PatternInstanceException.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;

			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "Grid")
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "Grid"));

			// Must run before the reads below: it clears cached images and names so the getters
			// re-resolve them from the newly loaded references.
			Initialize();
			m_ElementName = element.Name;

			// AllowRuntimeColumnSelection
			m_AllowRuntimeColumnSelection = element.Attributes.GetPropertyValue<bool>("AllowRuntimeColumnSelection");
			// The flag comes from the stored attribute, so a value that was default when saved
			// stays default after loading and is again omitted by SaveTo.
			m_IsAllowRuntimeColumnSelectionDefault = element.Attributes.IsPropertyDefault("AllowRuntimeColumnSelection");

			// SearchButtonEventName
			m_SearchButtonEventName = element.Attributes.GetPropertyValue<string>("SearchButtonEventName");
			m_IsSearchButtonEventNameDefault = element.Attributes.IsPropertyDefault("SearchButtonEventName");

            // pageDefaultOptions
            m_PageDefaultOptions = element.Attributes.GetPropertyValue<string>("pageDefaultOptions");
            m_IsPageDefaultOptionsDefault = element.Attributes.IsPropertyDefault("pageDefaultOptions");

            // ShowGridViewImage
            m_ShowGridViewImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("ShowGridViewImageReference");
            m_IsShowGridViewImageDefault = element.Attributes.IsPropertyDefault("ShowGridViewImage");

            // ShowBusinessAnalysisViewImage
            m_ShowBusinessAnalysisViewImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("ShowBusinessAnalysisViewImageReference");
            m_IsShowBusinessAnalysisViewImageDefault = element.Attributes.IsPropertyDefault("ShowBusinessAnalysisViewImage");

            // ShowLayoutContentViewImage
            m_ShowLayoutContentViewImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("ShowLayoutContentViewImageReference");
            m_IsShowLayoutContentViewImageDefault = element.Attributes.IsPropertyDefault("ShowLayoutContentViewImage");

            // ShowCalendarViewImage
            m_ShowCalendarViewImageReference = element.Attributes.GetPropertyValue<KBObjectReference>("ShowCalendarViewImageReference");
            m_IsShowCalendarViewImageDefault = element.Attributes.IsPropertyDefault("ShowCalendarViewImage");

            // Element Handler
            foreach (PatternInstanceElement child in element.Children)
            {
                switch (child.Name)
                {
                    case "WorkWithGrid":
                        {
                            SettingsWWGridElement cwg = new SettingsWWGridElement();
                            cwg.LoadFrom(child);
                            // The setter parents the loaded child to this element, replacing the
                            // instance created by Initialize.
                            WorkWithGrid = cwg;
                        }
                        break;
                    case "SubWorkWithGrid":
                        {
                            SettingsSubWWGridElement cwg = new SettingsSubWWGridElement();
                            cwg.LoadFrom(child);
                            SubWorkWithGrid = cwg;
                        }
                        break;
                }
            }
		}

		/// <summary>
		/// Writes this element into a "Grid" pattern instance element. Each explicitly set,
		/// non-null value is written as an attribute, and both children are saved into the target's
		/// children of the same names. InternalPath is then taken from the target. All attribute
		/// writes use the silent setter while the serializing flag is set.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			if (element.Type != "Grid")
				throw new PatternInstanceException(String.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "Grid"));

			element.Initialize();

			// In the 68877 bug only attributes can serialize properties. So it's optimal
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);

			// AllowRuntimeColumnSelection
			SaveAttribute(element, "AllowRuntimeColumnSelection", m_AllowRuntimeColumnSelection, m_IsAllowRuntimeColumnSelectionDefault);

			// SearchButtonEventName
			SaveAttribute(element, "SearchButtonEventName", m_SearchButtonEventName, m_IsSearchButtonEventNameDefault);

            // pageDefaultOptions
            SaveAttribute(element, "pageDefaultOptions", m_PageDefaultOptions, m_IsPageDefaultOptionsDefault);

            // ShowGridViewImage
            SaveAttribute(element, "ShowGridViewImageReference", m_ShowGridViewImageReference, m_IsShowGridViewImageDefault);

            // ShowBusinessAnalysisViewImage
            SaveAttribute(element, "ShowBusinessAnalysisViewImageReference", m_ShowBusinessAnalysisViewImageReference, m_IsShowBusinessAnalysisViewImageDefault);

            // ShowLayoutContentViewImage
            SaveAttribute(element, "ShowLayoutContentViewImageReference", m_ShowLayoutContentViewImageReference, m_IsShowLayoutContentViewImageDefault);

            // ShowCalendarViewImage
            SaveAttribute(element, "ShowCalendarViewImageReference", m_ShowCalendarViewImageReference, m_IsShowCalendarViewImageDefault);

            // Element WorkWithGrid
            if (m_WorkWithGrid != null)
            {
                // The child slot is looked up by name in the target's children, and the child
                // element's own SaveTo fills it.
                PatternInstanceElement cwg = element.Children["WorkWithGrid"];
                m_WorkWithGrid.SaveTo(cwg);
            }
            // Element SubWorkWithGrid
            if (m_SubWorkWithGrid != null)
            {
                PatternInstanceElement cswg = element.Children["SubWorkWithGrid"];
                m_SubWorkWithGrid.SaveTo(cswg);
            }			
			
			// Read after the children are saved, so the path reflects the element just written to.
			InternalPath = element.InternalPath;

			// In the 68877 bug only attributes can serialize properties. So it's optimal
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Writes one attribute only when the setting was explicitly set and has a value. For
		/// example, after Initialize SearchButtonEventName is "Enter" with its flag true, so
		/// nothing is written, while assigning "Enter" through the setter clears the flag and
		/// "Enter" is written. A null value, such as a cleared image reference, is never written.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            if (!isAttDefault)
            {
                if (attValue != null)
                {
                    // Save the attribute
                    element.Attributes.SilentSetPropertyValue(attName, attValue);
                }
            }
        }

		#endregion

		#region Copy-Clone statements

		/// <summary>
		/// Copies through the public setters, so every scalar and image default flag in the copy is
		/// false even where the source still held a default, and SaveTo on the copy writes those
		/// values. Images are read through the getters, which may resolve them via this instance's
		/// Settings. Children are copied with their own Clone, while ElementName, InternalPath and
		/// Parent are not copied.
		/// </summary>
		public SettingsGridElement Clone()
		{
			return new SettingsGridElement()
			{
				// AllowRuntimeColumnSelection
				AllowRuntimeColumnSelection = this.AllowRuntimeColumnSelection,
				// SearchButtonEventName
				SearchButtonEventName = this.SearchButtonEventName,
                // pageDefaultOptions
                PageDefaultOptions = this.PageDefaultOptions,
                // ShowGridViewImage
                ShowGridViewImage = this.ShowGridViewImage,
                // ShowBusinessAnalysisViewImage
                ShowBusinessAnalysisViewImage = this.ShowBusinessAnalysisViewImage,
                // ShowLayoutContentViewImage
                ShowLayoutContentViewImage = this.ShowLayoutContentViewImage,
                // ShowCalendarViewImage
                ShowCalendarViewImage = this.ShowCalendarViewImage,
                // WorkWithGrid
                WorkWithGrid = this.WorkWithGrid.Clone(),
                // SubWorkWithGrid
                SubWorkWithGrid = this.SubWorkWithGrid.Clone()
			};
		}

		/// <summary>
		/// Explicit interface version returning the same copy as the typed Clone.
		/// </summary>
		IGarroTixSettingsElement IGarroTixSettingsElement.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// Resolves a path of child segments relative to this element. An empty list returns this
		/// element; otherwise the first segment is parsed, removed from the caller's list in place,
		/// and the rest is passed to the named child, or null is returned if that child is missing.
		/// For example, ["WorkWithGrid", "X"] becomes ["X"] and goes to WorkWithGrid.GetElement.
		/// </summary>
		internal object GetElement(List<String> path)
		{
			if (path.Count == 0)
			{
				return this;
			}
			else
			{
				String childElementName;
				Int32 childElementIndex;
				GarroTixSettings.ParseChildPath(path[0], out childElementName, out childElementIndex);
				path.RemoveAt(0);

				switch (childElementName)
				{
					case "WorkWithGrid":
						{
							if (WorkWithGrid != null)
                                return WorkWithGrid.GetElement(path);
							else
								return null;
						}
					case "SubWorkWithGrid":
						{
							if (SubWorkWithGrid != null)
                                return SubWorkWithGrid.GetElement(path);
							else
								return null;
						}
					// Unknown child names raise PatternInstanceException rather than returning
					// null.
					default:
						throw new PatternInstanceException(String.Format("Child '{0}' not found in '{1}'.", childElementName, this.GetType()));
				}
			}
		}
		#endregion
		/// <summary>
		/// Known values for SearchButtonEventName; Enter matches the default set by Initialize.
		/// </summary>
		public static class SearchButtonEventNameValue
        {
            public const string Enter = "Enter";
            /// <summary>
            /// The single quotes are part of the stored value.
            /// </summary>
            public const string DoSearch = "\'DoSearch\'";
        }

		/// <summary>
		/// Returns the same "Grid" type name that LoadFrom and SaveTo require of their element.
		/// </summary>
		public override string ToString()
		{
            return "Grid";
		}
    }
}
