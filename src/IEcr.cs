/*
 * Defines the operations the static VirtualPos facade forwards to: initialization, sale, echo and
 * sale cancellation.
 */
namespace Galleza.Ecr.Bridge
{
    internal interface IEcr
    {
        void InitializePos(string hostIp, int port, int logLevel);
        PosDto.SaleResponse PosSale(PosDto.SaleRequest saleRequest);
        PosDto.EchoResponse PosEcho(PosDto.EchoRequest echoRequest);
        Constants.PosResponseCode PosCancelSale();
    }
}
