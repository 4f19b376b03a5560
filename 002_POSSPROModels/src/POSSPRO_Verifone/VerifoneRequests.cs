using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;

namespace POSSPRO_Verifone
{
    /// <summary>
    /// One payment exchange with the terminal (session start, capture or credit, session finish),
    /// built from the Verifone variables of Session.GetVerifoneVariables: VerifoneIp,
    /// VerifoneMacKey, VerifoneMacLabel and VerifoneCounter. The stored counter is the last one
    /// used, so a request increments it before it is sent, unless the caller has just incremented
    /// it and handed the new value over with setCounter (and no other command has used it since).
    /// </summary>
    public class VerifoneRequests
    {
        private const int PaymentTimeoutMs = 180000;
        private const int SessionTimeoutMs = 30000;

        private Dictionary<string, string> variables;
        private string counter;
        private bool counterIsFresh;

        public VerifoneRequests(Dictionary<string, string> verifoneVariables)
        {
            variables = new Dictionary<string, string>(verifoneVariables ?? new Dictionary<string, string>());
            counter = VerifoneHelper.Get(variables, "VerifoneCounter");
        }

        /// <summary>
        /// Takes a counter the caller has just incremented; the next request is sent with it.
        /// </summary>
        public void setCounter(string counter)
        {
            this.counter = counter;
            counterIsFresh = true;
        }

        public Dictionary<string, string> SessionStart(string invoice, string userId, string shiftNumber)
        {
            return Send(SessionTimeoutMs, "SESSION", "START", "INVOICE", invoice, "CASHIER_ID", userId, "SHIFT_ID", shiftNumber);
        }

        /// <summary>
        /// Captures amount on a card; ebtMode "CASH" or "SNAP" takes it from an EBT card instead,
        /// "" from a credit/debit card. RESULT_CODE "4" means captured.
        /// </summary>
        public Dictionary<string, string> CaptureAmount(double amount, string ebtMode)
        {
            return string.IsNullOrEmpty(ebtMode)
                ? Send(PaymentTimeoutMs, "PAYMENT", "CAPTURE", "TRANS_AMOUNT", FormatAmount(amount), "PAYMENT_TYPE", "CREDIT")
                : Send(PaymentTimeoutMs, "PAYMENT", "CAPTURE", "TRANS_AMOUNT", FormatAmount(amount), "PAYMENT_TYPE", "EBT", "EBT_TYPE", ebtMode);
        }

        /// <summary>
        /// Refunds amount to a card; RESULT_CODE "4" means credited.
        /// </summary>
        public Dictionary<string, string> CreditAmount(double amount)
        {
            return Send(PaymentTimeoutMs, "PAYMENT", "CREDIT", "TRANS_AMOUNT", FormatAmount(amount), "PAYMENT_TYPE", "CREDIT");
        }

        public Dictionary<string, string> SessionFinish()
        {
            return Send(SessionTimeoutMs, "SESSION", "FINISH");
        }

        /// <summary>
        /// A six-character registration code for the operator to enter on the terminal. Letters
        /// and digits that read alike (I/1, O/0) are left out.
        /// </summary>
        public static string GenerateRandomString()
        {
            const string alphabet = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            byte[] random = new byte[6];
            using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
                generator.GetBytes(random);
            char[] code = new char[random.Length];
            for (int i = 0; i < random.Length; i++)
                code[i] = alphabet[random[i] % alphabet.Length];
            return new string(code);
        }

        private Dictionary<string, string> Send(int timeoutMs, string functionType, string command, params string[] fields)
        {
            try
            {
                variables = VerifoneHelper.CounterVariables(counterIsFresh ? counter : null);
                counter = VerifoneHelper.Get(variables, "VerifoneCounter");
                counterIsFresh = false;
                return VerifoneHelper.SendSecured(variables, counter, timeoutMs, functionType, command, fields);
            }
            catch (Exception ex)
            {
                return VerifoneHelper.Failure(ex);
            }
        }

        private static string FormatAmount(double amount)
        {
            return Math.Round(amount, 2, MidpointRounding.AwayFromZero).ToString("0.00", CultureInfo.InvariantCulture);
        }
    }
}
