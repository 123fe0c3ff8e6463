// Stand-in for the F.O.X ad-tracking SDK: records every call in a public list; nothing is sent.
using System.Collections.Generic;

public static class FoxPlugin
{
    public class Call
    {
        public string method;
        public object[] args;
        /// <summary>The parameters added before this call (addParameter attaches to the next LTV).</summary>
        public Dictionary<string, string> parameters;
        public override string ToString() { return method + "(" + string.Join(", ", args) + ")"; }
    }

    /// <summary>Every call sent in this process, in order.</summary>
    public static readonly List<Call> sent = new List<Call>();
    static Dictionary<string, string> pending = new Dictionary<string, string>();

    public static void addParameter(string name, string value) { pending[name] = value; }

    public static void sendLtv(int cvId)
    {
        sent.Add(new Call { method = "sendLtv", args = new object[] { cvId }, parameters = pending });
        pending = new Dictionary<string, string>();
    }

    public static void sendEvent(string eventName, string action, string label, int value)
    {
        Record("sendEvent", eventName, action, label, value);
    }

    public static void sendEventPurchase(string eventName, string action, string label, string orderId, string sku, string itemName, double price, int quantity, string currency)
    {
        Record("sendEventPurchase", eventName, action, label, orderId, sku, itemName, price, quantity, currency);
    }

    static void Record(string method, params object[] args)
    {
        sent.Add(new Call { method = method, args = args, parameters = new Dictionary<string, string>() });
    }
}
