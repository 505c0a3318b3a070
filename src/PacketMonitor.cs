using System;
using System.Runtime.CompilerServices;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Management;
using Microsoft.Win32;
using System.Security.Principal;
using System.Security;
using System.Threading;
using System.Data;

namespace Chase.IP
{
    public class PacketMonitor
    {
        public static bool _running = false;

        public delegate void d_PacketReceived(Packet Packet);
        public event d_PacketReceived PacketReceived;

        const int IOC_VENDOR = 0x18000000;
        /// <summary>
        /// ~0x7fffffff sets only the top bit, 0x80000000, so SIO_RCVALL works out to 0x98000001.
        /// </summary>
        const int IOC_IN = ~(0x7fffffff);
        const int SIO_RCVALL = IOC_IN | IOC_VENDOR | 0x01;


        const int SECURITY_BUILTIN_DOMAIN_RID = 0x00000020;
        const int DOMAIN_ALIAS_RID_ADMINS = 0x00000220;

        Socket sock;
        byte[] buffer;
        ManualResetEvent mreRec = new ManualResetEvent(false);

        public bool Start(IPAddress IP)
        {
            _running = true;
            
            if ( IP.Equals(IPAddress.Loopback) ) return false;

            // 65535 is the largest total length an IPv4 header can state, so any datagram fits in
            // one receive.
            buffer = new byte[65535];
            // Receive-all is Windows only. Elsewhere a raw TCP socket receives every TCP datagram
            // sent to the address, IP header included.
            bool rcvAll = Environment.OSVersion.Platform == PlatformID.Win32NT;
            sock = new Socket(AddressFamily.InterNetwork, SocketType.Raw, rcvAll ? ProtocolType.IP : ProtocolType.Tcp);
            sock.Bind(new IPEndPoint(IP, 0));
            // An input value of 1 turns on receive-all, so the socket sees every IPv4 datagram at
            // the interface.
            if (rcvAll) sock.IOControl(SIO_RCVALL, BitConverter.GetBytes(1), null);
            sock.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, new AsyncCallback(OnReceive), null);
            // Start returns only after OnReceive has set the event, which happens when the first
            // datagram arrives.
            mreRec.WaitOne();
            return true;
        }

        public void Stop()
        {
            _running = false;
            try
            {
                // A raw socket has no connection, so Shutdown can throw; Close must run all the same.
                try { sock.Shutdown(SocketShutdown.Both); } catch (SocketException) { }
                sock.Close();
                sock = null;
                mreRec.Reset();
            }
            catch { }
        }

        protected void OnPacketReceived(Packet packet)
        {

            if ( PacketReceived != null )
                PacketReceived(packet);
        }

        void OnReceive(IAsyncResult ar)
        {
            // Closing the socket still fires this callback, so these checks stop it before
            // EndReceive runs on a closed socket. Stop can close and clear sock on another thread
            // while this runs, so the callback keeps its own reference and ends once it is closed.
            Socket s = sock;
            if (!_running) return;
            if (s == null) return;
            if (s.Handle == IntPtr.Zero) return;

            mreRec.Set();
            int rcv;
            try { rcv = s.EndReceive(ar); } catch (ObjectDisposedException) { return; }
            // The datagram is copied out because the next BeginReceive reuses the shared buffer.
            byte[] data = new byte[rcv];
            Array.Copy(buffer, 0, data, 0, rcv);

            Packet packet = new Packet(data);
            OnPacketReceived(packet);
            packet = null;

            try { s.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, new AsyncCallback(OnReceive), null); }
            catch (ObjectDisposedException) { return; }
            mreRec.WaitOne();
        }
    }
}
