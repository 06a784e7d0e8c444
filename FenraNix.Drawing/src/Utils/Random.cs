namespace FenraNix.Utils
{
    /// <summary>
    /// System.Random with a coin toss.
    /// </summary>
    internal class Random : System.Random
    {
        public bool NextBool()
        {
            return Next(2) == 1;
        }
    }
}
