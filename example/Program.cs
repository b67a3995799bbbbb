// Starts the app on the stand-in for the phone and prints the page it shows.
using System;
using Phone;

var app = Host.Start();
Console.WriteLine($"{app.MainPage.GetType().Name}: {app.MainPage.Title}");
