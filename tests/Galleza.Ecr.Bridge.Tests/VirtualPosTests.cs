/*
 * Runs the bridge against a Python terminal stub and against small in-process TCP listeners. Tests
 * run one at a time because they share the settings ports, the session number and the log file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Galleza.Ecr.Bridge.Tests
{
    public class VirtualPosTests
    {
        /// <summary>stubs/pos_terminal.py on the settings' ports, with a card wait of 3 seconds</summary>
        private sealed class Terminal : IDisposable
        {
            /// <summary>
            /// The stub gets the port from the settings, the event port and a card wait of 3
            /// seconds.
            /// </summary>
            private readonly Process _process = Process.Start(new ProcessStartInfo("python3",
                $"pos_terminal.py {PrjSettings.PosPort} {PrjSettings.PosEventPort} 3")
            { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true });

            /// <summary>
            /// Blocks until the stub writes its first line, so no request is sent before then.
            /// </summary>
            public Terminal() => _process.StandardOutput.ReadLine();

            public void Dispose()
            {
                // Waiting for exit after the kill keeps the stub from outliving the test.
                _process.Kill();
                _process.WaitForExit();
            }
        }

        [Fact]
        public void SaleIsApprovedOrUnableToConnect()
        {
            var request = new PosDto.SaleRequest(new Amount(12.5m), "1", "7");
            using (new Terminal())
            {
                var response = VirtualPos.PayTicket(request);
                // 12.5 goes out and comes back as "1250", and the request's session number is
                // echoed in the response.
                Assert.Equal(("0", request.sessionNo, "1250", "1250"), (response.status, response.sessionNo, response.amount, response.amountFinal));
                var logged = File.ReadLines(Path.Combine(AppContext.BaseDirectory, "net_BridgeLog.txt")).Last(line => line.Contains("RESPONSE->"));
                // The log line masks the PAN to its last four digits and never holds the full
                // number.
                Assert.Contains("|PAN:************0010|", logged);
                Assert.DoesNotContain(response.PAN, logged);
            }
            // Once the stub has stopped, an unparsable amount still exits with 1 without any
            // network call. A real sale then gets status "302".
            Assert.Equal(1, Example.Program.Main(new[] { "sale", "abc" }));
            Assert.Equal("302", VirtualPos.PayTicket(new PosDto.SaleRequest(new Amount(1), "1", "7")).status);
        }

        [Fact]
        public void EchoReturnsTheTextSent()
        {
            using (new Terminal())
            {
                var response = VirtualPos.PosEcho(new PosDto.EchoRequest("hello/terminal"));
                Assert.Equal(("0", "hello/terminal"), (response.status, response.echoText));
            }
        }

        [Fact]
        public async Task CancelDeclinesTheRunningSale()
        {
            using (new Terminal())
            {
                // The sale runs on another task while the stub waits 3 seconds for a card.
                var sale = Task.Run(() => VirtualPos.PayTicket(new PosDto.SaleRequest(new Amount(3), "1", "7")));
                var code = Constants.PosResponseCode.Event_not_handled;
                // Cancel is retried every 50 ms, up to 50 times, while the answer is
                // Event_not_handled and the sale has not finished.
                for (int i = 0; i < 50 && code == Constants.PosResponseCode.Event_not_handled && !sale.IsCompleted; i++, Thread.Sleep(50))
                    code = VirtualPos.CancelTransaction();
                Assert.Equal(Constants.PosResponseCode.Success, code);
                // The cancelled sale ends with status "33". A second cancel finds no sale, and
                // with no stub running, cancel gives Internalerror.
                Assert.Equal("33", (await sale).status);
                Assert.Equal(Constants.PosResponseCode.Event_not_handled, VirtualPos.CancelTransaction());
            }
            Assert.Equal(Constants.PosResponseCode.Internalerror, VirtualPos.CancelTransaction());
        }

        [Fact]
        public async Task TcpCommSendReachesTheHostItIsGiven()
        {
            var listener = new TcpListener(IPAddress.Parse("127.0.0.2"), 0);
            listener.Start();
            var echo = Task.Run(() =>
            {
                using var client = listener.AcceptTcpClient();
                var buffer = new byte[64];
                // Writes back exactly the bytes read.
                client.GetStream().Write(buffer, 0, client.GetStream().Read(buffer));
            });
            Assert.Equal("ECR0101Q/01", TcpComm.Send("ECR0101Q/01", "127.0.0.2", ((IPEndPoint)listener.LocalEndpoint).Port));
            await echo;
            listener.Stop();
        }

        [Fact]
        public async Task TcpCommReadsALongReplyThatComesInPieces()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The reply is 200 characters long, 9 plus 191.
            var reply = "ECR0101R/" + new string('0', 191);
            var terminal = Task.Run(() =>
            {
                using var client = listener.AcceptTcpClient();
                // The 13 bytes are a two-byte length prefix plus the 11 characters "ECR0101Q/01".
                client.GetStream().ReadExactly(new byte[13]);
                // The prefix 0, 200 encodes a length of 0*256+200 = 200.
                var data = new byte[] { 0, 200 }.Concat(Encoding.ASCII.GetBytes(reply)).ToArray();
                // The frame arrives as one byte, then 99 bytes, then the rest, with pauses between
                // them. Send must keep reading until all 200 bytes arrive, and it returns them
                // without the prefix.
                foreach (var piece in new[] { data[..1], data[1..100], data[100..] })
                {
                    client.GetStream().Write(piece);
                    Thread.Sleep(100);
                }
            });
            Assert.Equal(reply, TcpComm.Send("ECR0101Q/01", "127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port));
            await terminal;
            listener.Stop();
        }
    }
}
