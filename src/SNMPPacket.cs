/*
 * Encodes and decodes SNMP messages in ASN.1 BER, each with a single variable binding. GetBytes
 * builds a request from Version, Community, PacketType, RequestID, Error, Index and ObjectID,
 * always with a Null value. It sizes each nested sequence from the inside out, then copies headers
 * and contents in wire order. The byte-array constructor walks a reply with one shared position
 * counter. Each GetSNMP reader checks a tag, reads a length and moves the counter past the
 * content, and the value reader is then chosen by the value's tag. SnmpType holds the tag bytes
 * that both directions write and compare.
 */
using System;
using System.Text;
using System.Collections;

namespace DG {
    /// <summary>
    /// Each value is a single identifier byte written and checked on the wire; a received value tag
    /// not listed in the constructor's switch falls through to the hex reader.
    /// </summary>
    public enum SnmpType {
        Boolean = 0x01,
        Integer = 0x02,
        BitString = 0x03,
        OctetString = 0x04,
        Null = 0x05,
        ObjectIdentifier = 0x06,
        Sequence = 48,  //0x30
        IPAddress = 64, //0x40
        Counter32 = 65, //0x41
        Gauge = 66,     //0x42
        TimeTicks = 67, //0x43
        Opaque = 68,    //0x44
        NetAddress = 69,//0x45
        Counter64 = 70, //0x46
        UInt32 = 71,    //0x47

        /// <summary>
        /// The PDU tags also act as sequence tags: GetBytes writes PacketType as the header byte of
        /// the PDU sequence.
        /// </summary>
        GetRequestPDU = 160,     //0xA0
        GetNextRequestPDU = 161, //0xA1
        GetResponsePDU = 162,    //0xA2
        SetRequestPDU = 163,     //0xA3
        TrapPDUv1 = 164,          //0xA4
        GetBulkRequest = 165,    //0xA5
        InformRequest = 166,     //0xA6
        TrapPDUv2 = 167,          //0xA7
    };

    public class SNMPPacket {

        public long Version;
        public String Community;
        public SnmpType PacketType;
        public long RequestID;
        /// <summary>
        /// A nonzero Error makes the constructor skip the value, leaving ValueType 0 and Value
        /// null.
        /// </summary>
        public long Error;
        public long Index;
        public string ObjectID;
        public SnmpType ValueType;
        public object Value;

        public SNMPPacket() {
        }
        /// <summary>
        /// Fields are filled in wire order; if any reader throws, the empty catch keeps the fields
        /// read so far and leaves the rest at their defaults, so the caller gets a partly filled
        /// packet rather than an exception.
        /// </summary>
        public SNMPPacket(ref byte[] Packet) {
            // convert byte stream into SNMP packet
            try {
                int Pos = 0;
                // The lengths returned by the sequence readers are not used; parsing relies on
                // each reader moving Pos past its own content.
                GetSNMPSequence(ref Packet, ref Pos, (int)SnmpType.Sequence);
                Version = GetSNMPInteger(ref Packet, ref Pos);
                Community = GetSNMPString(ref Packet, ref Pos);
                // Only a GetResponsePDU is accepted here; any other PDU tag throws and leaves
                // RequestID, Error, Index and ObjectID unset.
                GetSNMPSequence(ref Packet, ref Pos, (int)SnmpType.GetResponsePDU);
                RequestID = GetSNMPInteger(ref Packet, ref Pos);
                Error = GetSNMPInteger(ref Packet, ref Pos);
                Index = GetSNMPInteger(ref Packet, ref Pos);
                // Two headers come before the OID: the variable binding list, then the single
                // binding.
                GetSNMPSequence(ref Packet, ref Pos, (int)SnmpType.Sequence);
                GetSNMPSequence(ref Packet, ref Pos, (int)SnmpType.Sequence);
                ObjectID = GetSNMPObjectID(ref Packet, ref Pos);
                ValueType = 0;
                Value = null;

                if (Error == 0) {
                    // The tag is peeked without moving Pos because each reader below checks and
                    // consumes it itself.
                    ValueType = (SnmpType)Packet[Pos];
                    switch (ValueType) {
                        case SnmpType.Boolean:
                            // The tagged overload reads unsigned, so these types get no sign
                            // extension: 41 01 FF gives 255.
                            Value = GetSNMPInteger(ref Packet, ref Pos, (byte)ValueType);
                            break;
                        case SnmpType.Integer:
                            Value = GetSNMPInteger(ref Packet, ref Pos);
                            break;
                        case SnmpType.OctetString:
                            Value = GetSNMPString(ref Packet, ref Pos);
                            break;
                        case SnmpType.Null:
                            Value = GetSNMPNull(ref Packet, ref Pos);
                            break;
                        case SnmpType.ObjectIdentifier:
                            Value = GetSNMPObjectID(ref Packet, ref Pos);
                            break;
                        case SnmpType.IPAddress:
                            Value = GetSNMPIPAddress(ref Packet, ref Pos);
                            break;
                        case SnmpType.Counter32:
                            Value = GetSNMPInteger(ref Packet, ref Pos, (byte)ValueType);
                            break;
                        case SnmpType.Gauge:
                            Value = GetSNMPInteger(ref Packet, ref Pos, (byte)ValueType);
                            break;
                        case SnmpType.TimeTicks:
                            // TimeTicks count hundredths of a second and a TimeSpan tick is 100
                            // ns, so 250 becomes 25,000,000 ticks, or 2.5 seconds.
                            Value = new TimeSpan(GetSNMPInteger(ref Packet, ref Pos, (byte)ValueType) * 100000L);
                            break;
                        case SnmpType.Opaque:
                            Value = GetSNMPInteger(ref Packet, ref Pos, (byte)ValueType);
                            break;
                        case SnmpType.NetAddress:
                            Value = GetSNMPInteger(ref Packet, ref Pos, (byte)ValueType);
                            break;
                        case SnmpType.Counter64:
                            Value = GetSNMPInteger(ref Packet, ref Pos, (byte)ValueType);
                            break;
                        case SnmpType.UInt32:
                            Value = GetSNMPInteger(ref Packet, ref Pos, (byte)ValueType);
                            break;
                        default:
                            // Unlisted tags, such as BitString, come back as dash-separated hex.
                            Value = GetSNMPBinary(ref Packet, ref Pos);
                            break;
                    }
                }
            }
            catch {
            }
        }

        /// <summary>
        /// When RequestID is 0 it is set to 1 on the object itself. A null Community or ObjectID
        /// throws, since their length and characters are read.
        /// </summary>
        public byte[] GetBytes() {
            // convert SNMP packet to byte stream
            // generate RequestID if 0
            if (RequestID == 0) RequestID = 1;
            byte[] bVersion = SNMPInteger(Version);
            byte[] bCommunity = SNMPString(Community);
            byte[] bRequestID = SNMPInteger(RequestID);
            byte[] bError = SNMPInteger(Error);
            byte[] bIndex = SNMPInteger(Index);
            byte[] bOID = SNMPObjectID(ObjectID);
            // The request value is always this Null; Value and ValueType are never encoded.
            byte[] bNull = SNMPNull();
            // Each sequence is sized from what it holds, from the innermost out; Len grows by each
            // header and by what sits beside it, as copied below.
            int Len = bOID.Length + bNull.Length;
            byte[] bVarBind = SNMPSequence((int)SnmpType.Sequence, Len); Len += bVarBind.Length;
            byte[] bVarBindList = SNMPSequence((int)SnmpType.Sequence, Len); Len += bVarBindList.Length + bRequestID.Length + bError.Length + bIndex.Length;
            byte[] bPDUSeq = SNMPSequence((int)PacketType, Len); Len += bPDUSeq.Length + bVersion.Length + bCommunity.Length;
            byte[] bPacketSeq = SNMPSequence((long)SnmpType.Sequence, Len);
            // Len now counts everything after the outer header, so this array is the whole
            // message; the copies below must follow the same order in which the sizes were summed.
            byte[] bPacket = new byte[bPacketSeq.Length + Len];
            int i = 0;
            Buffer.BlockCopy(bPacketSeq, 0, bPacket, i, bPacketSeq.Length); i += bPacketSeq.Length;
            Buffer.BlockCopy(bVersion, 0, bPacket, i, bVersion.Length); i += bVersion.Length;
            Buffer.BlockCopy(bCommunity, 0, bPacket, i, bCommunity.Length); i += bCommunity.Length;
            Buffer.BlockCopy(bPDUSeq, 0, bPacket, i, bPDUSeq.Length); i += bPDUSeq.Length;
            Buffer.BlockCopy(bRequestID, 0, bPacket, i, bRequestID.Length); i += bRequestID.Length;
            Buffer.BlockCopy(bError, 0, bPacket, i, bError.Length); i += bError.Length;
            Buffer.BlockCopy(bIndex, 0, bPacket, i, bIndex.Length); i += bIndex.Length;
            Buffer.BlockCopy(bVarBindList, 0, bPacket, i, bVarBindList.Length); i += bVarBindList.Length;
            Buffer.BlockCopy(bVarBind, 0, bPacket, i, bVarBind.Length); i += bVarBind.Length;
            Buffer.BlockCopy(bOID, 0, bPacket, i, bOID.Length); i += bOID.Length;
            Buffer.BlockCopy(bNull, 0, bPacket, i, bNull.Length); i += bNull.Length;
            return bPacket;
        }

        /// <summary>
        /// Inserts at index 0, so length bytes land in front of whatever B already holds;
        /// SNMPInteger and SNMPObjectID rely on this to put the length before their content. A
        /// length of 5 yields the single byte 05.
        /// </summary>
        void AddSNMPLength(ref ArrayList B, int Len) {
            int i = 0;
            B.Insert(0, (byte)(Len & 0xFF)); i++;
            Len >>= 8;
            while (Len != 0) {
                B.Insert(0, (byte)(Len & 0xFF)); i++;
                Len >>= 8;
            }
            // Long form from 128 up: a prefix of 0x80 plus the count of length bytes, e.g. 300
            // becomes 82 01 2C.
            if (i > 1 || (byte)B[0] > 0x7F) B.Insert(0, (byte)(i | 0x80));
        }

        private byte[] SNMPInteger(long Val) {
            ArrayList B = new ArrayList();
            // The do-while always writes at least one byte, so zero encodes as 02 01 00; it stops
            // once what is left is the sign of the top byte, so 128 is 00 80 and -1 is FF.
            do {
                B.Insert(0, (byte)(Val & 0xFF));
                Val >>= 8;
            }
            while (Val != ((byte)B[0] > 0x7F ? -1 : 0));
            // The length goes in front of the value bytes, then the tag in front of both: 300
            // yields 02 02 01 2C.
            AddSNMPLength(ref B, B.Count);
            byte[] Bytes = new byte[1 + B.Count];
            int i = 0;
            Bytes[i++] = (byte)SnmpType.Integer;
            for (int j = 0; j < B.Count; j++) Bytes[i++] = (byte)B[j];
            return Bytes;
        }

        /// <summary>
        /// Val.Length serves as the byte count, which matches Encoding.ASCII's one byte per
        /// character: "public" yields 04 06 followed by its six characters.
        /// </summary>
        private byte[] SNMPString(string Val) {
            ArrayList B = new ArrayList();
            AddSNMPLength(ref B, Val.Length);
            byte[] Bytes = new byte[1 + B.Count + Val.Length];
            int i = 0;
            Bytes[i++] = (byte)SnmpType.OctetString;
            for (int j = 0; j < B.Count; j++) Bytes[i++] = (byte)B[j];
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(Val), 0, Bytes, i, Val.Length);
            return Bytes;
        }

        private byte[] SNMPNull() {
            byte[] Bytes = new byte[2];
            Bytes[0] = (byte)SnmpType.Null;
            Bytes[1] = 0x00;
            return Bytes;
        }

        private byte[] SNMPObjectID(string Val) {
            if (Val.StartsWith("1.3")) Val = "43" + Val.Substring(3);
            ArrayList B = new ArrayList();
            String[] Nums = Val.Split('.');
            int i = 0;
            for (int j = 0; j < Nums.Length; j++) {
                // Each arc is split into 7-bit groups inserted at i, the start of this arc. Later,
                // higher groups go in front of earlier ones and carry the high bit, so 200 becomes
                // 81 48. i then moves to the end for the next arc.
                int k = Convert.ToInt32(Nums[j]);
                B.Insert(i, (byte)(k & 0x7F));
                k >>= 7;
                while (k != 0) {
                    B.Insert(i, (byte)((k & 0x7F) | 0x80));
                    k >>= 7;
                }
                i = B.Count;
            }
            AddSNMPLength(ref B, B.Count);
            byte[] Bytes = new byte[1 + B.Count];
            i = 0;
            Bytes[i++] = (byte)SnmpType.ObjectIdentifier;
            for (int j = 0; j < B.Count; j++) Bytes[i++] = (byte)B[j];
            return Bytes;
        }

        /// <summary>
        /// Builds only the header, a tag plus a length; GetBytes copies the content separately.
        /// </summary>
        private byte[] SNMPSequence(long Tag, int Len) {
            ArrayList B = new ArrayList();
            AddSNMPLength(ref B, Len);
            byte[] Bytes = new byte[1 + B.Count];
            int i = 0;
            Bytes[i++] = (byte)Tag;
            for (int j = 0; j < B.Count; j++) Bytes[i++] = (byte)B[j];
            return Bytes;
        }

        /// <summary>
        /// A first byte below 0x80 is the length itself. Above 0x80, its low seven bits count the
        /// big-endian length bytes that follow, so 82 01 2C reads as 300. Pos ends on the first
        /// content byte.
        /// </summary>
        private int GetSNMPLength(ref byte[] Packet, ref int Pos) {
            int i = Packet[Pos++];
            if (i > 0x80) {
                int Len = i & 0x7F;
                i = 0;
                for (int j = 0; j < Len; j++)
                    i = (i << 8) + Packet[Pos++];
            }
            return i;
        }

        private long GetSNMPInteger(ref byte[] Packet, ref int Pos) {
            if (Packet[Pos++] != (byte)SnmpType.Integer)
                throw new Exception("ASN.1 Integer expected.");
            int Len = GetSNMPLength(ref Packet, ref Pos);
            // Two's complement: a high first bit makes the value negative.
            long N = Packet[Pos] > 0x7F ? -1 : 0;
            // Example: 02 01 FF starts N at -1, and -256 + 255 gives -1; 02 02 00 80 starts at 0
            // and gives 128.
            for (int i = 0; i < Len; i++) N = (N << 8) + Packet[Pos++];
            return N;
        }

        private long GetSNMPInteger(ref byte[] Packet, ref int Pos, int Tag) {
            if (Packet[Pos++] != Tag)
                throw new Exception("ASN.1 Integer 0x" +
                   string.Format("{0:x}", Tag) + " expected.");
            int Len = GetSNMPLength(ref Packet, ref Pos);
            // N starts at zero, so the content is read as unsigned.
            long N = 0;
            for (int i = 0; i < Len; i++) N = (N << 8) + Packet[Pos++];
            return N;
        }

        private string GetSNMPString(ref byte[] Packet, ref int Pos) {
            if (Packet[Pos++] != (byte)SnmpType.OctetString)
                throw new Exception("ASN.1 String expected.");
            int Len = GetSNMPLength(ref Packet, ref Pos);
            // On a short reply, reading Pos+1 to Pos+3 can run past the array; the catch then
            // falls through to the plain decoding below.
            try {
                // An octet string of eight bytes or more whose leading bytes read as a year from
                // 1991 to 2019 with a valid month and day is shown as a date and time.
                int y = Packet[Pos] * 256 + Packet[Pos + 1];
                int m = Packet[Pos + 2];
                int d = Packet[Pos + 3];
                if (Len >= 8 && y > 1990 && y < 2020 && m < 13 && d < 32) {
                    string ds = y + "-" +
                       (m < 10 ? "0" : "") + m + "-" +
                       (d < 10 ? "0" : "") + d;
                    int h = Packet[Pos + 4];
                    int n = Packet[Pos + 5];
                    int s = Packet[Pos + 6];
                    int z = Packet[Pos + 7];
                    // Example: 07 E3 05 09 0E 1E 00 05 gives "2019-05-09 14:30:00.5". The eighth
                    // byte is appended without padding, and Pos skips the whole string, including
                    // any bytes beyond the eighth.
                    ds += " " +
                       (h < 10 ? "0" : "") + h + ":" +
                       (n < 10 ? "0" : "") + n + ":" +
                       (s < 10 ? "0" : "") + s + "." + z;
                    Pos += Len;
                    return ds;
                }
            }
            catch { }
            string S = "";
            // A string of up to eight bytes with a control character before its last byte becomes
            // dash-separated hex, such as 00-1A-2B.
            if (Len <= 8) {
                for (int n = Pos; n < Pos + Len - 1; n++)
                    if (Packet[n] < 32) {
                        S = BitConverter.ToString(Packet, Pos, Len);
                        break;
                    }
            }
            // S is still empty when no hex form was chosen, so the bytes are read as ASCII.
            if (S == "") S = Encoding.ASCII.GetString(Packet, Pos, Len);
            Pos += Len;
            return S;
        }

        private string GetSNMPNull(ref byte[] Packet, ref int Pos) {
            if (Packet[Pos++] != (byte)SnmpType.Null)
                throw new Exception("ASN.1 Null expected.");
            // Skips one byte, the length, which is taken to be zero.
            Pos++;
            return "";
        }

        private string GetSNMPObjectID(ref byte[] Packet, ref int Pos) {
            if (Packet[Pos++] != (byte)SnmpType.ObjectIdentifier)
                throw new Exception("ASN.1 ObjectID expected.");
            int Len = GetSNMPLength(ref Packet, ref Pos);
            string S = "";
            int i = Pos;
            // Each arc is read as base-128 digits, where a high bit means more digits follow: 81
            // 48 gives 200. Only i moves inside the content, and Pos jumps past all of it at the
            // end.
            while (i < Pos + Len) {
                int n = 0;
                while (true) {
                    int b = Packet[i];
                    n = (n << 7) + (b & 0x7F);
                    if (b > 0x7F) i++;
                    else break;
                }
                if (S != "") S += ".";
                S += n;
                i++;
            }
            // Undoes the 1.3 to 43 merge that SNMPObjectID performs.
            if (S.StartsWith("43")) S = "1.3" + S.Substring(2);
            Pos += Len;
            return S;
        }

        /// <summary>
        /// Consumes only the tag and the length, leaving Pos on the first inner element so the next
        /// reader enters the sequence.
        /// </summary>
        private int GetSNMPSequence(ref byte[] Packet, ref int Pos, int Tag) {
            if (Packet[Pos++] != Tag)
                throw new Exception("ASN.1 " +
                   string.Format("0x{0:x}", Tag) + " expected.");
            return GetSNMPLength(ref Packet, ref Pos);
        }

        private string GetSNMPIPAddress(ref byte[] Packet, ref int Pos) {
            if (Packet[Pos++] != (byte)SnmpType.IPAddress)
                throw new Exception("ASN.1 IPAddress expected.");
            int Len = GetSNMPLength(ref Packet, ref Pos);
            string Str = "";
            // Each content byte becomes one decimal part: C0 A8 01 0A gives 192.168.1.10.
            for (int i = 0; i < Len; i++) {
                if (Str != "") Str += ".";
                Str += Packet[Pos++];
            }
            return Str;
        }

        private string GetSNMPBinary(ref byte[] Packet, ref int Pos) {
            // HEX
            Pos++;
            int Len = GetSNMPLength(ref Packet, ref Pos);
            string S = BitConverter.ToString(Packet, Pos, Len);
            Pos += Len;
            return S;
        }
    }
}
