namespace ImportPlugin.Enums
{
    /// <summary>
    /// Definuje rodzaj parametru procedury składowanej
    /// </summary>
    public enum eParameterType
    {
        /// <summary>
        /// Parametr wejściowy
        /// </summary>
        Input = 0,
        /// <summary>
        /// Parametr wyjściowy
        /// </summary>
        Output = 1
    }
}
