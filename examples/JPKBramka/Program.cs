// Example for JPKBramka: builds a PIT-11 declaration, prints PitHelper's flattened map and its XML.
using System;
using Allaren.DataModels.PIT.Pit11_v27;
using JPKBramka.PIT.Logic;

internal static class Program
{
    private static void Main()
    {
        // Each header value sits in a wrapper object with its own Value property. The amounts are
        // decimal literals, and P_12 equals P_10 less P_11 (60000 − 3000 = 57000).
        var deklaracja = new Deklaracja
        {
            Naglowek = new TNaglowek
            {
                KodFormularza = new TNaglowekKodFormularza { Value = TKodFormularza.PIT11 },
                Rok = new TNaglowekRok { Value = "2023" },
                KodUrzedu = "1234",
            },
            Podmiot1 = new DeklaracjaPodmiot1 { NIP = "1234567890", PelnaNazwa = "Przykładowa Spółka z o.o." },
            Podmiot2 = new DeklaracjaPodmiot2 { PESEL = "90010112345", ImiePierwsze = "Jan", Nazwisko = "Kowalski" },
            PozycjeSzczegolowe = new DeklaracjaPozycjeSzczegolowe { P_10 = 60000m, P_11 = 3000m, P_12 = 57000m, P_13 = 5130m },
        };

        // A single PitHelper is built over this declaration, and both the flattened listing and
        // the XML below are read from that same instance.
        var helper = new PitHelper(deklaracja);

        Console.WriteLine("Flattened properties:");
        // Each pair is printed in the order TestGettingProperties yields it, as its Key and its
        // Value.
        foreach (var pair in helper.TestGettingProperties())
            Console.WriteLine("  {0} = {1}", pair.Key, pair.Value);

        Console.WriteLine();
        Console.WriteLine("XML:");
        Console.WriteLine(helper.Serializer());
    }
}
