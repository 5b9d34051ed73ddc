using System.IO;
using System.Net;
using System.Net.Sockets;

namespace mysocket
{
    /// <summary>
    /// Socket class for use from Asp pages
    /// </summary>
    public class aspsock
    {
        /// <summary>
        /// Null until createtcpsocket runs; connectsocket, send and receive then throw instead of
        /// returning false.
        /// </summary>
        private Socket socket;

        public string receivemessage
        {
            get { return _receivemessage; }
        }

        /// <summary>
        /// Starts empty and is replaced on each receive call, not kept between calls.
        /// </summary>
        private string _receivemessage = "";

        public aspsock()
        {

        }
        /// <summary>
        /// Asp Class_Initial() class initialization method
        /// </summary>
        /// <returns>true or false</returns>
        public bool Class_Initial()
        {
            // Always true, there is nothing to set up.
            return true;
        }
        /// <summary>
        /// creation TCP socket
        /// </summary>
        /// <returns>true or false</returns>
        public bool createtcpsocket()
        {
            //TCP socket
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            return true;
        }

        /// <summary>
        /// Connects the socket to the server
        /// </summary>
        /// <param name="midkeyServer">server ip</param>
        /// <param name="midkeyPort">server port</param>
        /// <returns>true or false</returns>
        public bool connectsocket(string midkeyServer, int midkeyPort)
        {
            //Server IP address
            IPAddress ipAddress = IPAddress.Parse(midkeyServer);

            //Server end point
            IPEndPoint ipEndPoint = new IPEndPoint(ipAddress, midkeyPort);

            //connect the socket to the server
            socket.Connect(ipEndPoint);
            // Returns true or throws; IPAddress.Parse rejects host names and Connect throws
            // SocketException on failure.
            return true;
        }
        /// <summary>
        /// Sends data to the server
        /// </summary>
        /// <param name="strContent">the data to send</param>
        /// <returns>true or false</returns>
        public bool send(string strContent)
        {
            //convert strContent to a byte array
            byte[] arrClientSendMsg = System.Text.Encoding.ASCII.GetBytes(strContent);

            //send the byte array
            socket.Send(arrClientSendMsg, arrClientSendMsg.Length, SocketFlags.None);
            // Send blocks until all bytes are handed to the socket; characters outside ASCII are
            // sent as '?'.
            return true;
        }
        /// <summary>
        /// Receives data from the server
        /// </summary>
        /// <returns>true or false</returns>
        public bool receive()
        {
            //clear the whole received message
            _receivemessage = "";

            // Each read is decoded on its own, so ASCII text needs no care at buffer edges; bytes
            // above 127 become '?'.
            byte[] arrServerRecMsg = new byte[1024];

            int recbytes = 0;
            // Keeps reading while more of the reply arrives within 100 ms of the last read, so a
            // reply split across segments arrives whole and an exact multiple of 1024 does not
            // block; the reply ends there, or when the server closes.
            do
            {
                //read at most the buffer length into the buffer
                recbytes = socket.Receive(arrServerRecMsg, arrServerRecMsg.Length, SocketFlags.None);

                //append the received buffer to the end of receivemessage
                _receivemessage = _receivemessage + System.Text.Encoding.ASCII.GetString(arrServerRecMsg, 0, recbytes);

                //if more data arrives, keep receiving (the receive buffer is 1024)
            } while (recbytes > 0 && socket.Poll(100000, SelectMode.SelectRead));

            //success receive
            return true;
        }
        /// <summary>
        /// method to disconnect
        /// </summary>
        /// <returns>true or false</returns>
        public bool class_teminial()
        {
            //close the connection to the server
            try
            {
                // Throws NullReferenceException if createtcpsocket was never called, which the
                // catch turns into false.
                socket.Close();
            }
            catch
            {
                return false;
            }

            return true;
        }
    }
}
