/*
 * Groups the report-related properties shown under the item\Report category, each exposed through
 * a static Instance. Report enabled takes its default from the global settings and decides the
 * visibility of every other property here. Report layout references a procedure. Paper size, paper
 * orientation and filter columns by row read their defaults from that procedure, so their
 * dependency lists name both Report and ReportLayout.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using ObjClass = Artech.Genexus.Common.ObjClass;
using Procedure = Artech.Genexus.Common.Objects.Procedure;
using PaperSize_Enum = Artech.Genexus.Common.Properties.RPT_LAYOUT.PaperSize_Enum;
using PaperOrientation_Enum = Artech.Genexus.Common.Properties.RPT_LAYOUT.PaperOrientation_Enum;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.Common
{
	public class ReportingProperties
	{
		public class ReportEnabledProperty : Property<bool>
		{
			private ReportEnabledProperty()
				: base(Name, "Report enabled")
			{
				this.Category = "item\\Report";
				this.DefaultResolver = new LocalResolvers();
			}

			public const string Name = "Report";

			public static readonly ReportEnabledProperty Instance = new ReportEnabledProperty();

			class LocalResolvers : IDefaultResolver
			{
				public bool GetDefaultValue(IPropertyBag properties, out object value)
				{
					// The default comes from the model's global settings, and true is returned
					// whatever that value is.
					value = GlobalSettings.GetReportEnabled(properties.Model());
					return true;
				}

				public string[] GetDependencies()
				{
					// This resolver reads no other property, so it names no dependencies.
					return EmptyStringArray;
				}
			}
		}

		public class ReportLayoutProperty : KBObjectReferenceProperty
		{
			private ReportLayoutProperty()
				: base(Name, "Report layout")
			{
				base.ObjectTypes = new[] { ObjClass.Procedure };
				this.Category = "item\\Report";
				this.Resolvers = new LocalResolvers();
				this.EditorTypeName = "K2B.Packages.Editors.UI.Editor.ChangeReportLayoutEditor";
			}

			public const string Name = "ReportLayout";

			/// <summary>
			/// Resolves the stored reference against the bag's model. A null reference or an object
			/// that is not a Procedure both yield null, which the paper and filter defaults below
			/// treat as having no layout.
			/// </summary>
			public Procedure GetProcedure(IPropertyBag properties)
			{
				var propBagVal = GetValue(properties);
				var reference = propBagVal != null
					                ? propBagVal.GetKBObject(KBObjectUtils.GetModel(properties))
					                : null;

				return reference as Procedure;
			}

			public static readonly ReportLayoutProperty Instance = new ReportLayoutProperty();

			class LocalResolvers : IVisibleResolver, IDefaultResolver, IValidResolver
			{
				public string[] GetDependencies()
				{
					return dependencies;
				}

				public bool GetDefaultValue(IPropertyBag properties, out object value)
				{
                                        var model = KBObjectUtils.GetModel(properties);

                                        var layout = GlobalSettings.GetReportLayout(properties.Model());

                                        // With no global layout the default is
                                        // KBObjectReference.None instead of null, so true is
                                        // returned either way.
                                        value = layout != null ? new KBObjectReference(layout) : KBObjectReference.None;

                                        return value != null;
				}

				public bool IsVisible(IPropertyBag properties)
				{
					return ReportEnabledProperty.Instance.GetValue(properties);
				}

				public bool IsValid(IPropertyBag propertyBag, object value)
				{
					var valueReference = value as KBObjectReference;
					// Because && binds tighter than ||, a value is valid when it is a Procedure
					// reference, or when it is null while the global settings define no layout.
					// For example, a reference to a non-procedure object is invalid.
					return valueReference != null && valueReference.Type == ObjClass.Procedure ||
							value == null && GlobalSettings.GetReportLayout(propertyBag.Model()) == null;
				}
			}

			/// <summary>
			/// This field is initialized after Instance in textual order, so it is still null while
			/// the constructor runs. The resolver reads it only when GetDependencies is called, and
			/// by then it is set.
			/// </summary>
			static string[] dependencies = new[] { ReportEnabledProperty.Name };
			
		}

		/// <summary>
		/// Holds a Code value edited as a string through CodeConverter. It has only a visibility
		/// resolver, so no default is supplied here.
		/// </summary>
		public class ReportConditionProperty : Property<Code>
		{
			private ReportConditionProperty()
				: base(Name, "Report condition")
			{
				Description = "Condition evaluated to determine whether the user can export records in the grid and view or download them as a pdf format file. If empty, the action will be available.";
				this.Category = "item\\Report";
				this.Resolvers = new LocalResolvers();
			}
			public const string Name = "ReportCondition";

			public static readonly ReportConditionProperty Instance = new ReportConditionProperty();

			class LocalResolvers : IVisibleResolver
			{
				public string[] GetDependencies()
				{
					return dependencies;
				}

				public bool IsVisible(IPropertyBag properties)
				{
					return ReportEnabledProperty.Instance.GetValue(properties);
				}
			}

			static string[] dependencies = new[] { ReportEnabledProperty.Name };
		}

		public class PaperSizeProperty : Property<PaperSize_Enum>
		{
			private PaperSizeProperty()
				: base(Name, "Paper size")
			{
				Description = "Selected paper size.";
				this.Category = "item\\Report";
				this.Resolvers = new LocalResolvers();
			}

			public const string Name = "PaperSize";

			public static readonly PaperSizeProperty Instance = new PaperSizeProperty();

			class LocalResolvers : IVisibleResolver, IDefaultResolver
			{
				public string[] GetDependencies()
				{
					return dependencies;
				}

				public bool GetDefaultValue(IPropertyBag properties, out object value)
				{
					var report = ReportLayoutProperty.Instance.GetProcedure(properties);
					// The null-conditional chain yields null when there is no layout procedure or
					// no layout part, and A4 is then used.
					PaperSize_Enum? v = report?.Layout?.Layout.PaperSize;
					value = v ?? PaperSize_Enum.A4;
					return value != null;
				}

				public bool IsVisible(IPropertyBag properties)
				{
					return ReportEnabledProperty.Instance.GetValue(properties);
				}
			}

			static string[] dependencies = new[] { ReportEnabledProperty.Name, ReportLayoutProperty.Name };
		}

		public class PaperOrientationProperty : Property<PaperOrientation_Enum>
		{
			private PaperOrientationProperty()
				: base(Name, "Paper orientation")
			{
				Description = "Selected paper orientation.";
				this.Category = "item\\Report";
				this.Resolvers = new LocalResolvers();
			}

			public const string Name = "PaperOrientation";

			public static readonly PaperOrientationProperty Instance = new PaperOrientationProperty();

			class LocalResolvers : IVisibleResolver, IDefaultResolver
			{
				public string[] GetDependencies()
				{
					return dependencies;
				}

				public bool GetDefaultValue(IPropertyBag properties, out object value)
				{
					var report = ReportLayoutProperty.Instance.GetProcedure(properties);
					PaperOrientation_Enum? v = report?.Layout?.Layout.PaperOrientation;
					// Without a layout procedure this falls back to the enum's zero value instead
					// of a value taken from a layout.
					value = v.GetValueOrDefault();
					return value != null;
				}

				public bool IsVisible(IPropertyBag properties)
				{
					return ReportEnabledProperty.Instance.GetValue(properties);
				}
			}

			static string[] dependencies = new[] { ReportEnabledProperty.Name, ReportLayoutProperty.Name };
		}

		public class FilterColumnsByRowProperty : FilterColumnsByRowPropertyBase
		{
			public FilterColumnsByRowProperty()
			{
				this.Category = "item\\Report";
				this.Resolvers = new LocalResolvers();
			}

			/// <summary>
			/// The new modifier hides the base class Instance, so
			/// FilterColumnsByRowProperty.Instance refers to this report-specific subclass.
			/// </summary>
			public new static readonly FilterColumnsByRowProperty Instance = new FilterColumnsByRowProperty();

			class LocalResolvers : IVisibleResolver, IDefaultResolver
			{
				public string[] GetDependencies()
				{
					return dependencies;
				}

				public bool GetDefaultValue(IPropertyBag properties, out object value)
				{
					value = null;
					var report = ReportLayoutProperty.Instance.GetProcedure(properties);
					if (report != null)
					{
						// Reads this same property as set on the layout procedure, so the default
						// follows the chosen layout. With no layout, value stays null, false is
						// returned and no default is supplied.
						value = Instance.GetValue(report);
					}
					return value != null;
				}

				public bool IsVisible(IPropertyBag properties)
				{
					return ReportEnabledProperty.Instance.GetValue(properties);
				}
			}

			static string[] dependencies = new[] { ReportEnabledProperty.Name, ReportLayoutProperty.Name };
		}

    }
}
