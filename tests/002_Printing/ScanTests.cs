using System.IO;
using System.Linq;
using Xunit;

namespace PortalPlugins.Tests.Printing
{
    /// <summary>
    /// The print types that read (and write) the card on the printer's encoder: the printer docks
    /// the hopper's card on its encoder, the reader stand-in (the encoder) reads it.
    /// </summary>
    public class ScanTests : IClassFixture<PrintRun>
    {
        // A Seos card with a 26-bit credential, facility code 123, card number 4567.
        private const string Card = "ATR=" + Cards.OmnikeyTests.SeosAtr + "\nUID=04A1B2C3D4E5F6\nPACS=" + Cards.OmnikeyTests.Pacs26 + "\n";

        private readonly PrintRun print;
        private readonly string encoderCard;

        public ScanTests(PrintRun print)
        {
            this.print = print;
            encoderCard = Path.Combine(Directory.CreateDirectory(Path.Combine(print.Run.Devices, "omnikey")).FullName, "card");
        }

        private string Scan(string printType, string extra = "")
        {
            File.WriteAllText(Path.Combine(print.Printer("hopper"), "card"), Card);
            var reply = print.Ask("{'enrollType':'print','printType':'" + printType + "','masterId':'M7','tagId':'T1','cardId':'C1'" + extra + "}");
            Assert.Equal("8065495", reply["tagCode"]);
            Assert.Contains(":facilityCode=123:cardNumber=4567:", (string)reply["enrollData"]);
            return (string)reply["status"];
        }

        [Fact]
        public void ScanOnlyReadsTheCardAndEjectsIt_ScanWaitKeepsItOnTheEncoder()
        {
            Assert.Equal("Success", Scan("SCAN_ONLY"));
            Assert.False(File.Exists(encoderCard));
            Assert.Contains(Card, print.Ejected());

            Assert.Equal("Success", Scan("SCAN_WAIT"));
            Assert.Equal(Card, File.ReadAllText(encoderCard));
            File.Delete(encoderCard);
        }

        [Fact]
        public void ScanWriteOnlyWritesTheCardDataThenReads()
        {
            Scan("SCAN_WRITE_ONLY", ",'writeCardData':'true','tagCode':'4083073642','tagholderName':'Ann Example','tagPin':'4321'");
            Assert.Contains(print.Ejected(), card => card.StartsWith(Card) && card.Contains("C0="));
        }

        [Fact]
        public void ScanThenPrintReadsThenPrintsTheCard()
        {
            int ejected = print.Ejected().Length;
            Assert.Equal("success", Scan("SCAN_THEN_PRINT"));
            Assert.Equal(ejected + 1, print.Ejected().Length);

            // A print that fails is what the reply tells, not the read's success.
            Cups.Run("cupsreject", print.Queue);
            try
            {
                Assert.StartsWith("error - ", Scan("SCAN_THEN_PRINT"));
            }
            finally
            {
                Cups.Run("cupsaccept", print.Queue);
            }
        }
    }
}
