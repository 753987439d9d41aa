/*
 * Sends one SNMP packet over UDP to port 161 of a host and parses the single reply datagram into
 * an SNMPPacket. The resolved address and the socket are kept between calls, so repeated sends
 * reuse them until Close.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace DG {
    public class SNMPSocket {
        private Socket Socket;
        private IPEndPoint IPEndPoint;
        public EndPoint EndPoint;
        private string HostAddress;
        public int SocketTimeout = 5000;

        /// <summary>
        /// The socket is closed by Close, or else when this object is finalized.
        /// </summary>
        ~SNMPSocket() {
            Close();
        }
        public void Close() {
            if (Socket != null) Socket.Close();
        }
        public SNMPPacket Send(string Host, SNMPPacket SNMP) {
            // send SNMP packet to host and return response
            if (HostAddress != Host) {
                IPHostEntry IPHost = Dns.Resolve(Host);
                IPEndPoint = new IPEndPoint(IPHost.AddressList[0], 161);
                EndPoint = IPEndPoint;
                HostAddress = Host;
            }
            // Timeouts are set only when the socket is created, so SocketTimeout must be set
            // before the first Send.
            if (Socket == null) {
                Socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, SocketTimeout);
                Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, SocketTimeout);
            }
            byte[] Buffer = new byte[10240];
            Socket.SendTo(SNMP.GetBytes(), IPEndPoint);
            // ReceiveFrom throws a SocketException when no reply arrives within the timeout;
            // EndPoint is overwritten with the sender's address.
            Socket.ReceiveFrom(Buffer, ref EndPoint);
            return new SNMPPacket(ref Buffer);
        }
    }
}
