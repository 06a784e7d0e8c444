namespace FenraNix.Utils
{
    /// <summary>
    /// Reads and writes a property by name; a missing property throws MissingMemberException.
    /// </summary>
    public static class PropertyUtils
    {
        public static object GetValue(this object obj, string propertyName, bool nonPublic = false)
        {
            return obj.GetPropertyValue(propertyName, nonPublic);
        }
        public static void SetValue(object obj, string propertyName, bool nonPublic, object value)
        {
            var property = TypeUtils.GetProperty(obj, propertyName, nonPublic) ?? throw new System.MissingMemberException(obj.GetType().FullName, propertyName);
            property.SetValue(obj, value, null);
        }
    }
}
