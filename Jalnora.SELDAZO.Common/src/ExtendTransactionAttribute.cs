/*
 * Adds the AutoLink group of properties to each transaction attribute, along with the contextual
 * default property. AutoLink is a string limited to "True"/"False" through a standard-values
 * converter. LinkTo references a web panel, and LinkToParameters holds its parameters; visibility
 * for both comes from LinkToVisibleResolver.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.Structure;
using Artech.Udm.Framework.References;
using System;

namespace Jalnora.SELDAZO.Common
{
	class ExtendTransactionAttribute : ExtendPropertiesBase
	{
		public ExtendTransactionAttribute()
		{
			this.PropertyDefinitionKey = DefinitionsHelper.GetPropertiesDefinitionKey<TransactionAttributeProperties>();
		}

		/// <remarks>Returns property definitions for the properties in transaction properties</remarks>
		public override PropertiesDefinition ExtendProperties()
		{
			PropertiesDefinition propDef = new PropertiesDefinition(DefinitionsHelper.GetPropertiesDefinitionKey<TransactionAttributeProperties>());

			// Stored as a string defaulting to "True"; the converter shows the list from
			// AutoLinkPropertyResolver, and the second resolver supplies the default.
			PropDefinition autoLink = new PropDefinition("AutoLink", typeof(string), "item\\SELDAZO Tools\\AutoLink", "AutoLink", "True");
			autoLink.ConverterTypeName = typeof(StandardValuesConverter).AssemblyQualifiedName;
			autoLink.Resolvers.Add(new AutoLinkPropertyResolver());
			autoLink.Resolvers.Add(new AutoLinkPropertyDefaultResolver());
			propDef.Add(autoLink);

			// Accepts only web panel references, allows none, and declares the reference as weak.
			PropDefinition linkTo = new PropDefinition("LinkTo", typeof(KBObjectReference), "item\\SELDAZO Tools\\AutoLink");
			linkTo.Attributes = new Attribute[]
			{
				new KBObjectReferenceSettingsAttribute(new Guid[]{ ObjClass.WebPanel }) { AllowNone=true, DeclareReferences=ReferenceType.Weak }
			};

			propDef.Add(linkTo);

			PropDefinition linkToParameters = new PropDefinition("LinkToParameters", typeof(string), "item\\SELDAZO Tools\\AutoLink", "LinkToParameters");
			// The visibility resolver is added to LinkTo here, after LinkTo was already added to
			// the set above.
			linkTo.Resolvers.Add(new LinkToVisibleResolver());
			linkToParameters.Resolvers.Add(new LinkToVisibleResolver());
			propDef.Add(linkToParameters);

			propDef.Add(ContextualDefaultProperty.Instance.Definition);

			return propDef;

		}
	}
}
