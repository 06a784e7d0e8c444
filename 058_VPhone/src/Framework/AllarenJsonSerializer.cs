namespace VPhone.Framework
{
    /// <summary>
    /// JSON with type names (the settings keep typed objects): the Zalledor core's serializer.
    /// </summary>
    public static class AllarenJsonSerializer
    {
        public static void ToFile(object value, string fileName) => Zalledor.Data.AllarenJsonSerializer.ToFile(value, fileName);

        public static T FromFile<T>(string fileName, T defaultValue) => Zalledor.Data.AllarenJsonSerializer.FromFile(fileName, defaultValue);
    }
}
