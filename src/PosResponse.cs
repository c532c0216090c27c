/*
 * Splits a fixed-layout POS reply into header fields and a payload. FromString reads a
 * two-character size, a three-character direction indicator, and two-character protocol variant
 * and version fields, then treats the rest as payload. Any parse failure yields null instead of an
 * exception.
 */
using System;
using System.Linq;

namespace Galleza.Ecr.Bridge
{
    public class PosResponse
    {
        private const int MSG_SIZE_LEN = 2;       // {ε, 99}
        private const int DIRECT_INDIC_LEN = 3;    // Fixed, ECR
        private const int PROTO_VARI_LEN = 2;      //’01’, standard ECR-POS communication protocol
        private const int PROTO_VERSION_LEN = 2;   //’01’, the current version of protocol

        public int MessageSize { get; private set; } = 0;
        public string DirectionIndicator { get; private set; } = null;
        public string ProtocolVariant { get; private set; }
        public string ProtocolVersion { get; private set; }
        public string Payload { get; private set; } = null;

        public PosResponse() { }

        public static PosResponse FromString(string responseString)
        {
            try
            {
                int index = 0;
                // Only the size field is parsed as a number, so a non-numeric or null input throws
                // and the method returns null; "12ECR0101ABC" gives size 12, "ECR", "01", "01" and
                // payload "ABC".
                int msgSize = int.Parse(new string(responseString.Take(MSG_SIZE_LEN).ToArray()));

                index += MSG_SIZE_LEN;
                string dirIndic = new string(responseString.Skip(index).Take(DIRECT_INDIC_LEN).ToArray());

                index += DIRECT_INDIC_LEN;
                string protoVari = new string(responseString.Skip(index).Take(PROTO_VARI_LEN).ToArray());

                index += PROTO_VARI_LEN;
                string protoVers = new string(responseString.Skip(index).Take(PROTO_VERSION_LEN).ToArray());

                index += PROTO_VERSION_LEN;
                // Fields past the end of a short string come out shorter or empty rather than
                // failing.
                string payload = new string(responseString.Skip(index).Take(responseString.Length - index).ToArray());

                return new PosResponse
                {
                    MessageSize = msgSize,
                    DirectionIndicator = dirIndic,
                    ProtocolVariant = protoVari,
                    ProtocolVersion = protoVers,
                    Payload = payload
                };
            }
            catch (Exception ex)
            {
                return null;
            }
        }


    }
}
