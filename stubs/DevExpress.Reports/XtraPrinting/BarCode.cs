// Plain stand-in for DevExpress v19.2 XtraPrinting bar codes (not served): the symbology objects a
// bar code control carries. They name their symbology; no bar pattern is encoded or drawn.
namespace DevExpress.XtraPrinting.BarCode.Native
{
    /// <summary>Bar code symbologies, parsed by name from the document's bar code kind.</summary>
    public enum BarCodeSymbology
    {
        Codabar,
        Industrial2of5,
        Interleaved2of5,
        Code39,
        Code39Extended,
        Code93,
        Code93Extended,
        Code128,
        Code11,
        CodeMSI,
        PostNet,
        EAN13,
        UPCA,
        EAN8,
        EAN128,
        UPCSupplemental2,
        UPCSupplemental5,
        UPCE0,
        UPCE1,
        Matrix2of5,
        PDF417,
        DataMatrix,
        QRCode,
        IntelligentMail,
        DataMatrixGS1,
        ITF14,
        DataBar,
        IntelligentMailPackage
    }
}

namespace DevExpress.XtraPrinting.BarCode
{
    using DevExpress.XtraPrinting.BarCode.Native;

    /// <summary>How a bar code is turned on the page.</summary>
    public enum BarCodeOrientation { Normal, RotateLeft }

    /// <summary>Character compaction of a QR code.</summary>
    public enum QRCodeCompactionMode { AlphaNumeric, Numeric, Byte }

    /// <summary>Base of the symbology objects: each names the symbology it stands for.</summary>
    public abstract class BarCodeGeneratorBase
    {
        public abstract BarCodeSymbology SymbologyCode { get; }
    }

    /// <summary>Base of the two-dimensional symbologies.</summary>
    public abstract class BarCode2DGenerator : BarCodeGeneratorBase { }
    public class CodabarGenerator : BarCodeGeneratorBase { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.Codabar; }
    public class Industrial2of5Generator : BarCodeGeneratorBase { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.Industrial2of5; }
    public class Interleaved2of5Generator : BarCodeGeneratorBase { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.Interleaved2of5; }
    public class Code39Generator : BarCodeGeneratorBase { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.Code39; }
    public class Code39ExtendedGenerator : BarCodeGeneratorBase { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.Code39Extended; }
    public class Code93Generator : BarCodeGeneratorBase { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.Code93; }
    public class Code93ExtendedGenerator : BarCodeGeneratorBase { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.Code93Extended; }
    public class Code128Generator : BarCodeGeneratorBase { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.Code128; }
    public class Code11Generator : BarCodeGeneratorBase { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.Code11; }
    public class CodeMSIGenerator : BarCodeGeneratorBase { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.CodeMSI; }
    public class PostNetGenerator : BarCodeGeneratorBase { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.PostNet; }
    public class EAN13Generator : BarCodeGeneratorBase { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.EAN13; }
    public class UPCAGenerator : BarCodeGeneratorBase { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.UPCA; }
    public class EAN8Generator : BarCodeGeneratorBase { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.EAN8; }
    public class EAN128Generator : BarCodeGeneratorBase { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.EAN128; }
    public class UPCSupplemental2Generator : BarCodeGeneratorBase { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.UPCSupplemental2; }
    public class UPCSupplemental5Generator : BarCodeGeneratorBase { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.UPCSupplemental5; }
    public class UPCE0Generator : BarCodeGeneratorBase { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.UPCE0; }
    public class UPCE1Generator : BarCodeGeneratorBase { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.UPCE1; }
    public class Matrix2of5Generator : BarCodeGeneratorBase { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.Matrix2of5; }
    public class IntelligentMailGenerator : BarCodeGeneratorBase { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.IntelligentMail; }
    public class ITF14Generator : BarCodeGeneratorBase { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.ITF14; }
    public class DataBarGenerator : BarCodeGeneratorBase { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.DataBar; }
    public class IntelligentMailPackageGenerator : BarCodeGeneratorBase { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.IntelligentMailPackage; }
    /// <summary>
    /// The two-dimensional generators here have no settings of their own, while the library's
    /// PDF417 and Data Matrix generators carry options such as compaction mode and matrix size, so
    /// code that sets those does not compile against this stub.
    /// </summary>
    public class PDF417Generator : BarCode2DGenerator { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.PDF417; }
    public class DataMatrixGenerator : BarCode2DGenerator { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.DataMatrix; }
    public class QRCodeGenerator : BarCode2DGenerator { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.QRCode;
        /// <summary>
        /// The library's QR generator also has error correction level and version settings, which
        /// this stub lacks, so compaction mode is the only QR option here.
        /// </summary>
        public QRCodeCompactionMode CompactionMode { get; set; } = QRCodeCompactionMode.AlphaNumeric;
    }
    public class DataMatrixGS1Generator : BarCode2DGenerator { public override BarCodeSymbology SymbologyCode => BarCodeSymbology.DataMatrixGS1; }
}
