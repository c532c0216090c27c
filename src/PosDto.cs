using System;
namespace Galleza.Ecr.Bridge
{
    public static class PosDto
    {
        /// <summary>
        /// Wraps from 999999 back to 0 so the number stays six digits: a stored 41 returns
        /// "000042". Every call writes the new value to the config file.
        /// </summary>
        public static string GetNextSessionNumber()
        {
            int sessionNumber = PrjSettings.SessionNo;
            if (sessionNumber >= 999999) sessionNumber = 0;
            else sessionNumber++;

            PrjSettings.SessionNo = sessionNumber;
            return sessionNumber.ToString().PadLeft(6, '0');
        }

        /// <summary>
        /// Local time, 14 digits, 24-hour clock.
        /// </summary>
        public static string GetTime() => DateTime.Now.ToString("yyyyMMddHHmmss");


        /// <summary>
        /// Struct that represents the ECR TransactionRequest
        /// </summary>
        public struct SaleRequest
        {
            /// <summary>
            /// Field order and types define the layout marshalled to the native sale call.
            /// Reordering or retyping fields shifts what the native side reads.
            /// </summary>
            public string sessionNo;

            /// <summary>
            /// Same digits-only form that Amount's string conversion produces.
            /// </summary>
            public string amount;

            public string currency;

            public string exponent;

            public string ecrNo;

            public string operNo;

            public string EcrReceiptNo;

            public string timestamp;

            public string VAT1;

            public string VAT2;

            public string VAT3;

            public string VAT4;

            public string AFM;

            /// <summary>
            /// TransactionRequest struct 
            /// </summary>
            /// <param name="amount">Final Amount to be paid (i.e: 125 euro = "12500")</param>
            public SaleRequest(string amount, string ecrNo, string operNo)
            {
                // Drawing a number persists it, so building a request advances the counter even if
                // the request is never sent.
                sessionNo = GetNextSessionNumber();
                this.amount = amount;
                currency = PrjSettings.Currency;
                exponent = PrjSettings.Exponent;
                this.ecrNo = ecrNo;
                this.operNo = operNo;
                EcrReceiptNo = "43";
                this.timestamp = GetTime();
   
                // Empty strings rather than null, so each field marshals to a pointer to an empty
                // string instead of a null pointer.
                VAT1 = "";
                VAT2 = "";
                VAT3 = "";
                VAT4 = "";
                AFM = "";
            }

            /// <summary>
            /// Takes the caller's session number and leaves the stored counter untouched. Per
            /// PosStatusCode, a number the POS already processed returns DuplicateRequestReceived.
            /// </summary>
            public SaleRequest(string amount, string ecrNo, string operNo, string sessionno)
            {
                sessionNo = sessionno;
                this.amount = amount;
                currency = PrjSettings.Currency;
                exponent = PrjSettings.Exponent;
                this.ecrNo = ecrNo;
                this.operNo = operNo;
                EcrReceiptNo = "43";
                this.timestamp = GetTime();
                VAT1 = "";
                VAT2 = "";
                VAT3 = "";
                VAT4 = "";
                AFM = "";
            }
      

        }

        /// <summary>
        /// Struct that represents the EchoRequest
        /// </summary>
        public struct EchoRequest
        {
            /// <summary>
            /// Marshalled by layout to the native echo call, like SaleRequest.
            /// </summary>
            public string echoText;

            public EchoRequest(string echoText)
            {
                this.echoText = echoText;
            }
        }

        /// <summary>
        /// Struct that contains the EchoResponse
        /// </summary>
        public struct EchoResponse
        {
            /// <summary>
            /// Set locally to a PosStatusCode when the native call is skipped or returns false.
            /// </summary>
            public string status;
            public string echoText;
        }

        /// <summary>
        /// Struct that represents the SaleResponse
        /// </summary>
        public struct SaleResponse
        {
            /// <summary>
            /// Layout must match what the native sale writes back; field order and count drive the
            /// marshalling.
            /// </summary>
            public string sessionNo;    //Asession number that can be used to identily the transaction
            public string status;        //transaction status (eg Approved or Declined)
            public string procCode;      //the six-digit processing code of the transaction
            public string cardType;        //A type of card (eg VISA, AMEX)
            public string amount;         //transaction amount that actually wa debited from the card
            public string amountFinal;
            /// <summary>
            /// Ecr.PosSale logs this masked to its last four characters.
            /// </summary>
            public string PAN;               //primary account number
            public string bankId;           //identifier of the bank node
            public string batchNo;
            public string STAN;
            public string RRN;
            public string authCode;
            public string TID;                
            public string timestamp;           //timestamp(yyyyMMddhhmmss) of the PoS

        }


    }
}
