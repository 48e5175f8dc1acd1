/*
 * Wraps one UDP socket, IPv4 or IPv6, with direct and callback-based sending and receiving. The
 * constructor creates the socket and tunes its buffers, logging what it ends up with. Asynchronous
 * sends and receives pass their args object as the async state, and the completion routes results
 * to that object's delegates, normally success or failure followed by complete. Close sets a flag
 * under a lock before closing the socket, so completions that arrive afterward report failure
 * instead of ending the operation.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace VALMEBEX
{
    public class UdpSocket
    {
        /// <summary>
        /// Written only inside Close, under _IsClosedLock.
        /// </summary>
        private bool _IsClosed = false;
        private Object _IsClosedLock = new Object();
        private bool _IPv6;

        /// <summary>
        /// Shared by every send and receive; its address family is fixed at construction.
        /// </summary>
        private Socket Socket;
        /// <summary>
        /// One buffer serves all receives; the callback copies each datagram out of it before
        /// raising success. At 64 KB it holds the largest UDP payload.
        /// </summary>
        private byte[] ReceiveBuffer;

        public UdpSocket(bool ipv6)
        {
            _IPv6 = ipv6;
            // The family chosen here is what ReceiveAsync and its callback check to build a
            // matching wildcard endpoint.
            Socket = new Socket((IPv6 == true ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork), SocketType.Dgram, ProtocolType.Udp);
            ReceiveBuffer = new byte[65536];
            MaxQueuedPackets = -1;

            // On Windows, disable a specific behavior that causes the socket to error on send.
            // On Unix, this will throw because there is no such thing.
            try 
            {
                byte[] io_in = new byte[1] { 0 };
                byte[] io_out = new byte[1] { 0 };
                // Any exception from this call, for example on a platform without the control
                // code, is swallowed so construction continues.
                Socket.IOControl(-1744830452, io_in, io_out);
            }
            catch
            {
            }

            // Try to set the socket's UDP receive buffer size. Start with 64 KB. Then just walk it down.
            if (SetReceiveBufferSize(65536) == false && SetReceiveBufferSize(32768) == false && SetReceiveBufferSize(16384) == false && SetReceiveBufferSize(8192) == false)
            {
                // Reached only when all four sizes were refused, because && stops at the first
                // size the socket accepts: if 64 KB fails and 32 KB succeeds, 16 KB and 8 KB are
                // never tried.
                Log.Debug("Could not set socket receive buffer size.");
            }
            // Logs the size the socket reports after the attempts, which can differ from the size
            // requested.
            Log.Debug(string.Format("Socket receive buffer size is {0}.", Socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer)));

            // Try to set the socket's UDP send buffer size. Start with 64 KB. Then just walk it down.
            if (SetSendBufferSize(65536) == false && SetSendBufferSize(32768) == false && SetSendBufferSize(16384) == false && SetSendBufferSize(8192) == false)
            {
                Log.Debug("Could not set socket send buffer size.");
            }
            Log.Debug(string.Format("Socket send buffer size is {0}.", Socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer)));
        }

        /// <summary>
        /// Reads the flag under the same lock Close uses to set it.
        /// </summary>
        public bool IsClosed
        {
            get
            {
                lock (_IsClosedLock)
                {
                    return (_IsClosed);
                }
            }
        }

        public int MaxQueuedPackets { get; set; }

        public bool IPv6
        {
            get
            {
                return (_IPv6);
            }
        }

        /// <summary>
        /// Casts the socket's local endpoint, so it works only once the socket has a local address,
        /// as after Bind.
        /// </summary>
        public int LocalPort
        {
            get
            {
                return (((IPEndPoint)Socket.LocalEndPoint).Port);
            }
        }

        public string LocalIPAddress
        {
            get
            {
                return (((IPEndPoint)Socket.LocalEndPoint).Address.ToString());
            }
        }

        /// <summary>
        /// Returns false instead of throwing so the constructor can try the next smaller size; each
        /// refusal is logged.
        /// </summary>
        private bool SetReceiveBufferSize(int size)
        {
            try
            {
                Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, size);
                return (true);
            }
            catch
            {
                Log.Debug("Could not set socket receive buffer size to " + size + ".");
                return (false);
            }
        }

        /// <summary>
        /// Same pattern as SetReceiveBufferSize, for the send buffer.
        /// </summary>
        private bool SetSendBufferSize(int size)
        {
            try
            {
                Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, size);
                return (true);
            }
            catch
            {
                Log.Debug("Could not set socket send buffer size to " + size + ".");
                return (false);
            }
        }

        /// <summary>
        /// Address-in-use is reported through addressInUse rather than thrown, so a caller can try
        /// another port. Any other socket error propagates, and so does a FormatException from
        /// parsing ipAddress, since only SocketException is caught.
        /// </summary>
        public void Bind(string ipAddress, int port, out bool addressInUse)
        {
            addressInUse = false;
            try
            {
                Socket.Bind(new IPEndPoint(IPAddress.Parse(ipAddress), port));
            }
            catch (SocketException e)
            {
                if (e.SocketErrorCode == SocketError.AddressAlreadyInUse)
                {
                    addressInUse = true;
                }
                else
                {
                    throw (e);
                }
            }
        }

        /// <summary>
        /// Returns the number of bytes sent. A WouldBlock error returns 0 instead of throwing, and
        /// every other socket error is rethrown.
        /// </summary>
        public int Send(byte[] buffer, string ipAddress, int port)
        {
            try
            {
                return (Socket.SendTo(buffer, new IPEndPoint(IPAddress.Parse(ipAddress), port)));
            }
            catch (SocketException e)
            {
                if (e.SocketErrorCode == SocketError.WouldBlock)
                {
                    return (0);
                }
                throw;
            }
        }

        public void SendAsync(UdpSendArgs sendArgs)
        {
            // The args object travels as the async state so SendAsyncCallback can route results to
            // its delegates; an exception while starting the send reaches the caller directly.
            Socket.BeginSendTo(sendArgs.Buffer, 0, sendArgs.Buffer.Length, SocketFlags.None, new IPEndPoint(IPAddress.Parse(sendArgs.IPAddress), sendArgs.Port), new AsyncCallback(SendAsyncCallback), sendArgs);
        }

        private void SendAsyncCallback(IAsyncResult result)
        {
            UdpSendArgs sendArgs = (UdpSendArgs)result.AsyncState;

            // After Close, EndSendTo is skipped and the send is reported as failed, then
            // completed.
            if (_IsClosed == true)
            {
                RaiseSendFailure(sendArgs, new Exception("Could not send. Socket is closed."));
                RaiseSendComplete(sendArgs);
                return;
            }

            try
            {
                // If the success or complete delegate throws, control lands in the catch below, so
                // failure and complete are raised after it.
                Socket.EndSendTo(result);

                RaiseSendSuccess(sendArgs);
                RaiseSendComplete(sendArgs);
            }
            catch (Exception e)
            {
                RaiseSendFailure(sendArgs, new Exception(string.Format("Could not send. {0}", e.Message), e));
                RaiseSendComplete(sendArgs);
            }
        }

        /// <summary>
        /// Starts the private overload at attempt 1 of its retry count.
        /// </summary>
        public bool ReceiveAsync(UdpReceiveArgs receiveArgs, out UdpReceiveSuccessArgs receiveSuccessArgs, out UdpReceiveFailureArgs receiveFailureArgs, out UdpReceiveCompleteArgs receiveCompleteArgs)
        {
            return (ReceiveAsync(1, receiveArgs, out receiveSuccessArgs, out receiveFailureArgs, out receiveCompleteArgs));
        }

        /// <summary>
        /// Starts one BeginReceiveFrom and returns false with all three out values null, because
        /// results arrive later through the args delegates. A ConnectionReset while starting is
        /// retried by recursion: count runs from 1 to 11, so the eleventh consecutive reset is
        /// rethrown. Any other socket error propagates at once.
        /// </summary>
        private bool ReceiveAsync(int count, UdpReceiveArgs receiveArgs, out UdpReceiveSuccessArgs receiveSuccessArgs, out UdpReceiveFailureArgs receiveFailureArgs, out UdpReceiveCompleteArgs receiveCompleteArgs)
        {
            try
            {
                // The wildcard endpoint must match the socket's family: an IPv4 socket gets
                // IPAddress.Any, any other family gets IPv6Any.
                EndPoint client = (Socket.AddressFamily == AddressFamily.InterNetwork ? (EndPoint)new IPEndPoint(IPAddress.Any, 0) : (EndPoint)new IPEndPoint(IPAddress.IPv6Any, 0));
                Socket.BeginReceiveFrom(ReceiveBuffer, 0, ReceiveBuffer.Length, SocketFlags.None, ref client, new AsyncCallback(ReceiveAsyncCallback), receiveArgs);

                // There was no error and it's asynchronous so return the values in a way that says don't force the receive.
                receiveSuccessArgs = null;
                receiveFailureArgs = null;
                receiveCompleteArgs = null;
                return (false);
            }
            catch (SocketException e)
            {
                if (e.SocketErrorCode == SocketError.ConnectionReset)
                {
                    if (count > 10)
                    {
                        throw;
                    }

                    return (ReceiveAsync(count + 1, receiveArgs, out receiveSuccessArgs, out receiveFailureArgs, out receiveCompleteArgs));
                }
                else
                {
                    throw;
                }
            }
        }

        private void ReceiveAsyncCallback(IAsyncResult result)
        {
            UdpReceiveArgs receiveArgs = (UdpReceiveArgs)result.AsyncState;

            // As with sends, a receive that completes after Close raises failure and complete
            // without calling EndReceiveFrom.
            if (_IsClosed == true)
            {
                RaiseReceiveFailure(receiveArgs, new Exception("Could not receive. Socket is closed."));
                RaiseReceiveComplete(receiveArgs);
                return;
            }

            try
            {
                EndPoint client = (Socket.AddressFamily == AddressFamily.InterNetwork ? (EndPoint)new IPEndPoint(IPAddress.Any, 0) : (EndPoint)new IPEndPoint(IPAddress.IPv6Any, 0));

                // EndReceiveFrom fills client with the sender's endpoint and returns the datagram
                // length.
                int byteCount = Socket.EndReceiveFrom(result, ref client);
                // Only the received bytes go into a fresh array, because the next receive reuses
                // ReceiveBuffer; a 12-byte datagram gives a buffer of length 12.
                byte[] buffer = new byte[byteCount];
                Array.Copy(ReceiveBuffer, 0, buffer, 0, byteCount);

                IPEndPoint clientIPEndPoint = (IPEndPoint)client;
                RaiseReceiveSuccess(receiveArgs, buffer, clientIPEndPoint.Address.ToString(), clientIPEndPoint.Port);
                RaiseReceiveComplete(receiveArgs);
            }
            catch (Exception e)
            {
                RaiseReceiveFailure(receiveArgs, new Exception(string.Format("Could not receive. {0}", e.Message), e));
                RaiseReceiveComplete(receiveArgs);
            }
        }

        /// <summary>
        /// Only the first call sets the flag and closes the socket; later calls return from inside
        /// the lock. The flag is already true when the socket closes, so pending completions see
        /// it.
        /// </summary>
        public void Close()
        {
            lock (_IsClosedLock)
            {
                if (_IsClosed == true)
                {
                    return;
                }

                _IsClosed = true;
            }

            Socket.Close();
        }

        /// <summary>
        /// Each Raise helper does nothing when its delegate is null; otherwise it builds a new
        /// event object carrying the args' dynamic properties, state and addressing, with this
        /// socket attached.
        /// </summary>
        private void RaiseSendSuccess(UdpSendArgs sendArgs)
        {
            if (sendArgs.OnSuccess != null)
            {
                sendArgs.OnSuccess(new UdpSendSuccessArgs()
                {
                    DynamicProperties = sendArgs.DynamicProperties,
                    Socket = this,
                    Buffer = sendArgs.Buffer,
                    IPAddress = sendArgs.IPAddress,
                    Port = sendArgs.Port,
                    State = sendArgs.State,
                });
            }
        }

        private void RaiseSendFailure(UdpSendArgs sendArgs, Exception exception)
        {
            if (sendArgs.OnFailure != null)
            {
                sendArgs.OnFailure(new UdpSendFailureArgs()
                {
                    DynamicProperties = sendArgs.DynamicProperties,
                    Socket = this,
                    Buffer = sendArgs.Buffer,
                    IPAddress = sendArgs.IPAddress,
                    Port = sendArgs.Port,
                    State = sendArgs.State,
                    Exception = exception,
                });
            }
        }

        private void RaiseSendComplete(UdpSendArgs sendArgs)
        {
            if (sendArgs.OnComplete != null)
            {
                sendArgs.OnComplete(new UdpSendCompleteArgs()
                {
                    DynamicProperties = sendArgs.DynamicProperties,
                    Socket = this,
                    Buffer = sendArgs.Buffer,
                    IPAddress = sendArgs.IPAddress,
                    Port = sendArgs.Port,
                    State = sendArgs.State,
                });
            }
        }

        /// <summary>
        /// Buffer is the per-datagram copy, and the remote address and port come from the endpoint
        /// filled in by EndReceiveFrom.
        /// </summary>
        private void RaiseReceiveSuccess(UdpReceiveArgs receiveArgs, byte[] buffer, string remoteIPAddress, int remotePort)
        {
            if (receiveArgs.OnSuccess != null)
            {
                receiveArgs.OnSuccess(new UdpReceiveSuccessArgs()
                {
                    DynamicProperties = receiveArgs.DynamicProperties,
                    Socket = this,
                    State = receiveArgs.State,
                    Buffer = buffer,
                    RemoteIPAddress = remoteIPAddress,
                    RemotePort = remotePort
                });
            }
        }

        /// <summary>
        /// Failure args carry no buffer or remote endpoint, only the wrapped exception.
        /// </summary>
        private void RaiseReceiveFailure(UdpReceiveArgs receiveArgs, Exception exception)
        {
            if (receiveArgs.OnFailure != null)
            {
                receiveArgs.OnFailure(new UdpReceiveFailureArgs()
                {
                    DynamicProperties = receiveArgs.DynamicProperties,
                    Socket = this,
                    State = receiveArgs.State,
                    Exception = exception
                });
            }
        }

        /// <summary>
        /// Raised last on every path through ReceiveAsyncCallback.
        /// </summary>
        private void RaiseReceiveComplete(UdpReceiveArgs receiveArgs)
        {
            if (receiveArgs.OnComplete != null)
            {
                receiveArgs.OnComplete(new UdpReceiveCompleteArgs()
                {
                    DynamicProperties = receiveArgs.DynamicProperties,
                    Socket = this,
                    State = receiveArgs.State
                });
            }
        }
    }
}
