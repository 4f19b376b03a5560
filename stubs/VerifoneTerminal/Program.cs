// Stand-in for the Verifone payment terminal that POSSPRO_Verifone talks to (a semi-integrated
// card terminal on the shop's network). It listens on 127.0.0.1 at the port given as the first
// argument (default 5015) and takes one XML message per connection,
//   <TRANSACTION><FUNCTION_TYPE>..</FUNCTION_TYPE><COMMAND>..</COMMAND>..fields..</TRANSACTION>,
// read until the POS half-closes, then answers <RESPONSE>..fields..</RESPONSE> and closes.
// RESULT_CODE "-1" = command done; payments "4" captured, "5" approved (balance), "6" declined;
// errors: 100 POS not registered, 101 MAC wrong, 102 counter not above the last one, 103 session
// state, 104 field missing or invalid, 105 nothing to report, 106 unknown command.
// Registration pairs a POS: it sends ENTRY_CODE (which the operator would type on the terminal;
// here it is taken as entered) and KEY (base64 of its RSA public key XML) and gets MAC_LABEL and a
// fresh MAC_KEY encrypted with that key (RSA-OAEP-SHA1). Later commands carry MAC_LABEL, COUNTER
// and MAC = base64 HMAC-SHA256(MAC key, COUNTER); the counter must grow with every command.
// No card reader is attached: the card "presented" is a simulated one (a credit card that is
// always approved, and an EBT card holding the second argument, default 500.00, in each of its
// CASH and SNAP benefits). Pairings, transactions and parameters live in memory only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

int port = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 5015;
decimal ebtBalance = args.Length > 1 ? decimal.Parse(args[1], CultureInfo.InvariantCulture) : 500m;
Terminal terminal = new Terminal(port, ebtBalance);
TcpListener listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"Verifone terminal stand-in listening on 127.0.0.1:{port}");
while (true)
{
    TcpClient client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => Serve(client));
}

async Task Serve(TcpClient client)
{
    using (client)
    {
        try
        {
            NetworkStream stream = client.GetStream();
            using CancellationTokenSource timeout = new CancellationTokenSource(TimeSpan.FromSeconds(30));
            string request = await new StreamReader(stream, Encoding.UTF8).ReadToEndAsync(timeout.Token);
            // A connection that sends nothing is the POS checking that the terminal is there.
            if (string.IsNullOrWhiteSpace(request))
                return;
            Console.WriteLine("<< " + request);
            string response = terminal.Handle(request);
            Console.WriteLine(">> " + response);
            byte[] bytes = Encoding.UTF8.GetBytes(response);
            await stream.WriteAsync(bytes, timeout.Token);
        }
        catch (Exception ex)
        {
            Console.WriteLine("connection failed: " + ex.Message);
        }
    }
}

class Terminal
{
    private const string CreditCardNumber = "4111111111111111";
    private const string EbtCardNumber = "5077081234567890";

    private readonly string serialNumber;
    private readonly Dictionary<string, Pairing> pairings = new Dictionary<string, Pairing>();
    private readonly Dictionary<string, decimal> ebtBalances;
    private readonly Dictionary<string, string> parameters = new Dictionary<string, string>();
    private readonly List<Dictionary<string, string>> transactions = new List<Dictionary<string, string>>();
    private int registrations;
    private OpenSession session;
    private TimeSpan clockOffset = TimeSpan.Zero;

    private class Pairing { public byte[] Key; public long LastCounter; }
    private class OpenSession { public string MacLabel; public string Invoice; public string Cashier; public string Shift; public DateTime Started; }

    public Terminal(int port, decimal ebtBalance)
    {
        serialNumber = "SIM" + port.ToString("D5", CultureInfo.InvariantCulture);
        ebtBalances = new Dictionary<string, decimal> { { "CASH", ebtBalance }, { "SNAP", ebtBalance } };
    }

    private DateTime Now => DateTime.Now + clockOffset;

    public string Handle(string requestXml)
    {
        Dictionary<string, string> response;
        try
        {
            Dictionary<string, string> request = XElement.Parse(requestXml).Elements().ToDictionary(e => e.Name.LocalName, e => e.Value);
            lock (this)
                response = Dispatch(request);
        }
        catch (Exception ex)
        {
            response = Error("104", "Malformed request: " + ex.Message);
        }
        return new XElement("RESPONSE", response.Select(f => new XElement(f.Key, f.Value))).ToString(SaveOptions.DisableFormatting);
    }

    private Dictionary<string, string> Dispatch(Dictionary<string, string> request)
    {
        string command = Field(request, "FUNCTION_TYPE") + "/" + Field(request, "COMMAND");
        switch (command)
        {
            case "SECURITY/REGISTER": return Register(request);
            case "SECURITY/UNREGISTERALL":
                pairings.Clear();
                session = null;
                return Ok("All POS unregistered");
            case "ADMIN/GET_COUNTER":
                return pairings.TryGetValue(Field(request, "MAC_LABEL"), out Pairing known)
                    ? Ok("Last counter " + known.LastCounter, "COUNTER", known.LastCounter.ToString(CultureInfo.InvariantCulture))
                    : Error("100", "POS not registered");
        }

        Dictionary<string, string> refused = Authenticate(request, out string label);
        if (refused != null)
            return refused;

        switch (command)
        {
            case "SECURITY/TEST_MAC": return Ok("MAC verified");
            case "SECURITY/UNREGISTER":
                pairings.Remove(label);
                if (session?.MacLabel == label)
                    session = null;
                return Ok("POS unregistered");
            case "SESSION/START":
                if (session != null)
                    return Error("103", "A session is already open for invoice " + session.Invoice);
                if (Field(request, "INVOICE") == "")
                    return Error("104", "INVOICE missing");
                session = new OpenSession { MacLabel = label, Invoice = Field(request, "INVOICE"), Cashier = Field(request, "CASHIER_ID"), Shift = Field(request, "SHIFT_ID"), Started = Now };
                return Ok("Session started", "INVOICE", session.Invoice);
            case "SESSION/FINISH":
                if (session == null || session.MacLabel != label)
                    return Error("103", "No session open for this POS");
                session = null;
                return Ok("Session finished");
            case "PAYMENT/CAPTURE":
            case "PAYMENT/CREDIT":
            case "PAYMENT/BALANCE":
                if (session == null || session.MacLabel != label)
                    return Error("103", "No session open for this POS");
                return Payment(Field(request, "COMMAND"), request);
            case "REPORT/LAST_TRAN":
                return transactions.Count == 0 ? Error("105", "No transaction on record") : new Dictionary<string, string>(transactions[^1]);
            case "REPORT/DAYSUMMARY":
                List<Dictionary<string, string>> today = transactions.Where(t => t["RESULT_CODE"] == "4" && t["TRANS_DATE"] == Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture)).ToList();
                Func<string, List<Dictionary<string, string>>> of = kind => today.Where(t => t["TRANS_TYPE"] == kind).ToList();
                return Ok("Day summary",
                    "CAPTURE_COUNT", of("CAPTURE").Count.ToString(CultureInfo.InvariantCulture), "CAPTURE_TOTAL", Amount(of("CAPTURE").Sum(t => decimal.Parse(t["TRANS_AMOUNT"], CultureInfo.InvariantCulture))),
                    "CREDIT_COUNT", of("CREDIT").Count.ToString(CultureInfo.InvariantCulture), "CREDIT_TOTAL", Amount(of("CREDIT").Sum(t => decimal.Parse(t["TRANS_AMOUNT"], CultureInfo.InvariantCulture))));
            case "DEVICE/STATUS":
                return Ok("Status",
                    "SECONDARY_DATA", session == null ? "0" : "1",
                    "MACLABEL_IN_SESSION", session?.MacLabel ?? "",
                    "SESSION_DURATION", session == null ? "" : (Now - session.Started).ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture),
                    "INVOICE_SESSION", session?.Invoice ?? "",
                    "DEVICENAME", "VerifoneTerminal stand-in",
                    "SERIALNUMBER", serialNumber);
            case "DEVICE/CANCEL":
                // Every command is answered at once, so none is ever left running to cancel.
                return Ok("Nothing to cancel", "SECONDARY_DATA", "0");
            case "DEVICE/REBOOT":
                string closed = session == null ? "0" : "1";
                session = null;
                return Ok("Rebooting", "SECONDARY_DATA", closed);
            case "ADMIN/SET_TIME":
                if (!DateTime.TryParseExact(Field(request, "TIME"), "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime time))
                    return Error("104", "TIME must be yyyyMMddHHmmss");
                clockOffset = time - DateTime.Now;
                return Ok("Time set to " + time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            case "ADMIN/SET_PARAM":
                string[] parts = Field(request, "PARAM").Split('=', 2);
                if (parts.Length != 2 || parts[0].Trim() == "")
                    return Error("104", "PARAM must be NAME=VALUE");
                parameters[parts[0].Trim()] = parts[1].Trim();
                return Ok("Parameter " + parts[0].Trim() + " set to " + parts[1].Trim(), "PARAM", parts[0].Trim() + "=" + parts[1].Trim());
            case "ADMIN/GET_PARAM":
                string name = Field(request, "PARAM").Trim();
                return parameters.TryGetValue(name, out string value)
                    ? Ok("Parameter " + name + " is " + value, "PARAM", name + "=" + value)
                    : Error("105", "Parameter " + name + " is not set");
            default:
                return Error("106", "Unknown command " + command);
        }
    }

    private Dictionary<string, string> Register(Dictionary<string, string> request)
    {
        if (Field(request, "ENTRY_CODE") == "" || Field(request, "KEY") == "")
            return Error("104", "ENTRY_CODE and KEY are required");
        using RSA posKey = RSA.Create();
        try
        {
            posKey.FromXmlString(Encoding.UTF8.GetString(Convert.FromBase64String(Field(request, "KEY"))));
        }
        catch (Exception ex)
        {
            return Error("104", "KEY is not a public key: " + ex.Message);
        }
        Console.WriteLine("Registration code " + Field(request, "ENTRY_CODE") + " entered on the terminal");
        string label = "P_" + (++registrations).ToString("D6", CultureInfo.InvariantCulture);
        byte[] macKey = RandomNumberGenerator.GetBytes(32);
        pairings[label] = new Pairing { Key = macKey, LastCounter = 0 };
        return Ok("POS registered", "MAC_LABEL", label, "MAC_KEY", Convert.ToBase64String(posKey.Encrypt(macKey, RSAEncryptionPadding.OaepSHA1)));
    }

    private Dictionary<string, string> Authenticate(Dictionary<string, string> request, out string label)
    {
        label = Field(request, "MAC_LABEL");
        if (!pairings.TryGetValue(label, out Pairing pairing))
            return Error("100", "POS not registered");
        string counterText = Field(request, "COUNTER");
        if (!long.TryParse(counterText, NumberStyles.None, CultureInfo.InvariantCulture, out long counter))
            return Error("104", "COUNTER missing or not a number");
        byte[] expected = HMACSHA256.HashData(pairing.Key, Encoding.UTF8.GetBytes(counterText));
        byte[] given;
        try { given = Convert.FromBase64String(Field(request, "MAC")); }
        catch (FormatException) { given = Array.Empty<byte>(); }
        if (!CryptographicOperations.FixedTimeEquals(expected, given))
            return Error("101", "MAC verification failed");
        if (counter <= pairing.LastCounter)
            return Error("102", "COUNTER must be greater than " + pairing.LastCounter);
        pairing.LastCounter = counter;
        return null;
    }

    private Dictionary<string, string> Payment(string command, Dictionary<string, string> request)
    {
        bool ebt = Field(request, "PAYMENT_TYPE") == "EBT";
        string ebtType = Field(request, "EBT_TYPE");
        if (ebt && !ebtBalances.ContainsKey(ebtType))
            return Error("104", "EBT_TYPE must be CASH or SNAP");
        string balanceKey = ebtType == "CASH" ? "CB_AVAIL_BALANCE" : "FS_AVAIL_BALANCE";
        if (command == "BALANCE")
        {
            if (!ebt)
                return Error("104", "Balance inquiry is for EBT cards only");
            return Card(Result("5", "APPROVED", "Balance inquiry approved"), true, balanceKey, Amount(ebtBalances[ebtType]));
        }

        if (!decimal.TryParse(Field(request, "TRANS_AMOUNT"), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out decimal amount) || amount <= 0)
            return Error("104", "TRANS_AMOUNT missing or not a positive amount");
        if (ebt && command == "CREDIT")
            return Error("104", "Credits go to credit cards only");

        Dictionary<string, string> transaction;
        if (ebt && amount > ebtBalances[ebtType])
            transaction = Card(Result("6", "DECLINED", "Insufficient EBT " + ebtType + " balance"), true, balanceKey, Amount(ebtBalances[ebtType]));
        else
        {
            // The balance reported is the one available when the capture was authorised.
            string available = ebt ? Amount(ebtBalances[ebtType]) : null;
            if (ebt)
                ebtBalances[ebtType] -= amount;
            transaction = Card(Result("4", "CAPTURED", command == "CREDIT" ? "Credit approved" : "Approved"), ebt, balanceKey, available);
            transaction["AUTH_CODE"] = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6", CultureInfo.InvariantCulture);
        }
        transaction["TRANS_TYPE"] = command;
        transaction["TRANS_AMOUNT"] = Amount(amount);
        transaction["REFERENCE"] = (transactions.Count + 1).ToString(CultureInfo.InvariantCulture);
        transaction["TRANS_DATE"] = Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
        transaction["TRANS_TIME"] = Now.ToString("HHmmss", CultureInfo.InvariantCulture);
        transactions.Add(transaction);
        return new Dictionary<string, string>(transaction);
    }

    /// <summary>
    /// A payment answer with the simulated card's details; the balance field only for EBT.
    /// </summary>
    private Dictionary<string, string> Card(Dictionary<string, string> result, bool ebt, string balanceKey, string balance)
    {
        string number = ebt ? EbtCardNumber : CreditCardNumber;
        result["STATUS_CODE"] = result["RESULT_CODE"];
        result["INVOICE"] = session.Invoice;
        result["PAYMENT_TYPE"] = ebt ? "EBT" : "CREDIT";
        result["PAYMENT_MEDIA"] = ebt ? "EBT" : "VISA";
        result["ACCT_NUM"] = new string('*', number.Length - 4) + number[^4..];
        result["CARD_ENTRY_MODE"] = "Chip Read";
        if (ebt && balance != null)
            result[balanceKey] = balance;
        return result;
    }

    private static Dictionary<string, string> Result(string code, string result, string text) => new Dictionary<string, string>
    {
        { "RESULT_CODE", code }, { "RESULT", result }, { "RESPONSE_TEXT", text }, { "TERMINATION_STATUS", "SUCCESS" }
    };

    private static Dictionary<string, string> Ok(string text, params string[] fields)
    {
        Dictionary<string, string> response = Result("-1", "OK", text);
        for (int i = 0; i + 1 < fields.Length; i += 2)
            response[fields[i]] = fields[i + 1];
        return response;
    }

    private static Dictionary<string, string> Error(string code, string text) => new Dictionary<string, string>
    {
        { "RESULT_CODE", code }, { "RESULT", "ERROR" }, { "RESPONSE_TEXT", text }, { "TERMINATION_STATUS", "FAILURE" }
    };

    private static string Field(Dictionary<string, string> request, string name) => request.TryGetValue(name, out string value) ? value : "";

    private static string Amount(decimal amount) => amount.ToString("0.00", CultureInfo.InvariantCulture);
}
