/*
 * Runs POS operations through a native library and a TCP channel. Sale and echo requests are
 * copied into unmanaged buffers, passed to the native entry points and read back into managed
 * structs. A native failure or the busy flag yields a status code instead. Cancel sends a fixed
 * message over TCP to the event port and turns the reply into a response code.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Galleza.Ecr.Bridge
{
    internal class Ecr : IEcr
    {
        public void InitializePos(string hostIp, int port, int logLevel)
        {
            Log.Logger.Info($"Calling Init on Ecr Instance {GetHashCode()} with Host: {hostIp} port :{port} logLevel: {logLevel}");
            EcrMethods._InitPos(ref hostIp, port, logLevel);
        }

        /// <summary>
        /// Sent as-is to the event port, where TcpComm adds the two-byte length prefix.
        /// </summary>
        private static readonly string TRANS_CANCEL_MSG = "ECR0101Q/01";
        /// <summary>
        /// Static, so it is shared by all instances; while it is set, sale and echo return the
        /// PosBusy status (303) without calling the native library.
        /// </summary>
        private static bool _terminalBusy = false;
        public PosDto.SaleResponse PosSale(PosDto.SaleRequest saleRequest)
        {
            Log.Logger.Info($"REQUEST->{saleRequest.GetType().GetFields().Aggregate("", (current, prop) => current + $"{prop.Name}:{prop.GetValue(saleRequest)}|")}");
            PosDto.SaleResponse saleResponse = new PosDto.SaleResponse();

            // Sized from the marshaled struct layouts; the native call reads the request from one
            // buffer and writes the response into the other.
            nint requestPtr = Marshal.AllocHGlobal(Marshal.SizeOf(saleRequest.GetType()));
            nint responsePtr = Marshal.AllocHGlobal(Marshal.SizeOf(saleResponse.GetType()));

            if (!_terminalBusy)
            {
                try
                {
                    Marshal.StructureToPtr(saleRequest, requestPtr, false);
                    Marshal.StructureToPtr(saleResponse, responsePtr, false);

                    _terminalBusy = true;
                    // A false return leaves the buffer unread and reports UnableToConnect (302) as
                    // the status text.
                    if (EcrMethods._Sale(requestPtr, responsePtr))
                    {
                        saleResponse = (PosDto.SaleResponse)Marshal.PtrToStructure(responsePtr, saleResponse.GetType());
                    }
                    else
                        saleResponse.status = $"{(ushort)Constants.PosStatusCode.UnableToConnect}";
                }
                finally
                {
                    // Cleared in finally, so an exception from marshaling or the native call still
                    // releases the flag for the next request.
                    _terminalBusy = false;
                    Marshal.FreeHGlobal(requestPtr);
                    Marshal.FreeHGlobal(responsePtr);
                }
            }
            else
            {
                saleResponse.status = $"{(ushort)Constants.PosStatusCode.PosBusy}";
            }
            // Masks the PAN to its last four characters, so a 16-digit card prints as twelve
            // asterisks followed by four digits; a PAN of four characters or fewer is shown in
            // full.
            Log.Logger.Info($"RESPONSE->{saleResponse.GetType().GetFields().Aggregate("", (current, prop) => current + $"{prop.Name}:{(prop.Name == nameof(saleResponse.PAN) ? saleResponse.PAN?[^Math.Min(4, saleResponse.PAN.Length)..].PadLeft(saleResponse.PAN.Length, '*') : prop.GetValue(saleResponse))}|")}");
            return saleResponse;

        }

        /// <summary>
        /// Mirrors PosSale for the echo structs, with the same failure and busy status codes and no
        /// masking in the log.
        /// </summary>
        public PosDto.EchoResponse PosEcho(PosDto.EchoRequest echoRequest)
        {
            Log.Logger.Info($"REQUEST->{echoRequest.GetType().GetFields().Aggregate("", (current, prop) => current + $"{prop.Name}:{prop.GetValue(echoRequest)}|")}");
            PosDto.EchoResponse echoResponse = new PosDto.EchoResponse();

            nint requestPtr = Marshal.AllocHGlobal(Marshal.SizeOf(echoRequest.GetType()));
            nint responsePtr = Marshal.AllocHGlobal(Marshal.SizeOf(echoResponse.GetType()));
            if (!_terminalBusy)
            {
                try
                {

                    Marshal.StructureToPtr(echoRequest, requestPtr, false);
                    Marshal.StructureToPtr(echoResponse, responsePtr, false);

                    if (EcrMethods._Echo(requestPtr, responsePtr))
                    {
                        echoResponse = (PosDto.EchoResponse)Marshal.PtrToStructure(responsePtr, echoResponse.GetType());
                    }
                    else
                        echoResponse.status = $"{(ushort)Constants.PosStatusCode.UnableToConnect}";
                }
                finally
                {
                    _terminalBusy = false;
                    Marshal.FreeHGlobal(requestPtr);
                    Marshal.FreeHGlobal(responsePtr);
                }
            }
            else
            {
                echoResponse.status = $"{(ushort)Constants.PosStatusCode.PosBusy}";
            }
            Log.Logger.Info($"RESPONSE->{echoResponse.GetType().GetFields().Aggregate("", (current, prop) => current + $"{prop.Name}:{prop.GetValue(echoResponse)}|")}");
            return echoResponse;

        }

        /// <summary>
        /// Returns Internalerror for an empty reply, a reply without '/', an unparsable code or any
        /// exception from the send.
        /// </summary>
        public Constants.PosResponseCode PosCancelSale()
        {
            
            try
            {
                string response = TcpComm.Send(TRANS_CANCEL_MSG, PrjSettings.PosIp, PrjSettings.PosEventPort);
                if (response.Length > 0)
                {
                    string[] parts = response.Split('/');
                    if (parts.Length > 1)
                    {
                        // Parses the segment after the first slash, so a reply ending in "/33"
                        // gives TransactionDeclined; numbers outside the enum are cast unchanged.
                        Int16 responseCode = Convert.ToInt16(parts[1]);
                        return (Constants.PosResponseCode)responseCode;
                    }
                    return Constants.PosResponseCode.Internalerror;
                }                   
                else
                    return Constants.PosResponseCode.Internalerror;
            }
            catch (Exception ex)
            {
                return Constants.PosResponseCode.Internalerror;
            }
        }
    }
}
