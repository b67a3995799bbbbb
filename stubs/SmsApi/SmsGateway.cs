// Stand-in for the SMS gateway that the app's "SMSAPIUrl" setting names, which no run or test may reach:
// GET /api/sendsms?id=&pass=&mobile=&brandname=&msg=&language= on 127.0.0.1 only. With the credentials it
// was started with, it keeps each message for every number in the comma-separated mobile in its outbox
// and answers {"Response":"sent"}; otherwise it answers {"Response":"<what is wrong>"}.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace SmsApi
{
    public class SmsMessage
    {
        public string Mobile { get; set; }
        public string BrandName { get; set; }
        public string Text { get; set; }
    }

    public class SmsGateway : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string username;
        private readonly string password;

        /// <summary>The messages sent, one per number; lock it to read.</summary>
        public List<SmsMessage> Outbox { get; } = new List<SmsMessage>();

        /// <summary>How many requests reached /api/sendsms.</summary>
        public int Requests { get; private set; }

        public Action<SmsMessage> Sent { get; set; }

        public SmsGateway(int port, string username, string password)
        {
            this.username = username;
            this.password = password;
            listener.Prefixes.Add($"http://127.0.0.1:{port}/api/");
            listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                var response = context.Request.Url.AbsolutePath == "/api/sendsms" ? Send(context.Request.QueryString) : null;
                context.Response.StatusCode = response == null ? 404 : 200;
                var body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new { Response = response ?? "not found" }));
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        }

        private string Send(System.Collections.Specialized.NameValueCollection query)
        {
            lock (Outbox)
            {
                Requests++;
                if (query["id"] != username || query["pass"] != password)
                    return "Invalid username or password";
                if (string.IsNullOrEmpty(query["mobile"]))
                    return "Mobile number is required";
                if (string.IsNullOrEmpty(query["msg"]))
                    return "Message is required";
                foreach (var mobile in query["mobile"].Split(','))
                {
                    var message = new SmsMessage { Mobile = mobile, BrandName = query["brandname"], Text = query["msg"] };
                    Outbox.Add(message);
                    Sent?.Invoke(message);
                }
                return "sent";
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
