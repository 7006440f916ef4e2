/*
 * Records, for fourteen page kinds (seven standard and seven responsive), which web panel a
 * "Layout" settings node uses, and owns the rule-layout children that describe those panels. Each
 * choice lives in four fields: a cached panel, a reference, a cached name and a default flag.
 * LoadFrom reads only the references and default flags, and SaveTo writes only the references; the
 * panel and the name are filled from the reference on demand through the Settings model, which is
 * reached through Parent. Children of six rule-layout kinds share one collection, whose ItemAdded
 * handler sets their Parent and turns away any other type. Typed views filter that collection, and
 * GetElement and the two Get...LayoutInformation methods look children up through those views.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using Messages = LanviRa.Resources.Messages;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Holds one web-panel choice per page kind, standard and responsive, plus the rule-layout
	/// children that describe each layout panel. Each choice is kept three ways: the loaded object,
	/// its reference and its name. Setters keep all three in step; getters fill the object or name
	/// lazily from the reference.
	/// </summary>
	public class SettingsLayoutElement : IEnumerable<IGarroTixSettingsElement>, IGarroTixSettingsElement
	{
		#region attributes

		#region common
		/// <summary>
		/// Taken from the pattern element's Name in LoadFrom. It keeps the "&lt;Unknown&gt;"
		/// placeholder on a freshly built or cloned element, and SaveTo never writes it.
		/// </summary>
		protected string m_ElementName;
		#endregion

		#region work with layout

		/// <summary>
		/// Cached panel for the standard work-with choice. It is null when nothing is chosen, and
		/// also when only the reference has been loaded and the getter has not been read yet.
		/// </summary>
		private WebPanel m_WorkWithLayout;
		/// <summary>
		/// The persisted form of the choice. LoadFrom reads it and SaveTo writes it; the panel and
		/// name fields beside it are derived from it.
		/// </summary>
		private KBObjectReference m_WorkWithLayoutReference;
		/// <summary>
		/// Cached display name, filled by the setter or on first read of WorkWithLayoutName.
		/// </summary>
		private string m_WorkWithLayoutName;
		/// <summary>
		/// SaveTo writes the reference only while this is false. It becomes false when the setter
		/// runs, or when LoadFrom finds the stored property is not at its default.
		/// </summary>
		private bool m_IsWorkWithLayoutDefault;
		#endregion

		#region work with two pane layout

		/// <summary>
		/// Same four-field pattern as the work-with choice, here for the two-pane work-with page.
		/// </summary>
		private WebPanel m_WorkWithTwoPaneLayout;
		private KBObjectReference m_WorkWithTwoPaneLayoutReference;
		private string m_WorkWithTwoPaneLayoutName;
		private bool m_IsWorkWithTwoPaneLayoutDefault;
		#endregion

		#region sub work with layout

		/// <summary>
		/// Same four fields, here for the sub work-with page.
		/// </summary>
		private WebPanel m_SubWorkWithLayout;
		private KBObjectReference m_SubWorkWithLayoutReference;
		private string m_SubWorkWithLayoutName;
		private bool m_IsSubWorkWithLayoutDefault;
		#endregion

		#region sub work with two pane layout

		/// <summary>
		/// Same four fields, here for the two-pane sub work-with page.
		/// </summary>
		private WebPanel m_SubWorkWithTwoPaneLayout;
		private KBObjectReference m_SubWorkWithTwoPaneLayoutReference;
		private string m_SubWorkWithTwoPaneLayoutName;
		private bool m_IsSubWorkWithTwoPaneLayoutDefault;
		#endregion

		#region general layout

		/// <summary>
		/// Same four fields, here for the general page.
		/// </summary>
		private WebPanel m_GeneralLayout;
		private KBObjectReference m_GeneralLayoutReference;
		private string m_GeneralLayoutName;
		private bool m_IsGeneralLayoutDefault;
		#endregion

		#region entity manager layout

		/// <summary>
		/// Same four fields, here for the entity-manager page. GetEntityManagerLayoutInformation
		/// reads this choice when the model is not responsive.
		/// </summary>
		private WebPanel m_EntityManagerLayout;
		private KBObjectReference m_EntityManagerLayoutReference;
		private string m_EntityManagerLayoutName;
		private bool m_IsEntityManagerLayoutDefault;
		#endregion

		#region component defined entity manager layout

		/// <summary>
		/// Same four fields, here for the component-defined entity-manager page.
		/// </summary>
		private WebPanel m_ComponentDefinedEntityManagerLayout;
		private KBObjectReference m_ComponentDefinedEntityManagerLayoutReference;
		private string m_ComponentDefinedEntityManagerLayoutName;
		private bool m_IsComponentDefinedEntityManagerLayoutDefault;

		#endregion

		#region responsive work with layout

		/// <summary>
		/// First of the seven responsive choices. Each mirrors its standard counterpart field for
		/// field and is saved under an attribute name with the "Responsive" prefix.
		/// GetWorkWithLayoutInformation reads this one when the model is responsive.
		/// </summary>
		private WebPanel m_ResponsiveWorkWithLayout;
		private KBObjectReference m_ResponsiveWorkWithLayoutReference;
		private string m_ResponsiveWorkWithLayoutName;
		private bool m_IsResponsiveWorkWithLayoutDefault;
		#endregion

		#region Responsive ork with two pane
		/// <summary>
		/// Same four fields, here for the responsive two-pane work-with page.
		/// </summary>
		private WebPanel m_ResponsiveWorkWithTwoPaneLayout;
		private KBObjectReference m_ResponsiveWorkWithTwoPaneLayoutReference;
		private string m_ResponsiveWorkWithTwoPaneLayoutName;
		private bool m_IsResponsiveWorkWithTwoPaneLayoutDefault;
		#endregion

		#region responsive sub work with layout

		/// <summary>
		/// Same four fields, here for the responsive sub work-with page.
		/// </summary>
		private WebPanel m_ResponsiveSubWorkWithLayout;
		private KBObjectReference m_ResponsiveSubWorkWithLayoutReference;
		private string m_ResponsiveSubWorkWithLayoutName;
		private bool m_IsResponsiveSubWorkWithLayoutDefault;
		#endregion

		#region responsive sub work with two pane layout
		/// <summary>
		/// Same four fields, here for the responsive two-pane sub work-with page.
		/// </summary>
		private WebPanel m_ResponsiveSubWorkWithTwoPaneLayout;
		private KBObjectReference m_ResponsiveSubWorkWithTwoPaneLayoutReference;
		private string m_ResponsiveSubWorkWithTwoPaneLayoutName;
		private bool m_IsResponsiveSubWorkWithTwoPaneLayoutDefault;
		#endregion

		#region responsive general layout

		/// <summary>
		/// Same four fields, here for the responsive general page.
		/// </summary>
		private WebPanel m_ResponsiveGeneralLayout;
		private KBObjectReference m_ResponsiveGeneralLayoutReference;
		private string m_ResponsiveGeneralLayoutName;
		private bool m_IsResponsiveGeneralLayoutDefault;
		#endregion

		#region responsive entity manager layout

		/// <summary>
		/// Same four fields, here for the responsive entity-manager page.
		/// GetEntityManagerLayoutInformation reads it when the model is responsive.
		/// </summary>
		private WebPanel m_ResponsiveEntityManagerLayout;
		private KBObjectReference m_ResponsiveEntityManagerLayoutReference;
		private string m_ResponsiveEntityManagerLayoutName;
		private bool m_IsResponsiveEntityManagerLayoutDefault;
		#endregion

		#region responsive component defined entity manager layout

		/// <summary>
		/// Same four fields, here for the responsive component-defined entity-manager page.
		/// </summary>
		private WebPanel m_ResponsiveComponentDefinedEntityManagerLayout;
		private KBObjectReference m_ResponsiveComponentDefinedEntityManagerLayoutReference;
		private string m_ResponsiveComponentDefinedEntityManagerLayoutName;
		private bool m_IsResponsiveComponentDefinedEntityManagerLayoutDefault;

		#endregion

		#region structure
		/// <summary>
		/// Single store for the children of all six rule-layout kinds, kept in insertion order. The
		/// typed properties below are filtered copies of it, and SaveTo writes children in this
		/// order.
		/// </summary>
		private BaseCollection<IGarroTixSettingsElement> m_Items;
		/// <summary>
		/// Owning settings object. Settings, and so every lazy getter, resolves the model through
		/// it.
		/// </summary>
		private GarroTixSettings m_Parent;
		/// <summary>
		/// Copied from the pattern element at the start of LoadFrom and again at the end of SaveTo.
		/// </summary>
		private string m_InternalPath;
		#endregion
		#endregion

		#region constructors

		/// <summary>
		/// Builds an element with every choice default and an empty child collection that is
		/// already hooked to the handler. Parent starts null, so a getter that must resolve a
		/// reference cannot run until the owner assigns Parent.
		/// </summary>
		public SettingsLayoutElement()
		{
			Initialize();
		}

		/// <summary>
		/// Resets every layout choice to "default, nothing chosen" and replaces the child
		/// collection. Any children held before are dropped, and the parent-assigning handler is
		/// attached to the new collection. LoadFrom calls this, so loading never merges with
		/// earlier state.
		/// </summary>
		public void Initialize()
		{
			#region common
			// Placeholder name until LoadFrom supplies the real one.
			m_ElementName = "<Unknown>";
			#endregion

			#region work with layout
			// The cached panel and name are cleared together with the reference. Otherwise a
			// getter would go on returning a cached object after the reference it came from was
			// replaced.
			m_WorkWithLayout = null;
			m_WorkWithLayoutReference = null;
			m_WorkWithLayoutName = null;
			// A true flag makes SaveTo write nothing for this choice, whatever the reference
			// holds.
			m_IsWorkWithLayoutDefault = true;
			#endregion

			#region work with two pane layout
			m_WorkWithTwoPaneLayout = null;
			m_WorkWithTwoPaneLayoutReference = null;
			m_WorkWithTwoPaneLayoutName = null;
			m_IsWorkWithTwoPaneLayoutDefault = true;
			#endregion

			#region sub work with layout
			m_SubWorkWithLayout = null;
			m_SubWorkWithLayoutReference = null;
			m_SubWorkWithLayoutName = null;
			m_IsSubWorkWithLayoutDefault = true;
			#endregion

			#region sub work with two pane layout
			m_SubWorkWithTwoPaneLayout = null;
			m_SubWorkWithTwoPaneLayoutReference = null;
			m_SubWorkWithTwoPaneLayoutName = null;
			m_IsSubWorkWithTwoPaneLayoutDefault = true;
			#endregion

			#region general layout
			m_GeneralLayout = null;
			m_GeneralLayoutReference = null;
			m_GeneralLayoutName = null;
			m_IsGeneralLayoutDefault = true;
			#endregion

			#region entity manager layout
			m_EntityManagerLayout = null;
			m_EntityManagerLayoutReference = null;
			m_EntityManagerLayoutName = null;
			m_IsEntityManagerLayoutDefault = true;
			#endregion

			#region component defined entity manager layout
			m_ComponentDefinedEntityManagerLayout = null;
			m_ComponentDefinedEntityManagerLayoutReference = null;
			m_ComponentDefinedEntityManagerLayoutName = null;
			m_IsComponentDefinedEntityManagerLayoutDefault = true;

			#endregion

			#region responsive work with layout
			m_ResponsiveWorkWithLayout = null;
			m_ResponsiveWorkWithLayoutReference = null;
			m_ResponsiveWorkWithLayoutName = null;
			m_IsResponsiveWorkWithLayoutDefault = true;
			#endregion

			#region responsive work with two pane layout
			m_ResponsiveWorkWithTwoPaneLayout = null;
			m_ResponsiveWorkWithTwoPaneLayoutReference = null;
			m_ResponsiveWorkWithTwoPaneLayoutName = null;
			m_IsResponsiveWorkWithTwoPaneLayoutDefault = true;
			#endregion

			#region responsive sub work with layout
			m_ResponsiveSubWorkWithLayout = null;
			m_ResponsiveSubWorkWithLayoutReference = null;
			m_ResponsiveSubWorkWithLayoutName = null;
			m_IsResponsiveSubWorkWithLayoutDefault = true;
			#endregion

			#region Responsive sub work with two pane layout
			m_ResponsiveSubWorkWithTwoPaneLayout = null;
			m_ResponsiveSubWorkWithTwoPaneLayoutReference = null;
			m_ResponsiveSubWorkWithTwoPaneLayoutName = null;
			m_IsResponsiveSubWorkWithTwoPaneLayoutDefault = true;
			#endregion

			#region responsive general layout
			m_ResponsiveGeneralLayout = null;
			m_ResponsiveGeneralLayoutReference = null;
			m_ResponsiveGeneralLayoutName = null;
			m_IsResponsiveGeneralLayoutDefault = true;
			#endregion

			#region responsive entity manager layout
			m_ResponsiveEntityManagerLayout = null;
			m_ResponsiveEntityManagerLayoutReference = null;
			m_ResponsiveEntityManagerLayoutName = null;
			m_IsResponsiveEntityManagerLayoutDefault = true;
			#endregion

			#region responsive component defined entity manager layout
			m_ResponsiveComponentDefinedEntityManagerLayout = null;
			m_ResponsiveComponentDefinedEntityManagerLayoutReference = null;
			m_ResponsiveComponentDefinedEntityManagerLayoutName = null;
			m_IsResponsiveComponentDefinedEntityManagerLayoutDefault = true;

			#endregion
			// A new collection is built instead of clearing the old one. Children held before keep
			// their Parent pointing here, but they are no longer enumerated, saved or found.
			m_Items = new BaseCollection<IGarroTixSettingsElement>();
			// Every child added through Add, the Add...RulesLayout helpers or LoadFrom passes
			// through this handler. That is how children get their Parent, and how an unsupported
			// child type is turned away.
			m_Items.ItemAdded += Items_ItemAdded;
		}
		#endregion

		#region properties

		/// <summary>
		/// If Parent is null, reading this throws NullReferenceException: the cast of a null
		/// reference succeeds, but the member access on it fails.
		/// </summary>
		public GarroTixSettings Settings
		{
			// Goes through Parent. An element that has not been attached to a settings object
			// cannot resolve references, and the lazy getters depend on this.
			get { return ((IGarroTixSettingsElement)Parent).Settings; }
		}

		/// <summary>
		/// The setter is internal, so the owning code assigns it. This class never sets its own
		/// Parent.
		/// </summary>
		public GarroTixSettings Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}

		/// <summary>
		/// Returns the same object typed as the interface, so code that walks the element tree can
		/// move upward without knowing the concrete settings class.
		/// </summary>
		IGarroTixSettingsElement IGarroTixSettingsElement.Parent
		{
			get { return Parent; }
		}

		/// <summary>
		/// Read-only access to the name loaded by LoadFrom.
		/// </summary>
		internal string ElementName
		{
			get { return m_ElementName; }
		}

		#region Work With

		/// <summary>
		/// Standard work-with panel. GetWorkWithLayoutInformation matches against its Key when no
		/// panel is passed and the model is not responsive.
		/// </summary>
		public WebPanel WorkWithLayout
		{
			get
			{
				// The test is on the cached object. A choice cleared with the setter also has a
				// null reference, so it never triggers a load and simply returns null.
				if (m_WorkWithLayout == null && m_WorkWithLayoutReference != null)
				{
					// The object is loaded from the reference only on first read and then cached.
					// This needs Parent set, because Settings is reached through it. A later
					// change to the reference through LoadFrom goes through Initialize, which
					// clears the cache first.
					m_WorkWithLayout = (WebPanel)m_WorkWithLayoutReference.GetKBObject(this.Settings.Model);
				}
				// Null when no reference is held, or when the reference resolved to nothing.
				return m_WorkWithLayout;
			}
			set
			{
				// Assigning the same panel again still builds a new reference and sets the flag to
				// false.
				m_WorkWithLayout = value;
				// A null value clears the reference and name too. The default flag still becomes
				// false, so an explicit clear counts as a user choice in memory. SaveAttribute
				// writes nothing for a null value, so after save and reload the choice reads as
				// default again.
				m_WorkWithLayoutReference = (m_WorkWithLayout != null) ? new KBObjectReference(m_WorkWithLayout) : null;
				// The name is captured here, so WorkWithLayoutName never needs the model after a
				// setter call.
				m_WorkWithLayoutName = (m_WorkWithLayout != null) ? m_WorkWithLayout.Name : null;
				// Any assignment, including one made by Clone, marks the choice as set by the
				// user.
				m_IsWorkWithLayoutDefault = false;
			}
		}

		/// <summary>
		/// Read-only: the name changes only through the WorkWithLayout setter, LoadFrom or
		/// Initialize.
		/// </summary>
		public string WorkWithLayoutName
		{
			get
			{
				// Resolves only the name from the reference, without loading the whole panel, and
				// caches it. The result is null when no reference is held.
				if (m_WorkWithLayoutName == null && m_WorkWithLayoutReference != null)
				{
					// Goes through Settings like the panel getter, so it also needs Parent set. A
					// panel already cached by the other getter does not help here, because its
					// name is not consulted.
					m_WorkWithLayoutName = m_WorkWithLayoutReference.GetName(this.Settings.Model);
				}
				return m_WorkWithLayoutName;
			}
		}

		#endregion

		#region Work With Two Pane

		/// <summary>
		/// Two-pane work-with panel, with the same lazy-load and setter rules as WorkWithLayout.
		/// Within this class only Clone reads it; SaveTo uses the reference field directly.
		/// </summary>
		public WebPanel WorkWithTwoPaneLayout
		{
			get
			{
				// Loads only when nothing is cached and a reference exists, so an explicit null
				// set through the setter stays null.
				if (m_WorkWithTwoPaneLayout == null && m_WorkWithTwoPaneLayoutReference != null)
				{
					m_WorkWithTwoPaneLayout = (WebPanel)m_WorkWithTwoPaneLayoutReference.GetKBObject(this.Settings.Model);
				}
				return m_WorkWithTwoPaneLayout;
			}
			set
			{
				// Stores the panel first; the next two lines derive the reference and name from
				// it.
				m_WorkWithTwoPaneLayout = value;
				m_WorkWithTwoPaneLayoutReference = (m_WorkWithTwoPaneLayout != null) ? new KBObjectReference(m_WorkWithTwoPaneLayout) : null;
				m_WorkWithTwoPaneLayoutName = (m_WorkWithTwoPaneLayout != null) ? m_WorkWithTwoPaneLayout.Name : null;
				// Marks the choice as chosen, so SaveTo writes the reference if one exists.
				m_IsWorkWithTwoPaneLayoutDefault = false;
			}
		}

		/// <summary>
		/// Returns the cached name, resolving it from the reference once if needed. Null when there
		/// is no reference.
		/// </summary>
		public string WorkWithTwoPaneLayoutName
		{
			get
			{
				if (m_WorkWithTwoPaneLayoutName == null && m_WorkWithTwoPaneLayoutReference != null)
				{
					m_WorkWithTwoPaneLayoutName = m_WorkWithTwoPaneLayoutReference.GetName(this.Settings.Model);
				}
				return m_WorkWithTwoPaneLayoutName;
			}
		}

		#endregion

		#region Sub Work With

		/// <summary>
		/// Sub work-with panel, with the same rules as WorkWithLayout. Within this class only Clone
		/// reads it.
		/// </summary>
		public WebPanel SubWorkWithLayout
		{
			get
			{
				if (m_SubWorkWithLayout == null && m_SubWorkWithLayoutReference != null)
				{
					// The cast expects the reference to resolve to a WebPanel; the object is
					// cached after the first read.
					m_SubWorkWithLayout = (WebPanel)m_SubWorkWithLayoutReference.GetKBObject(this.Settings.Model);
				}
				return m_SubWorkWithLayout;
			}
			set
			{
				// A null value clears all three stored forms, but the flag below still records a
				// choice.
				m_SubWorkWithLayout = value;
				m_SubWorkWithLayoutReference = (m_SubWorkWithLayout != null) ? new KBObjectReference(m_SubWorkWithLayout) : null;
				m_SubWorkWithLayoutName = (m_SubWorkWithLayout != null) ? m_SubWorkWithLayout.Name : null;
				m_IsSubWorkWithLayoutDefault = false;
			}
		}

		/// <summary>
		/// Name of the sub work-with panel, resolved from the reference on the first read and
		/// cached.
		/// </summary>
		public string SubWorkWithLayoutName
		{
			get
			{
				if (m_SubWorkWithLayoutName == null && m_SubWorkWithLayoutReference != null)
				{
					m_SubWorkWithLayoutName = m_SubWorkWithLayoutReference.GetName(this.Settings.Model);
				}
				return m_SubWorkWithLayoutName;
			}
		}
		#endregion

		#region Sub Work With Two Pane

		/// <summary>
		/// Two-pane sub work-with panel, with the same lazy-load rules as the other choices.
		/// </summary>
		public WebPanel SubWorkWithTwoPaneLayout
		{
			get
			{
				if (m_SubWorkWithTwoPaneLayout == null && m_SubWorkWithTwoPaneLayoutReference != null)
				{
					m_SubWorkWithTwoPaneLayout = (WebPanel)m_SubWorkWithTwoPaneLayoutReference.GetKBObject(this.Settings.Model);
				}
				return m_SubWorkWithTwoPaneLayout;
			}
			set
			{
				// Replaces the cached panel; the reference and name are rebuilt from it straight
				// after.
				m_SubWorkWithTwoPaneLayout = value;
				m_SubWorkWithTwoPaneLayoutReference = (m_SubWorkWithTwoPaneLayout != null) ? new KBObjectReference(m_SubWorkWithTwoPaneLayout) : null;
				m_SubWorkWithTwoPaneLayoutName = (m_SubWorkWithTwoPaneLayout != null) ? m_SubWorkWithTwoPaneLayout.Name : null;
				m_IsSubWorkWithTwoPaneLayoutDefault = false;
			}
		}

		/// <summary>
		/// Cached name of the two-pane sub work-with panel, filled from the reference when empty.
		/// </summary>
		public string SubWorkWithTwoPaneLayoutName
		{
			get
			{
				if (m_SubWorkWithTwoPaneLayoutName == null && m_SubWorkWithTwoPaneLayoutReference != null)
				{
					m_SubWorkWithTwoPaneLayoutName = m_SubWorkWithTwoPaneLayoutReference.GetName(this.Settings.Model);
				}
				return m_SubWorkWithTwoPaneLayoutName;
			}
		}


		#endregion

		#region General

		/// <summary>
		/// General-page panel. Within this class only Clone reads it.
		/// </summary>
		public WebPanel GeneralLayout
		{
			get
			{
				if (m_GeneralLayout == null && m_GeneralLayoutReference != null)
				{
					m_GeneralLayout = (WebPanel)m_GeneralLayoutReference.GetKBObject(this.Settings.Model);
				}
				return m_GeneralLayout;
			}
			set
			{
				// The same setter pattern as WorkWithLayout, so the reference and name always
				// match the panel stored here.
				m_GeneralLayout = value;
				m_GeneralLayoutReference = (m_GeneralLayout != null) ? new KBObjectReference(m_GeneralLayout) : null;
				m_GeneralLayoutName = (m_GeneralLayout != null) ? m_GeneralLayout.Name : null;
				m_IsGeneralLayoutDefault = false;
			}
		}

		/// <summary>
		/// Name of the general-page panel, resolved lazily through the Settings model.
		/// </summary>
		public string GeneralLayoutName
		{
			get
			{
				if (m_GeneralLayoutName == null && m_GeneralLayoutReference != null)
				{
					m_GeneralLayoutName = m_GeneralLayoutReference.GetName(this.Settings.Model);
				}
				return m_GeneralLayoutName;
			}
		}
		#endregion

		#region Entity Manager
		/// <summary>
		/// Entity-manager panel. GetEntityManagerLayoutInformation compares its Key when no panel
		/// is passed and the model is not responsive.
		/// </summary>
		public WebPanel EntityManagerLayout
		{
			get
			{
				if (m_EntityManagerLayout == null && m_EntityManagerLayoutReference != null)
				{
					// First read after LoadFrom resolves the reference through the model and
					// caches the result.
					m_EntityManagerLayout = (WebPanel)m_EntityManagerLayoutReference.GetKBObject(this.Settings.Model);
				}
				return m_EntityManagerLayout;
			}
			set
			{
				m_EntityManagerLayout = value;
				m_EntityManagerLayoutReference = (m_EntityManagerLayout != null) ? new KBObjectReference(m_EntityManagerLayout) : null;
				m_EntityManagerLayoutName = (m_EntityManagerLayout != null) ? m_EntityManagerLayout.Name : null;
				// Any assignment, null included, makes the choice non-default.
				m_IsEntityManagerLayoutDefault = false;
			}
		}

		/// <summary>
		/// Name of the entity-manager panel; null while no reference is held.
		/// </summary>
		public string EntityManagerLayoutName
		{
			get
			{
				if (m_EntityManagerLayoutName == null && m_EntityManagerLayoutReference != null)
				{
					m_EntityManagerLayoutName = m_EntityManagerLayoutReference.GetName(this.Settings.Model);
				}
				return m_EntityManagerLayoutName;
			}
		}
		#endregion

		#region Component Defined Entity Manager

		/// <summary>
		/// Component-defined entity-manager panel. Within this class only Clone reads it.
		/// </summary>
		public WebPanel ComponentDefinedEntityManagerLayout
		{
			get
			{
				if (m_ComponentDefinedEntityManagerLayout == null && m_ComponentDefinedEntityManagerLayoutReference != null)
				{
					m_ComponentDefinedEntityManagerLayout = (WebPanel)m_ComponentDefinedEntityManagerLayoutReference.GetKBObject(this.Settings.Model);
				}
				return m_ComponentDefinedEntityManagerLayout;
			}
			set
			{
				// The same setter pattern as the others: the panel, reference and name are set
				// together.
				m_ComponentDefinedEntityManagerLayout = value;
				m_ComponentDefinedEntityManagerLayoutReference = (m_ComponentDefinedEntityManagerLayout != null) ? new KBObjectReference(m_ComponentDefinedEntityManagerLayout) : null;
				m_ComponentDefinedEntityManagerLayoutName = (m_ComponentDefinedEntityManagerLayout != null) ? m_ComponentDefinedEntityManagerLayout.Name : null;
				m_IsComponentDefinedEntityManagerLayoutDefault = false;
			}
		}

		/// <summary>
		/// Name of the component-defined entity-manager panel, cached after the first resolution.
		/// </summary>
		public string ComponentDefinedEntityManagerLayoutName
		{
			get
			{
				if (m_ComponentDefinedEntityManagerLayoutName == null && m_ComponentDefinedEntityManagerLayoutReference != null)
				{
					m_ComponentDefinedEntityManagerLayoutName = m_ComponentDefinedEntityManagerLayoutReference.GetName(this.Settings.Model);
				}
				return m_ComponentDefinedEntityManagerLayoutName;
			}
		}

		#endregion

		#region responsive Work With

		/// <summary>
		/// Responsive work-with panel. GetWorkWithLayoutInformation compares its Key when no panel
		/// is passed and the model is responsive.
		/// </summary>
		public WebPanel ResponsiveWorkWithLayout
		{
			get
			{
				if (m_ResponsiveWorkWithLayout == null && m_ResponsiveWorkWithLayoutReference != null)
				{
					// Resolves through Settings.Model, the same model the responsive test in
					// GetWorkWithLayoutInformation uses.
					m_ResponsiveWorkWithLayout = (WebPanel)m_ResponsiveWorkWithLayoutReference.GetKBObject(this.Settings.Model);
				}
				return m_ResponsiveWorkWithLayout;
			}
			set
			{
				// Setting this does not touch the standard WorkWithLayout; the two choices are
				// independent.
				m_ResponsiveWorkWithLayout = value;
				m_ResponsiveWorkWithLayoutReference = (m_ResponsiveWorkWithLayout != null) ? new KBObjectReference(m_ResponsiveWorkWithLayout) : null;
				m_ResponsiveWorkWithLayoutName = (m_ResponsiveWorkWithLayout != null) ? m_ResponsiveWorkWithLayout.Name : null;
				m_IsResponsiveWorkWithLayoutDefault = false;
			}
		}

		/// <summary>
		/// Name of the responsive work-with panel, cached after it is first resolved.
		/// </summary>
		public string ResponsiveWorkWithLayoutName
		{
			get
			{
				if (m_ResponsiveWorkWithLayoutName == null && m_ResponsiveWorkWithLayoutReference != null)
				{
					m_ResponsiveWorkWithLayoutName = m_ResponsiveWorkWithLayoutReference.GetName(this.Settings.Model);
				}
				return m_ResponsiveWorkWithLayoutName;
			}
		}

		#endregion


		#region  Responsive Work With Two Pane

		/// <summary>
		/// Responsive two-pane work-with panel. Within this class only Clone reads it.
		/// </summary>
		public WebPanel ResponsiveWorkWithTwoPaneLayout
		{
			get
			{
				if (m_ResponsiveWorkWithTwoPaneLayout == null && m_ResponsiveWorkWithTwoPaneLayoutReference != null)
				{
					m_ResponsiveWorkWithTwoPaneLayout = (WebPanel)m_ResponsiveWorkWithTwoPaneLayoutReference.GetKBObject(this.Settings.Model);
				}
				return m_ResponsiveWorkWithTwoPaneLayout;
			}
			set
			{
				// Same setter pattern: the reference and name are derived from the value stored
				// here.
				m_ResponsiveWorkWithTwoPaneLayout = value;
				m_ResponsiveWorkWithTwoPaneLayoutReference = (m_ResponsiveWorkWithTwoPaneLayout != null) ? new KBObjectReference(m_ResponsiveWorkWithTwoPaneLayout) : null;
				m_ResponsiveWorkWithTwoPaneLayoutName = (m_ResponsiveWorkWithTwoPaneLayout != null) ? m_ResponsiveWorkWithTwoPaneLayout.Name : null;
				m_IsResponsiveWorkWithTwoPaneLayoutDefault = false;
			}
		}

		/// <summary>
		/// Name of the responsive two-pane work-with panel, filled from the reference on demand.
		/// </summary>
		public string ResponsiveWorkWithTwoPaneLayoutName
		{
			get
			{
				if (m_ResponsiveWorkWithTwoPaneLayoutName == null && m_ResponsiveWorkWithTwoPaneLayoutReference != null)
				{
					m_ResponsiveWorkWithTwoPaneLayoutName = m_ResponsiveWorkWithTwoPaneLayoutReference.GetName(this.Settings.Model);
				}
				return m_ResponsiveWorkWithTwoPaneLayoutName;
			}
		}

		#endregion

		#region responsive Sub Work With

		/// <summary>
		/// Responsive sub work-with panel, with the same lazy-load rules.
		/// </summary>
		public WebPanel ResponsiveSubWorkWithLayout
		{
			get
			{
				if (m_ResponsiveSubWorkWithLayout == null && m_ResponsiveSubWorkWithLayoutReference != null)
				{
					m_ResponsiveSubWorkWithLayout = (WebPanel)m_ResponsiveSubWorkWithLayoutReference.GetKBObject(this.Settings.Model);
				}
				return m_ResponsiveSubWorkWithLayout;
			}
			set
			{
				// Stores the panel and, on the next lines, its reference and name, then marks the
				// choice as set.
				m_ResponsiveSubWorkWithLayout = value;
				m_ResponsiveSubWorkWithLayoutReference = (m_ResponsiveSubWorkWithLayout != null) ? new KBObjectReference(m_ResponsiveSubWorkWithLayout) : null;
				m_ResponsiveSubWorkWithLayoutName = (m_ResponsiveSubWorkWithLayout != null) ? m_ResponsiveSubWorkWithLayout.Name : null;
				m_IsResponsiveSubWorkWithLayoutDefault = false;
			}
		}

		/// <summary>
		/// Name of the responsive sub work-with panel; needs Parent set the first time it is
		/// resolved.
		/// </summary>
		public string ResponsiveSubWorkWithLayoutName
		{
			get
			{
				if (m_ResponsiveSubWorkWithLayoutName == null && m_ResponsiveSubWorkWithLayoutReference != null)
				{
					m_ResponsiveSubWorkWithLayoutName = m_ResponsiveSubWorkWithLayoutReference.GetName(this.Settings.Model);
				}
				return m_ResponsiveSubWorkWithLayoutName;
			}
		}
		#endregion

		#region Responsive Sub Work With Two Pane

		/// <summary>
		/// Responsive two-pane sub work-with panel. Within this class only Clone reads it.
		/// </summary>
		public WebPanel ResponsiveSubWorkWithTwoPaneLayout
		{
			get
			{
				if (m_ResponsiveSubWorkWithTwoPaneLayout == null && m_ResponsiveSubWorkWithTwoPaneLayoutReference != null)
				{
					m_ResponsiveSubWorkWithTwoPaneLayout = (WebPanel)m_ResponsiveSubWorkWithTwoPaneLayoutReference.GetKBObject(this.Settings.Model);
				}
				return m_ResponsiveSubWorkWithTwoPaneLayout;
			}
			set
			{
				// Same setter pattern as the other thirteen choices.
				m_ResponsiveSubWorkWithTwoPaneLayout = value;
				m_ResponsiveSubWorkWithTwoPaneLayoutReference = (m_ResponsiveSubWorkWithTwoPaneLayout != null) ? new KBObjectReference(m_ResponsiveSubWorkWithTwoPaneLayout) : null;
				m_ResponsiveSubWorkWithTwoPaneLayoutName = (m_ResponsiveSubWorkWithTwoPaneLayout != null) ? m_ResponsiveSubWorkWithTwoPaneLayout.Name : null;
				m_IsResponsiveSubWorkWithTwoPaneLayoutDefault = false;
			}
		}

		/// <summary>
		/// Name of the responsive two-pane sub work-with panel, resolved once and cached.
		/// </summary>
		public string ResponsiveSubWorkWithTwoPaneLayoutName
		{
			get
			{
				if (m_ResponsiveSubWorkWithTwoPaneLayoutName == null && m_ResponsiveSubWorkWithTwoPaneLayoutReference != null)
				{
					m_ResponsiveSubWorkWithTwoPaneLayoutName = m_ResponsiveSubWorkWithTwoPaneLayoutReference.GetName(this.Settings.Model);
				}
				return m_ResponsiveSubWorkWithTwoPaneLayoutName;
			}
		}


		#endregion

		#region responsive General

		/// <summary>
		/// Responsive general-page panel. Within this class only Clone reads it.
		/// </summary>
		public WebPanel ResponsiveGeneralLayout
		{
			get
			{
				if (m_ResponsiveGeneralLayout == null && m_ResponsiveGeneralLayoutReference != null)
				{
					m_ResponsiveGeneralLayout = (WebPanel)m_ResponsiveGeneralLayoutReference.GetKBObject(this.Settings.Model);
				}
				return m_ResponsiveGeneralLayout;
			}
			set
			{
				// Same setter pattern: a null value leaves all three stored forms null, but the
				// choice is no longer default.
				m_ResponsiveGeneralLayout = value;
				m_ResponsiveGeneralLayoutReference = (m_ResponsiveGeneralLayout != null) ? new KBObjectReference(m_ResponsiveGeneralLayout) : null;
				m_ResponsiveGeneralLayoutName = (m_ResponsiveGeneralLayout != null) ? m_ResponsiveGeneralLayout.Name : null;
				m_IsResponsiveGeneralLayoutDefault = false;
			}
		}

		/// <summary>
		/// Name of the responsive general-page panel, resolved lazily.
		/// </summary>
		public string ResponsiveGeneralLayoutName
		{
			get
			{
				if (m_ResponsiveGeneralLayoutName == null && m_ResponsiveGeneralLayoutReference != null)
				{
					m_ResponsiveGeneralLayoutName = m_ResponsiveGeneralLayoutReference.GetName(this.Settings.Model);
				}
				return m_ResponsiveGeneralLayoutName;
			}
		}
		#endregion

		#region responsive Entity Manager
		/// <summary>
		/// Responsive entity-manager panel. GetEntityManagerLayoutInformation compares its Key when
		/// no panel is passed and the model is responsive.
		/// </summary>
		public WebPanel ResponsiveEntityManagerLayout
		{
			get
			{
				if (m_ResponsiveEntityManagerLayout == null && m_ResponsiveEntityManagerLayoutReference != null)
				{
					// Cached after the first resolution, so later Key comparisons do not reload
					// it.
					m_ResponsiveEntityManagerLayout = (WebPanel)m_ResponsiveEntityManagerLayoutReference.GetKBObject(this.Settings.Model);
				}
				return m_ResponsiveEntityManagerLayout;
			}
			set
			{
				// Independent of the standard EntityManagerLayout; setting one leaves the other as
				// it was.
				m_ResponsiveEntityManagerLayout = value;
				m_ResponsiveEntityManagerLayoutReference = (m_ResponsiveEntityManagerLayout != null) ? new KBObjectReference(m_ResponsiveEntityManagerLayout) : null;
				m_ResponsiveEntityManagerLayoutName = (m_ResponsiveEntityManagerLayout != null) ? m_ResponsiveEntityManagerLayout.Name : null;
				m_IsResponsiveEntityManagerLayoutDefault = false;
			}
		}

		/// <summary>
		/// Name of the responsive entity-manager panel, cached after it is resolved.
		/// </summary>
		public string ResponsiveEntityManagerLayoutName
		{
			get
			{
				if (m_ResponsiveEntityManagerLayoutName == null && m_ResponsiveEntityManagerLayoutReference != null)
				{
					m_ResponsiveEntityManagerLayoutName = m_ResponsiveEntityManagerLayoutReference.GetName(this.Settings.Model);
				}
				return m_ResponsiveEntityManagerLayoutName;
			}
		}
		#endregion

		#region responsive Component Defined Entity Manager

		/// <summary>
		/// Responsive component-defined entity-manager panel, the last of the fourteen choices.
		/// Within this class only Clone reads it.
		/// </summary>
		public WebPanel ResponsiveComponentDefinedEntityManagerLayout
		{
			get
			{
				if (m_ResponsiveComponentDefinedEntityManagerLayout == null && m_ResponsiveComponentDefinedEntityManagerLayoutReference != null)
				{
					m_ResponsiveComponentDefinedEntityManagerLayout = (WebPanel)m_ResponsiveComponentDefinedEntityManagerLayoutReference.GetKBObject(this.Settings.Model);
				}
				return m_ResponsiveComponentDefinedEntityManagerLayout;
			}
			set
			{
				// Same setter pattern as the rest.
				m_ResponsiveComponentDefinedEntityManagerLayout = value;
				m_ResponsiveComponentDefinedEntityManagerLayoutReference = (m_ResponsiveComponentDefinedEntityManagerLayout != null) ? new KBObjectReference(m_ResponsiveComponentDefinedEntityManagerLayout) : null;
				m_ResponsiveComponentDefinedEntityManagerLayoutName = (m_ResponsiveComponentDefinedEntityManagerLayout != null) ? m_ResponsiveComponentDefinedEntityManagerLayout.Name : null;
				m_IsResponsiveComponentDefinedEntityManagerLayoutDefault = false;
			}
		}

		/// <summary>
		/// Name of the responsive component-defined entity-manager panel, filled from the reference
		/// when empty.
		/// </summary>
		public string ResponsiveComponentDefinedEntityManagerLayoutName
		{
			get
			{
				if (m_ResponsiveComponentDefinedEntityManagerLayoutName == null && m_ResponsiveComponentDefinedEntityManagerLayoutReference != null)
				{
					m_ResponsiveComponentDefinedEntityManagerLayoutName = m_ResponsiveComponentDefinedEntityManagerLayoutReference.GetName(this.Settings.Model);
				}
				return m_ResponsiveComponentDefinedEntityManagerLayoutName;
			}
		}

		#endregion
		#endregion

		#region collection functions

		/// <summary>
		/// A typed view over the shared child collection. GetElement indexes into it, and
		/// GetWorkWithLayoutInformation searches it with Find.
		/// </summary>
		public IBaseCollection<SettingsWorkWithRulesLayoutElement> WorkWithRulesLayouts
		{
			get
			{
				// Builds a new read-only snapshot on every read, in the order children were added.
				// Cache it in a local variable when reading it repeatedly; items added later do
				// not show up in an earlier snapshot.
				IBaseCollection<SettingsWorkWithRulesLayoutElement> result = new BaseCollection<SettingsWorkWithRulesLayoutElement>();
				foreach (IGarroTixSettingsElement element in m_Items)
				{
					// The "is" test also matches types derived from this one, so any such child
					// would be listed here too.
					if (element is SettingsWorkWithRulesLayoutElement)
					{
						result.Add((SettingsWorkWithRulesLayoutElement)element);
					}
				}
				// Adding to the returned view would not reach m_Items anyway; new children must go
				// through Add or the Add...RulesLayout helpers.
				return result.AsReadOnly();
			}
		}

		/// <summary>
		/// Typed view of the sub work-with rule layouts, rebuilt on each read in insertion order.
		/// </summary>
		public IBaseCollection<SettingsSubWorkWithRulesLayoutElement> SubWorkWithRulesLayouts
		{
			get
			{
				IBaseCollection<SettingsSubWorkWithRulesLayoutElement> result = new BaseCollection<SettingsSubWorkWithRulesLayoutElement>();
				foreach (IGarroTixSettingsElement element in m_Items)
				{
					if (element is SettingsSubWorkWithRulesLayoutElement)
					{
						result.Add((SettingsSubWorkWithRulesLayoutElement)element);
					}
				}
				return result.AsReadOnly();
			}
		}

		/// <summary>
		/// Typed view of the general rule layouts, rebuilt on each read.
		/// </summary>
		public IBaseCollection<SettingsGeneralRulesLayoutElement> GeneralRulesLayouts
		{
			get
			{
				IBaseCollection<SettingsGeneralRulesLayoutElement> result = new BaseCollection<SettingsGeneralRulesLayoutElement>();
				foreach (IGarroTixSettingsElement element in m_Items)
				{
					if (element is SettingsGeneralRulesLayoutElement)
					{
						result.Add((SettingsGeneralRulesLayoutElement)element);
					}
				}
				return result.AsReadOnly();
			}
		}

		/// <summary>
		/// Typed view of the entity-manager rule layouts. GetEntityManagerLayoutInformation
		/// searches it.
		/// </summary>
		public IBaseCollection<SettingsEntityManagerRulesLayoutElement> EntityManagerRulesLayouts
		{
			get
			{
				IBaseCollection<SettingsEntityManagerRulesLayoutElement> result = new BaseCollection<SettingsEntityManagerRulesLayoutElement>();
				foreach (IGarroTixSettingsElement element in m_Items)
				{
					if (element is SettingsEntityManagerRulesLayoutElement)
					{
						result.Add((SettingsEntityManagerRulesLayoutElement)element);
					}
				}
				return result.AsReadOnly();
			}
		}

		/// <summary>
		/// Typed view of the two-pane work-with rule layouts, rebuilt on each read.
		/// </summary>
		public IBaseCollection<SettingsWorkWithTwoPaneRulesLayoutElement> WorkWithTwoPaneRulesLayouts
		{
			get
			{
				IBaseCollection<SettingsWorkWithTwoPaneRulesLayoutElement> result = new BaseCollection<SettingsWorkWithTwoPaneRulesLayoutElement>();
				foreach (IGarroTixSettingsElement element in m_Items)
				{
					if (element is SettingsWorkWithTwoPaneRulesLayoutElement)
					{
						result.Add((SettingsWorkWithTwoPaneRulesLayoutElement)element);
					}
				}
				return result.AsReadOnly();
			}
		}

		/// <summary>
		/// Typed view of the two-pane sub work-with rule layouts, rebuilt on each read.
		/// </summary>
		public IBaseCollection<SettingsSubWorkWithTwoPaneRulesLayoutElement> SubWorkWithTwoPaneRulesLayouts
		{
			get
			{
				IBaseCollection<SettingsSubWorkWithTwoPaneRulesLayoutElement> result = new BaseCollection<SettingsSubWorkWithTwoPaneRulesLayoutElement>();
				foreach (IGarroTixSettingsElement element in m_Items)
				{
					if (element is SettingsSubWorkWithTwoPaneRulesLayoutElement)
					{
						result.Add((SettingsSubWorkWithTwoPaneRulesLayoutElement)element);
					}
				}
				return result.AsReadOnly();
			}
		}

		#endregion

		#region IBaseCollection<IGarroTixSettingsElement> Members

		/// <summary>
		/// Exposes the live collection rather than a copy. Adding through it still runs the
		/// handler, so Parent is set and other types are turned away.
		/// </summary>
		public IBaseCollection<IGarroTixSettingsElement> Items
		{
			get { return m_Items; }
		}

		#endregion

		#region IEnumerable<IGarroTixSettingsElement> Members

		/// <summary>
		/// Enumerates the live collection; Clone walks the children through this.
		/// </summary>
		public IEnumerator<IGarroTixSettingsElement> GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			// The non-generic form hands back the same collection's enumerator.
			return ((IEnumerable)m_Items).GetEnumerator();
		}

		#endregion

		#region items

		/// <summary>
		/// Every child, whether added here or by the typed helpers, goes through the collection's
		/// ItemAdded handler. A type outside the six rule-layout kinds makes that handler throw.
		/// </summary>
		public void Add(IGarroTixSettingsElement item)
		{
			m_Items.Add(item);
		}

		/// <summary>
		/// Creates an empty rule layout and adds it. The handler sets its Parent before it is
		/// returned, so the caller can fill it in right away.
		/// </summary>
		public SettingsWorkWithRulesLayoutElement AddWorkWithRulesLayout()
		{
			SettingsWorkWithRulesLayoutElement element = new SettingsWorkWithRulesLayoutElement();
			m_Items.Add(element);
			return element;
		}

		private void WorkWithRulesLayouts_ItemAdded(object sender, CollectionItemEventArgs<SettingsWorkWithRulesLayoutElement> e)
		{
			e.Data.Parent = this;
		}

		/// <summary>
		/// Creates and adds an empty sub work-with rule layout; its Parent is set on add.
		/// </summary>
		public SettingsSubWorkWithRulesLayoutElement AddSubWorkWithRulesLayout()
		{
			SettingsSubWorkWithRulesLayoutElement element = new SettingsSubWorkWithRulesLayoutElement();
			m_Items.Add(element);
			return element;
		}

		private void SubWorkWithRulesLayouts_ItemAdded(object sender, CollectionItemEventArgs<SettingsSubWorkWithRulesLayoutElement> e)
		{
			e.Data.Parent = this;
		}

		/// <summary>
		/// Creates and adds an empty general rule layout; its Parent is set on add.
		/// </summary>
		public SettingsGeneralRulesLayoutElement AddGeneralRulesLayout()
		{
			SettingsGeneralRulesLayoutElement element = new SettingsGeneralRulesLayoutElement();
			m_Items.Add(element);
			return element;
		}

		private void GeneralRulesLayouts_ItemAdded(object sender, CollectionItemEventArgs<SettingsGeneralRulesLayoutElement> e)
		{
			e.Data.Parent = this;
		}

		/// <summary>
		/// Creates and adds an empty entity-manager rule layout; its Parent is set on add.
		/// </summary>
		public SettingsEntityManagerRulesLayoutElement AddEntityManagerRulesLayout()
		{
			SettingsEntityManagerRulesLayoutElement element = new SettingsEntityManagerRulesLayoutElement();
			m_Items.Add(element);
			return element;
		}

		private void EntityManagerRulesLayouts_ItemAdded(object sender, CollectionItemEventArgs<SettingsEntityManagerRulesLayoutElement> e)
		{
			e.Data.Parent = this;
		}

		/// <summary>
		/// Creates and adds an empty two-pane work-with rule layout; its Parent is set on add.
		/// </summary>
		public SettingsWorkWithTwoPaneRulesLayoutElement AddWorkWithTwoPaneRulesLayout()
		{
			SettingsWorkWithTwoPaneRulesLayoutElement element = new SettingsWorkWithTwoPaneRulesLayoutElement();
			m_Items.Add(element);
			return element;
		}

		private void WorkWithTwoPaneRulesLayouts_ItemAdded(object sender, CollectionItemEventArgs<SettingsWorkWithTwoPaneRulesLayoutElement> e)
		{
			e.Data.Parent = this;
		}

		/// <summary>
		/// Creates and adds an empty two-pane sub work-with rule layout; its Parent is set on add.
		/// </summary>
		public SettingsSubWorkWithTwoPaneRulesLayoutElement AddSubWorkWithTwoPaneRulesLayout()
		{
			SettingsSubWorkWithTwoPaneRulesLayoutElement element = new SettingsSubWorkWithTwoPaneRulesLayoutElement();
			m_Items.Add(element);
			return element;
		}

		private void SubWorkWithTwoPaneRulesLayouts_ItemAdded(object sender, CollectionItemEventArgs<SettingsSubWorkWithTwoPaneRulesLayoutElement> e)
		{
			e.Data.Parent = this;
		}

		/// <summary>
		/// Runs for every item added to m_Items. It is the only place that assigns Parent to a
		/// child in this class.
		/// </summary>
		private void Items_ItemAdded(object sender, CollectionItemEventArgs<IGarroTixSettingsElement> e)
		{
			// Each branch casts before assigning, because the interface's Parent has only a
			// getter: its explicit implementation above declares no setter. The first matching
			// branch wins.
			if (e.Data is SettingsWorkWithRulesLayoutElement)
			{
				((SettingsWorkWithRulesLayoutElement)e.Data).Parent = this;

			}

			else if (e.Data is SettingsSubWorkWithRulesLayoutElement)
			{
				((SettingsSubWorkWithRulesLayoutElement)e.Data).Parent = this;

			}

			else if (e.Data is SettingsGeneralRulesLayoutElement)
			{
				((SettingsGeneralRulesLayoutElement)e.Data).Parent = this;

			}

			else if (e.Data is SettingsEntityManagerRulesLayoutElement)
			{
				((SettingsEntityManagerRulesLayoutElement)e.Data).Parent = this;
			}

			else if (e.Data is SettingsWorkWithTwoPaneRulesLayoutElement)
			{
				((SettingsWorkWithTwoPaneRulesLayoutElement)e.Data).Parent = this;

			}

			else if (e.Data is SettingsSubWorkWithTwoPaneRulesLayoutElement)
			{
				((SettingsSubWorkWithTwoPaneRulesLayoutElement)e.Data).Parent = this;
			}

			else
			{
				// Only the six rule-layout types may be children. Any other type is rejected when
				// it is added, so the collection never holds a type that SaveTo could not write.
				throw new PatternInstanceException(string.Format("An object of an unexpected type {0} was added as child of {1}.", e.Data.GetType(), GetType()));
			}
		}
		#endregion

		#region serialization

		/// <summary>
		/// Mirrors the pattern element this object was last loaded from or saved to.
		/// </summary>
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

		/// <summary>
		/// Rebuilds this element from a pattern element of type "Layout". Every layout choice
		/// starts as default, and only the stored attributes override it.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			InternalPath = element.InternalPath;
			// Rejects a null source before any field is reset.
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			// The expected type string is the same one ToString returns.
			if (element.Type != "Layout")
			{
				throw new PatternInstanceException(string.Format(
					"Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "Layout"));
			}
			// Must come before the attribute reads, because Initialize would otherwise wipe what
			// was just loaded.
			this.Initialize();
			// Set after Initialize, which would otherwise put the placeholder back.
			m_ElementName = element.Name;
			//common attributes
			m_WorkWithLayoutReference = element.Attributes.GetPropertyValue<KBObjectReference>("WorkWithLayoutReference"); m_IsWorkWithLayoutDefault = element.Attributes.IsPropertyDefault("WorkWithLayout");
			// Each line reads the reference from the attribute ending in "Reference", and the
			// default flag from the property without that suffix. The panel and name caches stay
			// null from Initialize, so the getters fill them on first read.
			m_WorkWithTwoPaneLayoutReference = element.Attributes.GetPropertyValue<KBObjectReference>("WorkWithTwoPaneLayoutReference"); m_IsWorkWithTwoPaneLayoutDefault = element.Attributes.IsPropertyDefault("WorkWithTwoPaneLayout");
			m_SubWorkWithLayoutReference = element.Attributes.GetPropertyValue<KBObjectReference>("SubWorkWithLayoutReference"); m_IsSubWorkWithLayoutDefault = element.Attributes.IsPropertyDefault("SubWorkWithLayout");
			m_SubWorkWithTwoPaneLayoutReference = element.Attributes.GetPropertyValue<KBObjectReference>("SubWorkWithTwoPaneLayoutReference"); m_IsSubWorkWithTwoPaneLayoutDefault = element.Attributes.IsPropertyDefault("SubWorkWithTwoPaneLayout");
			m_GeneralLayoutReference = element.Attributes.GetPropertyValue<KBObjectReference>("GeneralLayoutReference"); m_IsGeneralLayoutDefault = element.Attributes.IsPropertyDefault("GeneralLayout");
			m_EntityManagerLayoutReference = element.Attributes.GetPropertyValue<KBObjectReference>("EntityManagerLayoutReference"); m_IsEntityManagerLayoutDefault = element.Attributes.IsPropertyDefault("EntityManagerLayout");
			m_ComponentDefinedEntityManagerLayoutReference = element.Attributes.GetPropertyValue<KBObjectReference>("ComponentDefinedEntityManagerLayoutReference"); m_IsComponentDefinedEntityManagerLayoutDefault = element.Attributes.IsPropertyDefault("ComponentDefinedEntityManagerLayout");

			//responsive attributes

			m_ResponsiveWorkWithLayoutReference = element.Attributes.GetPropertyValue<KBObjectReference>("ResponsiveWorkWithLayoutReference"); m_IsResponsiveWorkWithLayoutDefault = element.Attributes.IsPropertyDefault("ResponsiveWorkWithLayout");
			// The responsive choices follow the same pairing of reference attribute and
			// default-flag property, each with the "Responsive" prefix.
			m_ResponsiveWorkWithTwoPaneLayoutReference = element.Attributes.GetPropertyValue<KBObjectReference>("ResponsiveWorkWithTwoPaneLayoutReference"); m_IsResponsiveWorkWithTwoPaneLayoutDefault = element.Attributes.IsPropertyDefault("ResponsiveWorkWithTwoPaneLayout");
			m_ResponsiveSubWorkWithLayoutReference = element.Attributes.GetPropertyValue<KBObjectReference>("ResponsiveSubWorkWithLayoutReference"); m_IsResponsiveSubWorkWithLayoutDefault = element.Attributes.IsPropertyDefault("ResponsiveSubWorkWithLayout");
			m_ResponsiveSubWorkWithTwoPaneLayoutReference = element.Attributes.GetPropertyValue<KBObjectReference>("ResponsiveSubWorkWithTwoPaneLayoutReference"); m_IsResponsiveSubWorkWithTwoPaneLayoutDefault = element.Attributes.IsPropertyDefault("ResponsiveSubWorkWithTwoPaneLayout");
			m_ResponsiveGeneralLayoutReference = element.Attributes.GetPropertyValue<KBObjectReference>("ResponsiveGeneralLayoutReference"); m_IsResponsiveGeneralLayoutDefault = element.Attributes.IsPropertyDefault("ResponsiveGeneralLayout");
			m_ResponsiveEntityManagerLayoutReference = element.Attributes.GetPropertyValue<KBObjectReference>("ResponsiveEntityManagerLayoutReference"); m_IsResponsiveEntityManagerLayoutDefault = element.Attributes.IsPropertyDefault("ResponsiveEntityManagerLayout");
			m_ResponsiveComponentDefinedEntityManagerLayoutReference = element.Attributes.GetPropertyValue<KBObjectReference>("ResponsiveComponentDefinedEntityManagerLayoutReference"); m_IsResponsiveComponentDefinedEntityManagerLayoutDefault = element.Attributes.IsPropertyDefault("ResponsiveComponentDefinedEntityManagerLayout");
			// Children whose name matches none of the six cases are skipped without error. Each
			// child is loaded before it is added, and adding it sets its Parent.
			foreach (PatternInstanceElement child in element.Children)
			{
				// Matched on the child's Name, not its Type. These strings must equal those passed
				// to AddNewElement in SaveTo.
				switch (child.Name)
				{
					case "WorkWithRulesLayout":
						// A fresh element loads itself from the child before it is added, so the
						// handler sees a filled-in element.
						SettingsWorkWithRulesLayoutElement workwithLayoutElement = new SettingsWorkWithRulesLayoutElement();
						workwithLayoutElement.LoadFrom(child);
						// The loaded order is kept, so the per-type indexes used by GetElement
						// match the order stored in the file.
						this.Add(workwithLayoutElement);
						break;
					case "SubWorkWithRulesLayout":
						// Same load-then-add sequence for a sub work-with rule layout.
						SettingsSubWorkWithRulesLayoutElement subWorkwithLayoutElement = new SettingsSubWorkWithRulesLayoutElement();
						subWorkwithLayoutElement.LoadFrom(child);
						this.Add(subWorkwithLayoutElement);
						break;
					case "GeneralRulesLayout":
						// Same load-then-add sequence for a general rule layout.
						SettingsGeneralRulesLayoutElement generalLayoutElement = new SettingsGeneralRulesLayoutElement();
						generalLayoutElement.LoadFrom(child);
						this.Add(generalLayoutElement);
						break;
					case "EntityManagerRulesLayout":
						// Same load-then-add sequence for an entity-manager rule layout.
						SettingsEntityManagerRulesLayoutElement entityManagerLayoutElement = new SettingsEntityManagerRulesLayoutElement();
						entityManagerLayoutElement.LoadFrom(child);
						this.Add(entityManagerLayoutElement);
						break;
					case "WorkWithTwoPaneRulesLayout":
						// Same load-then-add sequence for a two-pane work-with rule layout.
						SettingsWorkWithTwoPaneRulesLayoutElement workwithTwoPaneLayoutElement = new SettingsWorkWithTwoPaneRulesLayoutElement();
						workwithTwoPaneLayoutElement.LoadFrom(child);
						this.Add(workwithTwoPaneLayoutElement);
						break;
					case "SubWorkWithTwoPaneRulesLayout":
						// Same load-then-add sequence for a two-pane sub work-with rule layout.
						SettingsSubWorkWithTwoPaneRulesLayoutElement subWorkwithTwoPaneLayoutElement = new SettingsSubWorkWithTwoPaneRulesLayoutElement();
						subWorkwithTwoPaneLayoutElement.LoadFrom(child);
						this.Add(subWorkwithTwoPaneLayoutElement);
						break;

				}
			}

		}

		/// <summary>
		/// Writes this element into a pattern element of type "Layout". The target is cleared
		/// first, so the result holds only what this object contains.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			// Both checks run before the target is cleared, so a wrong argument leaves it as it
			// was.
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			// Symmetric with LoadFrom: only a "Layout" element can hold this object.
			if (element.Type != "Layout")
			{
				throw new PatternInstanceException(string.Format(
					"Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "Layout"));
			}
			// Runs before any attribute is written, so everything written afterwards remains.
			element.Initialize();

			//silently set 'is serializing' to true to prevent custom properties definitions from overwriting the ones read from the model
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			//common

			SaveAttribute(element, "WorkWithLayoutReference", m_WorkWithLayoutReference, m_IsWorkWithLayoutDefault);
			// Only choices that are not default and have a reference are written. Omitted
			// attributes read back as default on load.
			SaveAttribute(element, "WorkWithTwoPaneLayoutReference", m_WorkWithTwoPaneLayoutReference, m_IsWorkWithTwoPaneLayoutDefault);
			// Each call passes the reference field, not the panel property, so saving never needs
			// the model or Parent.
			SaveAttribute(element, "SubWorkWithLayoutReference", m_SubWorkWithLayoutReference, m_IsSubWorkWithLayoutDefault);
			SaveAttribute(element, "SubWorkWithTwoPaneLayoutReference", m_SubWorkWithTwoPaneLayoutReference, m_IsSubWorkWithTwoPaneLayoutDefault);
			SaveAttribute(element, "GeneralLayoutReference", m_GeneralLayoutReference, m_IsGeneralLayoutDefault);
			SaveAttribute(element, "EntityManagerLayoutReference", m_EntityManagerLayoutReference, m_IsEntityManagerLayoutDefault);
			SaveAttribute(element, "ComponentDefinedEntityManagerLayoutReference", m_ComponentDefinedEntityManagerLayoutReference, m_IsComponentDefinedEntityManagerLayoutDefault);
			// The responsive choices are saved the same way, under their own attribute names.
			SaveAttribute(element, "ResponsiveWorkWithLayoutReference", m_ResponsiveWorkWithLayoutReference, m_IsResponsiveWorkWithLayoutDefault);
			SaveAttribute(element, "ResponsiveWorkWithTwoPaneLayoutReference", m_ResponsiveWorkWithTwoPaneLayoutReference, m_IsResponsiveWorkWithTwoPaneLayoutDefault);
			SaveAttribute(element, "ResponsiveSubWorkWithLayoutReference", m_ResponsiveSubWorkWithLayoutReference, m_IsResponsiveSubWorkWithLayoutDefault);
			SaveAttribute(element, "ResponsiveSubWorkWithTwoPaneLayoutReference", m_ResponsiveSubWorkWithTwoPaneLayoutReference, m_IsResponsiveSubWorkWithTwoPaneLayoutDefault);
			SaveAttribute(element, "ResponsiveGeneralLayoutReference", m_ResponsiveGeneralLayoutReference, m_IsResponsiveGeneralLayoutDefault);
			SaveAttribute(element, "ResponsiveEntityManagerLayoutReference", m_ResponsiveEntityManagerLayoutReference, m_IsResponsiveEntityManagerLayoutDefault);
			SaveAttribute(element, "ResponsiveComponentDefinedEntityManagerLayoutReference", m_ResponsiveComponentDefinedEntityManagerLayoutReference, m_IsResponsiveComponentDefinedEntityManagerLayoutDefault);
			// Children are written in collection order under their type names. This mirrors the
			// switch in LoadFrom, so the six names here and there must stay identical.
			foreach (IGarroTixSettingsElement child in m_Items)
			{
				// The checks run in the same order as in Items_ItemAdded, and each child type gets
				// the name LoadFrom switches on.
				if (child is SettingsWorkWithRulesLayoutElement)
				{
					// A new child node is created under the target and filled by the child's own
					// SaveTo.
					PatternInstanceElement layoutElement = element.Children.AddNewElement("WorkWithRulesLayout");
					((SettingsWorkWithRulesLayoutElement)child).SaveTo(layoutElement);
				}
				else if (child is SettingsSubWorkWithRulesLayoutElement)
				{
					PatternInstanceElement layoutElement = element.Children.AddNewElement("SubWorkWithRulesLayout");
					((SettingsSubWorkWithRulesLayoutElement)child).SaveTo(layoutElement);
				}
				else if (child is SettingsGeneralRulesLayoutElement)
				{
					PatternInstanceElement layoutElement = element.Children.AddNewElement("GeneralRulesLayout");
					((SettingsGeneralRulesLayoutElement)child).SaveTo(layoutElement);
				}
				else if (child is SettingsEntityManagerRulesLayoutElement)
				{
					PatternInstanceElement layoutElement = element.Children.AddNewElement("EntityManagerRulesLayout");
					((SettingsEntityManagerRulesLayoutElement)child).SaveTo(layoutElement);
				}
				else if (child is SettingsWorkWithTwoPaneRulesLayoutElement)
				{
					PatternInstanceElement layoutElement = element.Children.AddNewElement("WorkWithTwoPaneRulesLayout");
					((SettingsWorkWithTwoPaneRulesLayoutElement)child).SaveTo(layoutElement);
				}
				else if (child is SettingsSubWorkWithTwoPaneRulesLayoutElement)
				{
					PatternInstanceElement layoutElement = element.Children.AddNewElement("SubWorkWithTwoPaneRulesLayout");
					((SettingsSubWorkWithTwoPaneRulesLayoutElement)child).SaveTo(layoutElement);
				}
			}

			// The path is taken after the children are written, and the serializing flag is
			// cleared last. The flag is cleared silently, just as it was set.
			InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Skips default and null values, so a saved element never carries an empty reference.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			// Example: a loaded but default choice (flag true, reference set) is skipped, and so
			// is a choice cleared with the setter (flag false, reference null). Only flag false
			// with a reference present is written.
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		#endregion

		#region other functions

		/// <summary>
		/// Copies each choice through its public getter and setter. Every reference is resolved to
		/// its object, which needs Settings on this instance. Every copied choice comes out
		/// non-default, even one that was default here. Children are deep-cloned through their own
		/// Clone and are re-parented to the clone when added.
		/// </summary>
		public SettingsLayoutElement Clone()
		{
			// The new element has a null Parent. Only setters are called on it, and they do not
			// need the model.
			SettingsLayoutElement clone = new SettingsLayoutElement();

			//clone control information
			clone.WorkWithLayout = this.WorkWithLayout;
			// Each getter on this instance may load the panel from its reference; a choice with no
			// reference copies null and still comes out non-default.
			clone.WorkWithTwoPaneLayout = this.WorkWithTwoPaneLayout;
			clone.SubWorkWithLayout = this.SubWorkWithLayout;
			clone.SubWorkWithTwoPaneLayout = this.SubWorkWithTwoPaneLayout;
			clone.GeneralLayout = this.GeneralLayout;
			clone.EntityManagerLayout = this.EntityManagerLayout;
			// Standard choices are copied first, then the seven responsive ones; the order has no
			// effect, since each setter touches only its own fields.
			clone.ComponentDefinedEntityManagerLayout = this.ComponentDefinedEntityManagerLayout;
			clone.ResponsiveWorkWithLayout = this.ResponsiveWorkWithLayout;
			clone.ResponsiveWorkWithTwoPaneLayout = this.ResponsiveWorkWithTwoPaneLayout;
			clone.ResponsiveSubWorkWithLayout = this.ResponsiveSubWorkWithLayout;
			clone.ResponsiveSubWorkWithTwoPaneLayout = this.ResponsiveSubWorkWithTwoPaneLayout;
			clone.ResponsiveGeneralLayout = this.ResponsiveGeneralLayout;
			clone.ResponsiveEntityManagerLayout = this.ResponsiveEntityManagerLayout;
			clone.ResponsiveComponentDefinedEntityManagerLayout = this.ResponsiveComponentDefinedEntityManagerLayout;
			//clone children
			foreach (IGarroTixSettingsElement item in this)
			{
				// Clone returns the interface type; Add runs the handler, which re-parents the
				// copy to the new element and would throw for an unsupported type.
				clone.Add(item.Clone());
			}

			// The clone keeps the "<Unknown>" name, a null InternalPath and no Parent until its
			// owner sets them.
			return clone;
		}

		IGarroTixSettingsElement IGarroTixSettingsElement.Clone()
		{
			// Lets generic code clone through the interface and get the same deep copy.
			return Clone();
		}

		/// <summary>
		/// Follows a path of child segments downward, removing the first segment from the caller's
		/// list at each level. An empty path returns this element. The index counts only children
		/// of the named type. For example, with children [WorkWith, General, WorkWith], index 1 of
		/// WorkWithRulesLayout is the third child.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			// The recursion ends here once every segment has been consumed.
			if (path.Count == 0)
			{
				return this;
			}
			string childName;
			int childIndex;
			// Splits the first segment into a child name and an index, both returned through out
			// parameters.
			GarroTixSettings.ParseChildPath(path[0], out childName, out childIndex);
			// Changes the caller's list, so the recursive call below receives only the remaining
			// segments.
			path.RemoveAt(0);
			switch (childName)
			{
				case "WorkWithRulesLayout":
					// Every mention of the property builds a new snapshot, so this line and the
					// one below work on separate but equal copies while nothing is added in
					// between.
					if (WorkWithRulesLayouts != null && childIndex >= 0 && childIndex < WorkWithRulesLayouts.Count)
					{
						return WorkWithRulesLayouts[childIndex].GetElement(path);
					}
					// A known type name with an index out of range gives null instead of an
					// exception.
					break;
				case "SubWorkWithRulesLayout":
					// Same bounds check as the work-with case; an index outside the range falls
					// through to null.
					if (SubWorkWithRulesLayouts != null && childIndex >= 0 && childIndex < SubWorkWithRulesLayouts.Count)
					{
						return SubWorkWithRulesLayouts[childIndex].GetElement(path);
					}
					break;
				case "GeneralRulesLayout":
					// Same bounds check, over the general rule layouts only.
					if (GeneralRulesLayouts != null && childIndex >= 0 && childIndex < GeneralRulesLayouts.Count)
					{
						return GeneralRulesLayouts[childIndex].GetElement(path);
					}
					break;
				case "EntityManagerRulesLayout":
					// Same bounds check, over the entity-manager rule layouts only.
					if (EntityManagerRulesLayouts != null && childIndex >= 0 && childIndex < EntityManagerRulesLayouts.Count)
					{
						return EntityManagerRulesLayouts[childIndex].GetElement(path);
					}
					break;
				case "WorkWithTwoPaneRulesLayout":
					// Same bounds check, over the two-pane work-with rule layouts only.
					if (WorkWithTwoPaneRulesLayouts != null && childIndex >= 0 && childIndex < WorkWithTwoPaneRulesLayouts.Count)
					{
						return WorkWithTwoPaneRulesLayouts[childIndex].GetElement(path);
					}
					break;
				case "SubWorkWithTwoPaneRulesLayout":
					// Same bounds check, over the two-pane sub work-with rule layouts only.
					if (SubWorkWithTwoPaneRulesLayouts != null && childIndex >= 0 && childIndex < SubWorkWithTwoPaneRulesLayouts.Count)
					{
						return SubWorkWithTwoPaneRulesLayouts[childIndex].GetElement(path);
					}
					break;
					default:
					// An unknown child name is an error here, unlike LoadFrom, which ignores
					// unknown children.
					throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, GetType()));
			}
			// Reached only when a known name had an index out of range.
			return null;
		}

		public override string ToString()
		{
			// Matches the element type checked by LoadFrom and SaveTo.
			return "Layout";
		}

		/// <summary>
		/// Returns the rule layout for a given panel. A panel that is passed in must have a
		/// matching rule layout, or an exception names it. With no panel, the model's responsive
		/// setting chooses between the responsive and standard work-with layout, and the result is
		/// null when neither has rule layouts.
		/// </summary>
		public SettingsWorkWithRulesLayoutElement GetWorkWithLayoutInformation(WebPanel webPanel)
		{
			// With an explicit panel, the rule layout whose LayoutObject has the same Key is
			// returned.
			if (webPanel != null)
			{
				// Panels are matched by Key, not by name.
				SettingsWorkWithRulesLayoutElement layoutElement = WorkWithRulesLayouts.Find(layout =>
					layout.LayoutObject.Key == webPanel.Key);
				// A null result here means no configured rule layout uses this panel.
				if (layoutElement == null)
				{
					// The message is formatted with the panel's name, so the error says which
					// panel lacks a rule layout.
					throw new PatternApplicationException(String.Format(
						Messages.WWLayoutNotConfiguredInSettingsExceptionMessage, webPanel.Name));
				}
				return layoutElement;
			}
			else if (LanviRa.Utils.PropertiesDefinition.WebFormDefaultsProperty.IsResponsive(Settings.Model))
			{
				// Assumes the chosen default layout resolves to an object; its Key is read on
				// every comparison.
				return WorkWithRulesLayouts.Find(layout => layout.LayoutObject.Key == ResponsiveWorkWithLayout.Key);
			}
			else
			{
				// Same search against the standard work-with choice; a panel with no matching rule
				// layout yields null.
				return WorkWithRulesLayouts.Find(layout => layout.LayoutObject.Key == WorkWithLayout.Key);
			}
		}

		/// <summary>
		/// Same rules as GetWorkWithLayoutInformation, applied to entity-manager rule layouts. An
		/// explicit panel with no matching rule layout raises an exception; with no panel, the
		/// model's responsive setting picks which default layout to match.
		/// </summary>
		public SettingsEntityManagerRulesLayoutElement GetEntityManagerLayoutInformation(WebPanel webPanel)
		{
			// An explicit panel takes priority over both default choices and over the model's
			// responsive setting.
			if (webPanel != null)
			{
				SettingsEntityManagerRulesLayoutElement layoutElement = EntityManagerRulesLayouts.Find(layout =>
					layout.LayoutObject.Key == webPanel.Key);
				if (layoutElement == null)
				{
					// The message is formatted with the panel's name.
					throw new PatternApplicationException(String.Format(
						Messages.EMLayoutNotConfiguredInSettingsExceptionMessage, webPanel.Name));
				}
				return layoutElement;
			}
			else if (LanviRa.Utils.PropertiesDefinition.WebFormDefaultsProperty.IsResponsive(Settings.Model))
			{
				// Responsive model: matched against the responsive entity-manager choice, whose
				// object is loaded lazily if needed.
				return EntityManagerRulesLayouts.Find(layout => layout.LayoutObject.Key == ResponsiveEntityManagerLayout.Key);
			}
			else
			{
				// Standard model: matched against the standard entity-manager choice; null when no
				// rule layout matches.
				return EntityManagerRulesLayouts.Find(layout => layout.LayoutObject.Key == EntityManagerLayout.Key);
			}
		}

		#endregion
	}
}
