/*
 * Sends the omnikey enroll command to a started program over the WebSocket and checks each reply
 * against the card file in its devices folder. The sequence is no card, then a 26-bit PACS read
 * with and without standard Wiegand decoding, then a 37-bit PACS.
 */
using System.IO;
using PortalPlugins.Tests.Support;
using Xunit;

namespace PortalPlugins.Tests.Cards
{
    /// <summary>
    /// The omnikey WebSocket command against a started program, the reader stand-in fed card files.
    /// </summary>
    public class OmnikeyCommandTests
    {
        [Fact]
        public void OmnikeyReadAnswersThePacsOfTheCardOnTheReader()
        {
            using (var run = new ProgramRun("omnikey", "CardCaptureTimeoutInMilliseconds=1500"))
            {
                string card = Path.Combine(run.Devices, "omnikey", "card");
                // The folder must exist before a card file can be written, and the first ask runs
                // before any card file exists.
                Directory.CreateDirectory(Path.GetDirectoryName(card));

                // No card: the code's failure reply.
                string reply = run.Ask("{\"enrollType\":\"omnikey\"}");
                Assert.Contains("\"enrollData\":\"data=:", reply);
                Assert.Contains("statusMsg=Error - No card presented", reply);

                File.WriteAllLines(card, new[] { "ATR=" + OmnikeyTests.SeosAtr, "PACS=" + OmnikeyTests.Pacs26 });
                reply = run.Ask("{\"enrollType\":\"omnikey\"}");
                // data is the facility code shifted 16 bits plus the card number: 123 × 65536 +
                // 4567 = 8065495. cardNumberFullParity is the 26 PACS bits read as one binary
                // number.
                Assert.Contains("data=8065495:formatType=14:statusMsg=Success:facilityCode=123:cardNumber=4567:detectedType=H10301_26BIT:cardNumberFullParity=49685422", reply);
                Assert.Contains("rawBits=26:readType=PACS:cardType=Seos", reply);

                // The command's standardWiegand decides: off, the whole PACS and no fields.
                reply = run.Ask("{\"enrollType\":\"omnikey\",\"standardWiegand\":\"false\"}");
                Assert.Contains("data=49685422:formatType=14:statusMsg=Success:facilityCode=:cardNumber=:", reply);

                File.WriteAllLines(card, new[] { "ATR=" + OmnikeyTests.SeosAtr, "PACS=" + OmnikeyTests.Pacs37 });
                reply = run.Ask("{\"enrollType\":\"omnikey\"}");
                // Here the facility code is shifted 19 bits: 21848 × 524288 + 266840 =
                // 11454911064.
                Assert.Contains("data=11454911064:formatType=14:statusMsg=Success:facilityCode=21848:cardNumber=266840:detectedType=H10302_H10304_37BIT", reply);
            }
        }
    }
}
