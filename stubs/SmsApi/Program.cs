// Runs the SMS gateway stand-in: dotnet run --project stubs/SmsApi -- PORT USER PASS
using System;
using System.Threading;
using SmsApi;

if (args.Length != 3)
{
    Console.Error.WriteLine("usage: SmsApi PORT USER PASS");
    return 2;
}
using var gateway = new SmsGateway(int.Parse(args[0]), args[1], args[2]);
gateway.Sent = message => Console.WriteLine($"{message.Mobile} {message.BrandName}: {message.Text.Replace("\n", " / ")}");
Console.WriteLine($"SMS gateway on http://127.0.0.1:{args[0]}/api/sendsms");
Thread.Sleep(Timeout.Infinite);
return 0;
