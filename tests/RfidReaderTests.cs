/*
 * Tests RfidReader scanning, protocol filters, writing, and the options that shape the data a tag
 * returns. Scan runs the full cycle of start, wait, copy and stop, so each test gets an array that
 * stays fixed. The tags used here are one ISO15693 tag, one ISO14443A tag, and B0000001, whose
 * four bytes are the target of the write tests.
 */
using System;
using System.Linq;
using System.Text;
using Intel.Healthcare.Device;
using Xunit;

namespace Intel.Healthcare.Tests
{
    [Collection("Device")]
    public class RfidReaderTests
    {
        static RfidProtocols Protocols(params RfidProtocol[] protocols)
        {
            RfidProtocols list = new RfidProtocols();
            foreach (RfidProtocol protocol in protocols)
                list.Add(protocol);
            return list;
        }

        static RfidTag[] Scan(RfidReader reader)
        {
            reader.StartScan();
            reader.WaitForTag(1000);
            // The tags are copied before StopScan, so the array keeps this scan's tags whatever
            // the reader's list holds later.
            RfidTag[] tags = reader.RfidTags.ToArray();
            reader.StopScan();
            return tags;
        }

        [Fact]
        public void ScanReadsTheTagsOfTheProtocolsSet()
        {
            using (RfidReader reader = new RfidReader())
            {
                reader.ScanProtocols = Protocols(RfidProtocol.ISO15693, RfidProtocol.ISO14443A);
                RfidTag[] tags = Scan(reader);

                // Both tags come back with their full data, since no read range or end marker is
                // set.
                Assert.Equal(2, tags.Length);
                Assert.Equal("E0040100AAAA0001", tags[0].Id);
                Assert.Equal(RfidProtocol.ISO15693, tags[0].Protocol);
                Assert.Equal(new byte[] { 0x48, 0x45, 0x4C, 0x4C, 0x4F, 0, 0xFF, 0xFF, 0x57, 0x58 }, tags[0].Data);
                Assert.Equal("04A1B2C3", tags[1].Id);
                Assert.Equal(RfidProtocol.ISO14443A, tags[1].Protocol);
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, tags[1].Data);
            }
        }

        [Fact]
        public void SupportedProtocolsListsWhatTheReaderReads()
        {
            using (RfidReader reader = new RfidReader("Stub RFID Reader"))
            {
                Assert.Equal(new[] { RfidProtocol.ISO15693, RfidProtocol.ISO14443A, RfidProtocol.ISO14443B },
                    reader.SupportedProtocols.ToArray());
            }
        }

        [Fact]
        public void WrittenDataIsReadByTheNextScan()
        {
            using (RfidReader reader = new RfidReader())
            {
                // Single fails the test if B0000001 is missing or listed twice.
                RfidTag tag = Scan(reader).Single(t => t.Id == "B0000001");
                reader.WriteTagData(tag, new byte[] { 0xAA, 0xBB }, 1);
                reader.WriteTagData(tag, new byte[] { 0x11 });

                // Each write lands at its offset on the four-byte tag: AA BB at offset 1 fills
                // bytes 1 and 2, then 11 with no offset goes to byte 0, and byte 3 keeps its 0.
                Assert.Equal(new byte[] { 0x11, 0xAA, 0xBB, 0 }, Scan(reader).Single(t => t.Id == "B0000001").Data);
            }
        }

        [Fact]
        public void WritePastTheTagsMemoryIsRefused()
        {
            using (RfidReader reader = new RfidReader())
            {
                RfidTag tag = Scan(reader).Single(t => t.Id == "B0000001");
                InvalidOperationException e = Assert.Throws<InvalidOperationException>(
                    () => reader.WriteTagData(tag, new byte[] { 1, 2, 3 }, 2));
                Assert.Equal("No more item to write to tag.", e.Message);
            }
        }

        [Fact]
        public void ProtocolNoneReadsNoTag()
        {
            using (RfidReader reader = new RfidReader())
            {
                reader.ScanProtocols = Protocols(RfidProtocol.None);
                reader.StartScan();
                // Protocol None matches no tag, so the wait times out and RfidTags stays null.
                Assert.Throws<TimeoutException>(() => reader.WaitForTag(50));
                Assert.Null(reader.RfidTags);
            }
        }

        [Fact]
        public void ReadRangeCutsTheDataWhetherSetBeforeOrAfterReserve()
        {
            using (RfidReader reader = new RfidReader())
            {
                // A start of 1 and a length of 3 keep bytes 1 to 3 of the ISO15693 tag's data. The
                // start is set before ScanProtocols and the length after it, so both orders are
                // covered.
                reader.DataReadStart = 1;
                reader.ScanProtocols = Protocols(RfidProtocol.ISO15693);
                reader.DataReadLength = 3;

                Assert.Equal("ELL", Encoding.ASCII.GetString(Scan(reader)[0].Data));
            }
        }

        [Fact]
        public void EndOfDataMarkerCutsTheDataBeforeIt()
        {
            using (RfidReader reader = new RfidReader())
            {
                // The first tag has FF FF at bytes 6 and 7, so its data is cut to the first six
                // bytes. The ISO14443A tag has no such pair and keeps all eight.
                reader.EndOfDataMarker = new byte[] { 0xFF, 0xFF };
                reader.ScanProtocols = Protocols(RfidProtocol.ISO15693, RfidProtocol.ISO14443A);
                RfidTag[] tags = Scan(reader);

                Assert.Equal(new byte[] { 0x48, 0x45, 0x4C, 0x4C, 0x4F, 0 }, tags[0].Data);
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, tags[1].Data);
            }
        }

        [Fact]
        public void WithoutPreReadTheDataIsFetchedOnFirstAccess()
        {
            using (RfidReader reader = new RfidReader())
            {
                // With PreReadMode off, the data is read when Data is first accessed, so the zero
                // marker set after the scan still applies. It cuts the data before the zero at
                // index 5, leaving five bytes.
                reader.PreReadMode = false;
                reader.ScanProtocols = Protocols(RfidProtocol.ISO15693);
                RfidTag tag = Scan(reader)[0];
                reader.EndOfDataMarker = new byte[] { 0 };

                Assert.Equal("HELLO", Encoding.ASCII.GetString(tag.Data));
            }
        }
    }
}
