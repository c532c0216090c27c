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

        private static readonly string TRANS_CANCEL_MSG = "ECR0101Q/01";
        private static bool _terminalBusy = false;
        public PosDto.SaleResponse PosSale(PosDto.SaleRequest saleRequest)
        {
            Log.Logger.Info($"REQUEST->{saleRequest.GetType().GetFields().Aggregate("", (current, prop) => current + $"{prop.Name}:{prop.GetValue(saleRequest)}|")}");
            PosDto.SaleResponse _iSaleResponse = new PosDto.SaleResponse();

            nint pvStruct = Marshal.AllocHGlobal(Marshal.SizeOf(saleRequest.GetType()));
            nint sRes = Marshal.AllocHGlobal(Marshal.SizeOf(_iSaleResponse.GetType()));

            if (!_terminalBusy)
            {
                try
                {
                    Marshal.StructureToPtr(saleRequest, pvStruct, false);
                    Marshal.StructureToPtr(_iSaleResponse, sRes, false);

                    _terminalBusy = true;
                    if (EcrMethods._Sale(pvStruct, sRes))
                    {
                        _iSaleResponse = (PosDto.SaleResponse)Marshal.PtrToStructure(sRes, _iSaleResponse.GetType());
                    }
                    else
                        _iSaleResponse.status = $"{(ushort)Constants.PosStatusCode.UnableToConnect}";
                }
                finally
                {
                    _terminalBusy = false;
                    Marshal.FreeHGlobal(pvStruct);
                    Marshal.FreeHGlobal(sRes);
                }
            }
            else
            {
                _iSaleResponse.status = $"{(ushort)Constants.PosStatusCode.PosBusy}";
            }
            Log.Logger.Info($"RESPONSE->{_iSaleResponse.GetType().GetFields().Aggregate("", (current, prop) => current + $"{prop.Name}:{(prop.Name == nameof(_iSaleResponse.PAN) ? _iSaleResponse.PAN?[^Math.Min(4, _iSaleResponse.PAN.Length)..].PadLeft(_iSaleResponse.PAN.Length, '*') : prop.GetValue(_iSaleResponse))}|")}");
            return _iSaleResponse;

        }

        public PosDto.EchoResponse PosEcho(PosDto.EchoRequest echoRequest)
        {
            Log.Logger.Info($"REQUEST->{echoRequest.GetType().GetFields().Aggregate("", (current, prop) => current + $"{prop.Name}:{prop.GetValue(echoRequest)}|")}");
            PosDto.EchoResponse _iEchoResponse = new PosDto.EchoResponse();

            nint pvStruct = Marshal.AllocHGlobal(Marshal.SizeOf(echoRequest.GetType()));
            nint sRes = Marshal.AllocHGlobal(Marshal.SizeOf(_iEchoResponse.GetType()));
            if (!_terminalBusy)
            {
                try
                {

                    Marshal.StructureToPtr(echoRequest, pvStruct, false);
                    Marshal.StructureToPtr(_iEchoResponse, sRes, false);

                    if (EcrMethods._Echo(pvStruct, sRes))
                    {
                        _iEchoResponse = (PosDto.EchoResponse)Marshal.PtrToStructure(sRes, _iEchoResponse.GetType());
                    }
                    else
                        _iEchoResponse.status = $"{(ushort)Constants.PosStatusCode.UnableToConnect}";
                }
                finally
                {
                    _terminalBusy = false;
                    Marshal.FreeHGlobal(pvStruct);
                    Marshal.FreeHGlobal(sRes);
                }
            }
            else
            {
                _iEchoResponse.status = $"{(ushort)Constants.PosStatusCode.PosBusy}";
            }
            Log.Logger.Info($"RESPONSE->{_iEchoResponse.GetType().GetFields().Aggregate("", (current, prop) => current + $"{prop.Name}:{prop.GetValue(_iEchoResponse)}|")}");
            return _iEchoResponse;

        }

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
                        Int16 responseCode = Convert.ToInt16(parts[1]);
                        return (Constants.PosResponseCode)Enum.Parse(typeof(Constants.PosResponseCode), responseCode.ToString());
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
