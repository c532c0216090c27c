using System;
using System.Net.Sockets;
using System.Text;

namespace Galleza.Ecr.Bridge
{
    public static class TcpComm
    {
        private static int _recBufferSize = 128;

        /// <summary>
        /// Opens a new connection per call. Returns an empty string if the connect does not finish
        /// within 3 seconds or the stream cannot be written or read. Other failures throw.
        /// </summary>
        public static string Send(string message, string host, int port, bool includeLenPerfix = true)
        {
            // ASCII: characters outside it are sent as '?'.
            var data = Encoding.ASCII.GetBytes(message);
            byte[] dataToSend = null;
            byte[] receiveBuffer = new byte[_recBufferSize];

            if (includeLenPerfix)
            {
                // The prefix is two bytes, big-endian, so an 11-byte message is sent as 0x00 0x0B
                // followed by the text.
                dataToSend = AddLengthPrefix(data);

            }
            else
            {
                dataToSend = data;
            }
                

            using (TcpClient client = new TcpClient())
            {

                if(client.ConnectAsync(host, port).Wait(3000))
                {

                    NetworkStream stream = client.GetStream();
                    if (stream.CanWrite)
                    {
                        stream.Write(dataToSend, 0, dataToSend.Length);
                        if (stream.CanRead)
                        {
                            byte[] lenByte = new byte[2];
                            // The reply carries the same two-byte big-endian length. ReadExactly
                            // throws if the connection closes before all bytes arrive.
                            stream.ReadExactly(lenByte, 0, 2);

                            //Parse message lenght
                            int dataLen = GetInt(lenByte, 0, 2);
                            //Read message string
                            if (dataLen > _recBufferSize) receiveBuffer = new byte[dataLen];
                            // A length word above 0x7FFF reads as negative and makes this call
                            // throw.
                            stream.ReadExactly(receiveBuffer, 0, dataLen);

                            var responseText = Encoding.ASCII.GetString(receiveBuffer, 0, dataLen);
                     
                            return responseText;
                        }
                    }
                    
                }
            }


            return string.Empty;
        }


        /// <summary>
        /// Add control info to message
        /// </summary>
        /// <param name="data"></param>
        /// <param name="prefixLength"></param>
        /// <returns></returns>
        private static byte[] AddLengthPrefix(byte[] data, int prefixLength = 2)
        {
            // Below two bytes no prefix is added and the message goes out bare.
            if (prefixLength < 2)
            {
                return data;
            }
       
            // getting the length of the message and convert it as byte 
            byte[] lengthPrefix = System.BitConverter.GetBytes(data.Length);
            // Normalises to little-endian so the resize to two bytes keeps the low-order bytes.
            if (!System.BitConverter.IsLittleEndian)
            {
                System.Array.Reverse(lengthPrefix);
            }
            // set max-size of the length-prefix
            System.Array.Resize(ref lengthPrefix, prefixLength);
            // cahnge order of the entries
            System.Array.Reverse(lengthPrefix);

            // create a new byte-array for the complete message
            byte[] dataComplete = new byte[data.Length + lengthPrefix.Length];
            // append length-prefix
            System.Array.Copy(lengthPrefix, dataComplete, prefixLength);
            // append data
            System.Array.Copy(data, 0, dataComplete, prefixLength, data.Length);

            return dataComplete;

        }


        /// <summary>
        /// Get length of data
        /// </summary>
        /// <param name="data"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        private static Int32 GetInt(byte[] data, int offset, int length)
        {

            // Anything shorter than two bytes returns -1.
            if (length < 2)
            {
                return -1;
            }
            byte[] acByte = new byte[length];
            System.Array.Copy(data, offset, acByte, 0, length);
            // The length prefix is sent in network (big-endian) byte order
            if (System.BitConverter.IsLittleEndian)
                System.Array.Reverse(acByte);

            // Reads two bytes as a signed 16-bit value, so 0x00 0x0B gives 11.
            return System.BitConverter.ToInt16(acByte, 0);

        }

    }
}
