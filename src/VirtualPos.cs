/*
 * Exposes the POS operations through one static Ecr instance and initializes it lazily on the
 * first sale or echo. Cancellation goes straight to the TCP path without that check.
 */
using System;

namespace Galleza.Ecr.Bridge
{
    public static class VirtualPos
    {
        private static readonly IEcr EcrApi = new Ecr();
        /// <summary>
        /// Volatile so other threads see the flag after it changes; it stays false after a failed
        /// init, so the next call retries.
        /// </summary>
        private static volatile bool _isInitialized = false;

        public static bool InitPos()
        {
            try
            {
                Log.Logger.Info($"Calling Init on VirtualPos with Host: {PrjSettings.PosIp} port :{PrjSettings.PosPort} logLevel: {PrjSettings.LogLevel}");
                EcrApi.InitializePos(PrjSettings.PosIp, PrjSettings.PosPort, PrjSettings.LogLevel);
                _isInitialized = true;
            }
            catch (Exception ex)
            {
                _isInitialized = false;
                // Rethrows after resetting the flag, so callers of PayTicket or PosEcho receive
                // the initialization exception.
                throw ex;
            }
            return _isInitialized;
        }

        public static PosDto.SaleResponse PayTicket(PosDto.SaleRequest saleRequest)
        {
            if (!_isInitialized)
                InitPos();
            return EcrApi.PosSale(saleRequest);
        }

        public static PosDto.EchoResponse PosEcho(PosDto.EchoRequest echoRequest)
        {
            if (!_isInitialized)
                InitPos();
            return EcrApi.PosEcho(echoRequest);
        }

        public static Constants.PosResponseCode CancelTransaction() => EcrApi.PosCancelSale();

       
    }
}
