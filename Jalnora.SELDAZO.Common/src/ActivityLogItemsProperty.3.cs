#region USING
using System.Windows.Forms;
    using System.Drawing.Design;
using System.Linq;

using Artech.Common.Framework.Packages;
    using Artech.Common.Helpers.Packages;
    using Artech.Common.Properties;
    using Artech.Common.API.Utils.Editors;
    using Artech.Common.Helpers.TypeConverters;
    using Artech.Common.ComponentModel;

using Artech.Architecture.Common.Objects;
    using Artech.Architecture.Common.Descriptors;
    using Artech.Architecture.Common.Location;

using Artech.Architecture.UI.Framework.Helpers;
    using Artech.Architecture.UI.Framework.Services;

using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;

using Artech.Udm.Framework;

using Artech.Architecture.UI.Framework.Packages;
using Artech.Common.Helpers;
using LanviRa.Utils;
using Artech.Architecture.BL.Framework;
#endregion

namespace Jalnora.SELDAZO.Common

{
	/// <summary>
	/// Settings Property.  
	/// </summary>
	public class ActivityLogItemsProperty : Property<ActivityLogItemsCollection>
	{
		/// <summary>
		/// Created eagerly when the type is initialised, so every caller of Instance and
		/// PropertyDefinition shares one definition.
		/// </summary>
		private static readonly ActivityLogItemsProperty instance = new ActivityLogItemsProperty();

		/// <summary>
		/// Gets the singleton instance of the <see cref="ActivityLogItemsProperty"/>.
		/// </summary>
		public static ActivityLogItemsProperty Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// Gets the definition.
		/// </summary>
		/// <value>
		/// The <c>PropertyDefinition</c>.
		/// </value>
		public static PropDefinition PropertyDefinition
		{
			get { return Instance.Definition; }
		}

		/// <summary>
		/// Gets the value of the property.
		/// </summary>
		/// <param name="kbobject">The <see cref="IPropertyBag"/> to retrieve the property value from.</param>
		/// <returns>The activity log items.</returns>
		public override ActivityLogItemsCollection GetValue(IPropertyBag kbobject)
		{
			// While the activity log is not enabled the stored value is ignored and callers get
			// the empty collection, so hidden items never take effect.
			if (!this.IsVisible(kbobject))
				return ActivityLogItemsCollection.Empty;
			else
				return (ActivityLogItemsCollection)base.GetValue(kbobject);
		}

		/// <summary>
		/// Gets a value indicating whether this instance is visible.
		/// </summary>
		/// <param name="kbobject">The kbobject.</param>
		/// <returns>
			///   <c>true</c> if this instance is visible; otherwise, <c>false</c>.
		/// </returns>
		public bool IsVisible(IPropertyBag kbobject)
		{
			// Goes through the singleton's resolver, so the visibility rule is the same whatever
			// instance this is called on.
			return Instance.VisibleResolver.IsVisible(kbobject);
		}

		/// <summary>
		/// Resolver class. Warning: This class is a nested class, it cannot contain static constructors or it will cause an infinite loop because of 
		/// the properties definition.  
		/// </summary>
		private class Resolver : IVisibleResolver
		{
			/// <summary>
			/// Names the property whose change makes the framework re-evaluate visibility; it must
			/// match the property read in IsVisible.
			/// </summary>
			private static string[] dependencies = new string[] { "SELDAZOActivityLog" };

            /// <summary>
            /// Gets the dependencies.
            /// </summary>
            /// <returns>The dependencies as an array of strings.</returns>
            public string[] GetDependencies()
			{
				return dependencies;
			}

			/// <summary>
			/// Indicates whether this instance is visible.
			/// </summary>
			/// <param name="properties">The properties.</param>
			/// <returns>
				///   <c>true</c> if instance is visible; otherwise, <c>false</c>.
			/// </returns>
			public bool IsVisible(IPropertyBag properties)
			{
                // Visible only for the ENABLED value; any other value hides the items and makes
                // GetValue return the empty collection.
                return PropertiesDefinition.ActivityLogProperty.Instance.GetValue(properties) == ActivityLogValue.ENABLED;
			}
		}
	}
}
