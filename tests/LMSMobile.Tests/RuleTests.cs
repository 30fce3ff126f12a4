/*
 * Checks three shared rules with xUnit facts: how MainActivity.Scannedbarcodes cuts a scan into
 * tickets using the current user's ticket length, how Consts.GetService joins a service address
 * and path, and that GenerateMD5Hash returns lowercase hexadecimal.
 */
using System.Collections.Generic;
using LMSMobile;
using LMSShared.Classes;
using LMSShared.Model;
using Xunit;

namespace LMSMobile.Tests
{
    /// <summary>Rules the jobs rest on: ticket splitting of scans, service addresses, password hashes.</summary>
    public class RuleTests
    {
        static List<string> Scan(string input, int? ticketLength)
        {
            // Scannedbarcodes reads the ticket length from the static current user, so each call
            // replaces that user first, and the new user stays set afterwards.
            MainActivity.CurrentUser = new LocalUser { ticketLength = ticketLength };
            return MainActivity.Scannedbarcodes(input);
        }

        [Fact]
        public void ScannedbarcodesSplitsInputIntoTickets()
        {
            // Whole chunks of four become tickets and the remainder CC is dropped, a repeated
            // chunk appears only once, and with no ticket length the input comes back whole.
            Assert.Equal(new[] { "AAAA", "BBBB" }, Scan("AAAABBBBCC", 4));
            Assert.Equal(new[] { "AAAA" }, Scan("AAAAAAAA", 4));
            Assert.Equal(new[] { "ABCD" }, Scan("ABCD", 4));
            Assert.Equal(new[] { "AB-1CD-2" }, Scan("AB-1CD-2", null));
        }

        [Fact]
        public void ScannedbarcodesDropsPartSuffixes()
        {
            // With a length of four, AB-1CD-2 gives the single ticket ABCD, while AB-3CDEF gives
            // AB and CDEF.
            Assert.Equal(new[] { "ABCD" }, Scan("AB-1CD-2", 4));
            Assert.Equal(new[] { "ABCD", "EFGH" }, Scan("ABCD-1EFGH-2", 4));
            Assert.Equal(new[] { "AB", "CDEF" }, Scan("AB-3CDEF", 4));
        }

        [Fact]
        public void GetServiceJoinsAddressAndPath()
        {
            Assert.Equal(Consts.NZ_SERVICE + "api/", Consts.GetService(Enums.SERVER_LOCATION.NZ_SERVICE, Enums.SERVICE_TYPE.api));
            Assert.Equal(Consts.TRAIN_SIGNALR_SERVICE + "signalr", Consts.GetService(Enums.SERVER_LOCATION.TRAIN_SIGNALR_SERVICE, Enums.SERVICE_TYPE.SignalR));
            // An unknown location, here 99, yields the report address with no path appended.
            Assert.Equal(Consts.Report, Consts.GetService((Enums.SERVER_LOCATION)99, Enums.SERVICE_TYPE.Report));
        }

        [Fact]
        public void GenerateMD5HashGivesLowerCaseHex()
        {
            Assert.Equal("5f933566e6a228758725650790720349", "password".GenerateMD5Hash());
        }
    }
}
