/*
 * Tests PitHelper on a sample declaration. Its flattening turns a nested form into a
 * name-to-string map, and its serializer writes XML. Further tests check that XmlSerializer reads
 * that XML back and re-serializes it to the same text, and that an attachment type keeps its form
 * code and element choice through a round trip.
 */
using System.IO;
using System.Xml.Serialization;
using Allaren.DataModels.PIT.Pit11_v27;
using JPKBramka.CIT_8_31_OLD;
using JPKBramka.PIT.Logic;
using Xunit;

public class PitHelperTests
{
    /// <summary>
    /// Header, both subjects and two amount fields are set, and everything else keeps its default.
    /// </summary>
    private static Deklaracja Sample() => new Deklaracja
    {
        Naglowek = new TNaglowek
        {
            KodFormularza = new TNaglowekKodFormularza { Value = TKodFormularza.PIT11 },
            Rok = new TNaglowekRok { Value = "2023" },
            KodUrzedu = "1234",
        },
        Podmiot1 = new DeklaracjaPodmiot1 { NIP = "1234567890" },
        Podmiot2 = new DeklaracjaPodmiot2 { PESEL = "90010112345", ImiePierwsze = "Jan", Nazwisko = "Kowalski" },
        PozycjeSzczegolowe = new DeklaracjaPozycjeSzczegolowe { P_10 = 60000.50m, P_13 = 5130m },
    };

    [Fact]
    public void Map_flattens_nested_values_skips_poz_and_nulls()
    {
        // Nested properties are flattened by name. When a name repeats, as with the two Value
        // properties of the form code and the year, the later one gets a "_2" suffix.
        var map = new PitHelper(Sample()).TestGettingProperties();

        Assert.Equal("PIT-11 (27)", map["kodSystemowy"]);
        Assert.Equal("27", map["WariantFormularza"]);
        Assert.Equal("PIT11", map["Value"]);
        Assert.Equal("2023", map["Value_2"]);
        Assert.Equal("1234", map["KodUrzedu"]);
        Assert.Equal("1234567890", map["NIP"]);
        Assert.Equal("Kowalski", map["Nazwisko"]);
        Assert.Equal(60000.50m.ToString(), map["P_10"]);
        // P_11 was never set, but a decimal defaults to 0, so it is still listed.
        Assert.Equal(0m.ToString(), map["P_11"]);
        // The poz attribute and the schema version are left out, and so is the full name, which is
        // null.
        Assert.False(map.ContainsKey("poz"));
        Assert.False(map.ContainsKey("wersjaSchemy"));
        Assert.False(map.ContainsKey("PelnaNazwa"));
    }

    [Fact]
    public void Map_of_declaration_without_parts_holds_nothing()
    {
        // With no parts set, nothing is listed.
        Assert.Empty(new PitHelper(new Deklaracja()).TestGettingProperties());
    }

    [Fact]
    public void Xml_round_trips_through_XmlSerializer()
    {
        var xml = new PitHelper(Sample()).Serializer();
        // The year element carries its poz attribute, and the form code enum is written with the
        // text shown here.
        Assert.Contains("<Rok poz=\"P_4\">2023</Rok>", xml);
        Assert.Contains(">PIT-11</KodFormularza>", xml);

        var back = (Deklaracja)new XmlSerializer(typeof(Deklaracja)).Deserialize(new StringReader(xml));
        Assert.Equal(TKodFormularza.PIT11, back.Naglowek.KodFormularza.Value);
        Assert.Equal("P_4", back.Naglowek.Rok.poz);
        Assert.Equal("90010112345", back.Podmiot2.PESEL);
        Assert.Null(back.Podmiot1.PelnaNazwa);
        Assert.Equal(60000.50m, back.PozycjeSzczegolowe.P_10);
        // Serializing the read-back object yields exactly the same XML.
        Assert.Equal(xml, new PitHelper(back).Serializer());
    }

    [Fact]
    public void Cit_attachment_round_trips_its_form_code_and_element_choice()
    {
        var zalacznik = new Zalacznik_SSER
        {
            Naglowek = new TNaglowek_SSER { KodFormularza = new TNaglowek_SSERKodFormularza { Value = TKodFormularza_R.SSER } },
            PozycjeSzczegolowe = new Zalacznik_SSERPozycjeSzczegolowe { Item = 12.5m, ItemElementName = ItemChoiceType.P_46 },
        };
        var serializer = new XmlSerializer(typeof(Zalacznik_SSER));
        var writer = new StringWriter();
        serializer.Serialize(writer, zalacznik);
        var xml = writer.ToString();
        Assert.Contains(">SSE-R</KodFormularza>", xml);
        Assert.Contains("<P_46>12.5</P_46>", xml);
        // Only the chosen element appears, and the other choice is absent.
        Assert.DoesNotContain("P_45", xml);

        var back = (Zalacznik_SSER)serializer.Deserialize(new StringReader(xml));
        Assert.Equal(TKodFormularza_R.SSER, back.Naglowek.KodFormularza.Value);
        Assert.Equal(ItemChoiceType.P_46, back.PozycjeSzczegolowe.ItemElementName);
        Assert.Equal(12.5m, back.PozycjeSzczegolowe.Item);
    }
}
