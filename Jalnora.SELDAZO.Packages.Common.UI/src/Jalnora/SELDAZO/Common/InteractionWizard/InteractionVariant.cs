/*
 * Holds the data for one interaction variant: a name, a category, a preview image, two object-name
 * keys and a default interaction string, all of which can be changed after construction.
 */
using System.Drawing;

namespace Jalnora.SELDAZO.Common.InteractionWizard
{
	public class InteractionVariant
	{
		private string name;
		private string category;
		private Bitmap preview;
		private string themeObjectName;
		private string masterPageObjectName;
		private string defaultUXInteraction;

		/// <summary>
		/// Passes each argument through its property setter without checks, so nulls are stored as
		/// given; themeObjKey becomes ThemeObjectName and masterPageKey becomes
		/// MasterPageObjectName.
		/// </summary>
		public InteractionVariant(string name, string category, Bitmap preview, string themeObjKey, string masterPageKey, string defaultInteraction)
		{
			Name = name;
			Category = category;
			Preview = preview;
			ThemeObjectName = themeObjKey;
			MasterPageObjectName = masterPageKey;
			DefaultUXInteraction = defaultInteraction;
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string Category
		{
			get { return category; }
			set { category = value; }
		}

		/// <summary>
		/// Keeps the Bitmap reference itself, so the caller and this object share one image
		/// instance.
		/// </summary>
		public Bitmap Preview
		{
			get { return preview; }
			set { preview = value; }
		}

		public string ThemeObjectName
		{
			get { return themeObjectName; }
			set { themeObjectName = value; }
		}

		public string MasterPageObjectName
		{
			get { return masterPageObjectName; }
			set { masterPageObjectName = value; }
		}

		public string DefaultUXInteraction
		{
			get { return defaultUXInteraction; }
			set { defaultUXInteraction = value; }
		}
	}
}
