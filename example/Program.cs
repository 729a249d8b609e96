// The start: does the phone's part. It launches the app's [Activity(MainLauncher = true)] on the
// Android stand-in and reads the person's commands from standard input, one a line.
using System;
using Android.Emulation;

Phone.Start(typeof(FCMNotifications.SignInAndLogin).Assembly);
string line;
while ((line = Console.ReadLine()) != null && PhoneCommands.Execute(line))
{
}
