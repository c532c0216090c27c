namespace Galleza.Ecr.Bridge
{
    public static class Constants
    {
        /// <summary>
        /// Ecr writes these into a response's status field as decimal text, so PosBusy becomes
        /// "303" and UnableToConnect becomes "302".
        /// </summary>
        public enum PosStatusCode : int
        {
            /// <summary>
            /// request received and processed, response with code of the terminal’s reply follows
            /// </summary>
            Success = 0,
            /// <summary>
            /// if a protocol variant is specified that is not supported by the POS that ECR POS protocol shall be used
            /// </summary>
            ProtocolNotSupported = 1,
            /// <summary>
            /// transaction with the specified session number was already received and processed. Response contains the respective response message
            /// </summary>
            DuplicateRequestReceived = 2,
            /// <summary>
            /// POS internal error (POS needs a restart)
            /// </summary>
            PosError = 3,
            /// <summary>
            /// if a numeric currency code is provided that is not supported by the POS that the value given in the request was wrong
            /// </summary>
            InvalidCurrency = 4,
            /// <summary>
            /// Terminal Problem
            /// </summary>
            TerminalProblem = 100,
            /// <summary>
            /// Unable to Send to TCP/IP
            /// </summary>
            UnableToSendMessage = 300,
            /// <summary>
            /// ECR receives an invalid response message from POS
            /// </summary>
            InvalidResponseType = 301,
            /// <summary>
            /// Tcp Connection Problem
            /// </summary>
            UnableToConnect = 302,
            /// <summary>
            /// Ecr is doing another transaction
            /// </summary>
            PosBusy = 303,
            /// <summary>
            /// if the separators are applied correctly but that a wrong number of fields are provided for the transaction type given in the request
            /// </summary>
            WrongNumberOfResponseFields = 320,
            /// <summary>
            /// if any of the fields required for a certain transaction type is missing
            /// </summary>
            MissingField = 330

        }

        /// <summary>
        /// Values are the numeric codes in the cancel reply. PosCancelSale casts the parsed number
        /// straight to this enum, so a code not listed here still comes through as its bare number.
        /// An empty reply, a reply with no separator, or any exception is reported as
        /// Internalerror.
        /// </summary>
        public enum PosResponseCode: int
        {
            Success = 0,
            Event_not_handled = 1,
            Invalid = 2,
            Internalerror = 3,
            TransactionDeclined = 33,
            TransactionFailedInternalPosErro = 66
        }



    }
}
