namespace GarmeLin.RaltaVio.Editor {
  using Artech.Common.Properties;

  /// <summary>
  /// Resolves the default value and the visibility of the save grid state property of the generic filter
  /// </summary>
  internal class GenericFilterSaveGridStateResolver : GenericFilterVisiblePropertyResolver, IDefaultResolver  {

    #region IDefaultResolver

    /// <summary>
    /// Override the default value to true. See docu in <see cref="IDefaultResolver.GetDefaultValue(IPropertyBag, out object)">Base class</see>
    /// </summary>
    public bool GetDefaultValue(IPropertyBag properties, out object value) {
      // Returning true tells the caller a default was supplied, so the property starts checked
      // when nothing was set explicitly.
      value = true;
      // A false return here would leave the value ignored and the property without this default.
      return true;
    }

    #endregion
    #region IVisibleResolver

    /// <summary>
    /// Make this property visible only when includeGenericFilter is set to true and the other conditions are met
    /// </summary>
    public override bool IsVisible(IPropertyBag properties) {
      // if it is not visible for other reasons, return false.
      if (!base.IsVisible(properties))
        return false;
      // this resolver is only visible when includeGenericFilter is true
      return properties.GetPropertyValue<bool>("includeGenericFilter");
    }

    #endregion
  }
}
