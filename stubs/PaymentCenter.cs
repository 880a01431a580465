// Stand-in for the payment center (billing), which is not rebuilt: a small HTTP server on 127.0.0.1 that
// records each order from POST /api/v1/payments/paypal and answers GET /api/v1/client/orders/query for it,
// as PaymentCtrl reads them. Every order stays unpaid (1); only a test's own call to SetStatus marks one
// paid (3) or failed (2).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

public class PaymentCenter : IDisposable
{
    public class Order
    {
        public string amount;
        public int status = 1;
    }

    HttpListener listener = new HttpListener();
    int lastOrder;
    public ConcurrentDictionary<string, Order> orders = new ConcurrentDictionary<string, Order>();
    public string url { get; }

    public PaymentCenter()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        url = "http://127.0.0.1:" + port;
        listener.Prefixes.Add(url + "/");
        listener.Start();
        Task.Run(Serve);
    }

    public void SetStatus(string orderNo, int status) => orders[orderNo].status = status;

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            Answer(context);
        }
    }

    void Answer(HttpListenerContext context)
    {
        var request = context.Request;
        string body;
        if (request.HttpMethod == "POST" && request.Url.AbsolutePath == "/api/v1/payments/paypal")
        {
            var sent = JsonDocument.Parse(new StreamReader(request.InputStream).ReadToEnd()).RootElement;
            var orderNo = "PC" + Interlocked.Increment(ref lastOrder);
            orders[orderNo] = new Order { amount = sent.GetProperty("amount").GetString() };
            body = "{\"status\":1,\"data\":{\"step\":\"webview\",\"order_no\":\"" + orderNo + "\",\"url\":\"" + url + "/pay/" + orderNo + "\"}}";
        }
        else if (request.HttpMethod == "GET" && request.Url.AbsolutePath == "/api/v1/client/orders/query")
            body = orders.TryGetValue(request.QueryString["order_no"] ?? "", out var order)
                ? "{\"status\":1,\"data\":{\"status\":" + order.status + "}}"
                : "{\"status\":0,\"message\":\"order not found\"}";
        else
        {
            context.Response.StatusCode = 404;
            body = "{\"status\":0}";
        }
        var bytes = Encoding.UTF8.GetBytes(body);
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    public void Dispose() => listener.Close();
}
