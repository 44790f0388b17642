/*
 * Unit checks on base library helpers: PipeUtil command framing, ParseJson, Turkish upper-casing
 * and the error-message extension, each run without a device or network.
 */
using System;
using System.Globalization;
using System.Threading;
using Newtonsoft.Json;
using Telbetra.Pos.BaseLibrary;
using Telbetra.Pos.BaseLibrary.Models;
using Telbetra.Pos.BaseLibrary.Utils;
using Xunit;

namespace Zensaro.Tests
{
    public class BaseLibraryTests
    {
        [Fact]
        public void PipeCommandLineRoundTripsAPayloadThatContainsThePrefix()
        {
            var util = new PipeUtil();
            // The payload repeats the command's own text, so ParseCommand must split at the
            // leading command only and return the rest whole.
            var line = util.GetCommand(IngenicoCommands.CDOCU) + "{\"Name\":\"CDOCU:x\"}";

            var parsed = util.ParseCommand(line);

            Assert.Equal(IngenicoCommands.CDOCU, parsed.Command);
            Assert.Equal("{\"Name\":\"CDOCU:x\"}", parsed.Data);
        }

        [Fact]
        public void PipeLineTooShortForACommandParsesAsStartWithNoData()
        {
            // The line is too short to hold a command, so it falls back to START with empty data
            // instead of failing.
            var parsed = new PipeUtil().ParseCommand("OKAY");

            Assert.Equal(IngenicoCommands.START, parsed.Command);
            Assert.Equal("", parsed.Data);
        }

        [Fact]
        public void ParseJsonRefusesTextThatIsNotOneObject()
        {
            // ThrowsAny also accepts subclasses of JsonReaderException; an array is refused while
            // a single object still binds.
            Assert.ThrowsAny<JsonReaderException>(() => "[1,2]".ParseJson<OkcZFisBilgi>());
            Assert.Equal(7, "{\"ZNo\":7}".ParseJson<OkcZFisBilgi>().ZNo);
        }

        [Fact]
        public void FixTurkishUpperCaseUsesTurkishRulesAndRestoresTheCulture()
        {
            var before = Thread.CurrentThread.CurrentCulture;
            // Invariant upper-casing would give ISTANBUL, so the dotted İ shows Turkish rules were
            // used, and the next assert proves the thread culture was put back.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                Assert.Equal("İSTANBUL", "istanbul".FixTurkishUpperCase());
                Assert.Equal(CultureInfo.InvariantCulture, Thread.CurrentThread.CurrentCulture);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = before;
            }
        }

        [Fact]
        public void GetErrorMessageTakesTheInnermostException()
        {
            var ex = new Exception("outer", new InvalidOperationException("inner \"cause\""));

            // The outer message is ignored, and the inner message's double quotes come back as
            // single quotes.
            Assert.Equal("inner 'cause'", ex.GetErrorMessage());
        }
    }
}
