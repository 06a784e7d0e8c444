namespace ReklamacjePlugin.Models
{
    /// <summary>
    /// An entry of a dictionary.
    /// </summary>
    public class DictionaryModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
