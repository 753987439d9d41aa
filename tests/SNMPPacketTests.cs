/*
 * Checks SNMPPacket's BER encoding and decoding. A small request is compared byte for byte, long
 * values are round-tripped through the byte-array constructor, and hand-built v1 GetResponse
 * messages check how each value type decodes.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace DG.Tests {
    public class SNMPPacketTests {
        /// <summary>
        /// Writes the tag, one length byte, then the parts; only the short length form is built, so
        /// content must stay under 128 bytes.
        /// </summary>
        static byte[] Tlv(byte tag, params byte[][] parts) {
            List<byte> b = new List<byte>();
            foreach (byte[] p in parts) b.AddRange(p);
            b.Insert(0, (byte)b.Count);
            b.Insert(0, tag);
            return b.ToArray();
        }

        // A v1 GetResponse for 1.3.6.1.2.1.1.1.0 carrying the given error status and value.
        static SNMPPacket Response(byte error, params byte[] value) {
            byte[] oid = { 0x06, 0x08, 0x2B, 6, 1, 2, 1, 1, 1, 0 };
            // PDU tag 0xA2 with request ID 7, the given error status and error index 0, then one
            // varbind whose value is a complete type-length-value.
            byte[] pdu = Tlv(0xA2, new byte[] { 2, 1, 7, 2, 1, error, 2, 1, 0 }, Tlv(0x30, Tlv(0x30, oid, value)));
            byte[] msg = Tlv(0x30, new byte[] { 2, 1, 0, 4, 6, 0x70, 0x75, 0x62, 0x6C, 0x69, 0x63 }, pdu);
            return new SNMPPacket(ref msg);
        }

        [Fact]
        public void GetBytesEncodesAGetRequest() {
            SNMPPacket p = new SNMPPacket();
            p.PacketType = SnmpType.GetRequestPDU;
            p.Community = "public";
            p.ObjectID = "1.3.6.1";
            // RequestID is never set yet encodes as 1; the value is NULL (05 00), and 0x2B packs
            // the first two arcs as 40 × 1 + 3.
            byte[] expected = {
                0x30, 0x21, 0x02, 0x01, 0x00, 0x04, 0x06, 0x70, 0x75, 0x62, 0x6C, 0x69, 0x63,
                0xA0, 0x14, 0x02, 0x01, 0x01, 0x02, 0x01, 0x00, 0x02, 0x01, 0x00,
                0x30, 0x09, 0x30, 0x07, 0x06, 0x03, 0x2B, 0x06, 0x01, 0x05, 0x00 };
            Assert.Equal(expected, p.GetBytes());
        }

        [Fact]
        public void GetBytesEncodesLongLengthsAndHighBitIntegersThatDecodeBack() {
            SNMPPacket p = new SNMPPacket();
            p.PacketType = SnmpType.GetResponsePDU;
            // 240 community bytes and a 303-arc OID need long-form lengths, and 200 (0xC8) has its
            // high bit set, so it needs a leading zero byte to stay positive.
            p.Community = new string('c', 240);
            p.RequestID = 200;
            p.ObjectID = "1.3.6";
            for (int i = 0; i < 300; i++) p.ObjectID += ".1";
            byte[] b = p.GetBytes();
            SNMPPacket q = new SNMPPacket(ref b);
            Assert.Equal(p.Community, q.Community);
            Assert.Equal(200L, q.RequestID);
            Assert.Equal(p.ObjectID, q.ObjectID);
        }

        [Fact]
        public void DecodesIntegerIPAddressAndTimeTicks() {
            SNMPPacket p = Response(0, 0x02, 0x02, 0x01, 0x00);
            Assert.Equal("1.3.6.1.2.1.1.1.0", p.ObjectID);
            Assert.Equal(7L, p.RequestID);
            Assert.Equal(256L, p.Value);
            // 0xFE is read as two's complement, giving -2; TimeTicks 0x0100 are 256 hundredths of
            // a second, 2560 ms.
            Assert.Equal(-2L, Response(0, 0x02, 0x01, 0xFE).Value);
            Assert.Equal("127.0.0.1", Response(0, 0x40, 0x04, 127, 0, 0, 1).Value);
            Assert.Equal(TimeSpan.FromMilliseconds(2560), Response(0, 0x43, 0x02, 0x01, 0x00).Value);
        }

        [Fact]
        public void DecodesOctetStringAsTextHexOrDate() {
            Assert.Equal("HP LaserJet", Response(0, 0x04, 0x0B, 0x48, 0x50, 0x20, 0x4C, 0x61, 0x73, 0x65, 0x72, 0x4A, 0x65, 0x74).Value);
            Assert.Equal("00-1A-2B", Response(0, 0x04, 0x03, 0x00, 0x1A, 0x2B).Value);
            // Eight bytes decode as a date: 0x07E3 is 2019, then month, day, hour, minute, second
            // and tenths.
            Assert.Equal("2019-12-31 23:59:59.9", Response(0, 0x04, 0x08, 0x07, 0xE3, 12, 31, 23, 59, 59, 9).Value);
        }

        [Fact]
        public void ErrorStatusLeavesValueNull() {
            SNMPPacket p = Response(2, 0x05, 0x00);
            Assert.Equal(2L, p.Error);
            Assert.Null(p.Value);
        }
    }
}
