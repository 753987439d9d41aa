/*
 * Probes one address for a device and reads its model over SNMP. Scan pings first and, if that
 * succeeds, fetches a single OID through get_oid. Four specific descriptions are treated as no
 * model, and status and model are set from the result. Only when a model remains does Scan fill an
 * ePrint and raise Trace, so listeners hear of found devices only.
 */
using System;
using System.Net.NetworkInformation;
using System.Text;

namespace DG {
    public class ScanPort {

        public event TraceHandler Trace;
        public delegate void TraceHandler(ref ePrint p);

        static string Community = "public";
        /// <summary>
        /// In milliseconds; passed to SNMPSocket.SocketTimeout for each request.
        /// </summary>
        static Int32 Timeout = 50;
        static String oid_model = "1.3.6.1.2.1.25.3.2.1.3.1";

        int  _id;

        string _model = "";
        string _ip = "";
        int _port = 0;
        string _status = "Not_scanned";

        public string ip {
            get {
                return _ip;
            }
        }

        public string model {
            get {
                return _model;
            }
        }

        public int port {
            get {
                return _port;
            }
        }
        public string status {
            get {
                return _status;
            }
        }


        private ScanPort() { }

        public ScanPort(string ip, int port) {
            _ip = ip;
            _port = port;
        }

        /// <summary>
        /// Only this constructor sets Trace and _id; an object made with ip and port raises no
        /// event from Scan.
        /// </summary>
        public ScanPort(string ip,int id,TraceHandler trace) {
            _ip = ip;
            _id = id;
            Trace = trace;
        }

        public void Scan() {
            ePrint ep=new ePrint() ;
            string mod;

            // An unanswered ping ends the scan as Closed without trying SNMP.
            if (Pingf(_ip) == 0) {
                _status = "Closed";
                _model = "";
                return;
            }

            mod = get_oid(_ip, oid_model);
            if (mod == "Intel 80486")
                mod = "";
            if (mod == "Sharpdesk Composer")
                mod = "";
            if (mod == "Windows NT Fax Driver")
                mod = "";
            if (mod == "Unknown Processor Type")
                mod = "";

            // get_oid returns "" on any failure, so a timeout, a bad reply and the four filtered
            // names all end as Closed.
            if (mod.Length == 0) {
                _status = "Closed";
                _model = "";
                return;
            }

            _model = mod;
            _status = "Open";

            ep.id = _id;
            ep.ip = _ip;
            ep.model = mod;

            if (Trace != null)
                Trace(ref ep);
        }

        /// <summary>
        /// Returns 1 only for a successful echo within 120 ms; any exception, such as an
        /// unresolvable host, gives 0.
        /// </summary>
        int Pingf(string host) {
            try {
                Ping p = new Ping();

                PingOptions options = new PingOptions();
                options.DontFragment = true;

                int timeout = 120;

                // Create a buffer of 32 bytes of data to be transmitted.
                string data = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
                byte[] buffer = Encoding.ASCII.GetBytes(data);

                PingReply reply = p.Send(host, timeout, buffer, options);
                p.Dispose();

                if (reply.Status == IPStatus.Success) {
                    return 1;
                }

                return 0;
            }
            catch {
                return 0;
            }
        }

        public static string get_oid(string ip_agent, string oid) {

            // A new socket for each call, closed in finally, so nothing is shared across
            // addresses.
            SNMPSocket SNMPSock = new SNMPSocket();
            try {
                SNMPSock.SocketTimeout = Timeout;

                SNMPPacket Pkt = new SNMPPacket();
                Pkt.PacketType = SnmpType.GetRequestPDU;
                Pkt.Community = Community;
                Pkt.ObjectID = oid;
                Pkt = SNMPSock.Send(ip_agent, Pkt);

                // Convert.ToString of a null Value, as after an error status, gives "".
                return Convert.ToString(Pkt.Value).Trim();
            }
            catch {
                return "";
            }
            finally {
                SNMPSock.Close();
            }
        }
    }
}
