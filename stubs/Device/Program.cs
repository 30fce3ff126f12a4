// Stand-in console for the phone: starts LMSMobile's launcher activity on the Device and reads
// one user action a line from SCRIPT or standard input, printing the screen after each.
// Usage: dotnet run --project stubs/Device -- [--data DIR] [SCRIPT]
using System;
using System.IO;
using Phone;

string data = Path.Combine(Path.GetTempPath(), "lmsdevice-" + Environment.ProcessId);
string script = null;
for (int i = 0; i < args.Length; i++)
{
    if (args[i] == "--data") data = args[++i];
    else script = args[i];
}

using var input = script == null ? Console.In : new StreamReader(script);
using var device = Device.Start(typeof(LMSMobile.MainActivity).Assembly, data);
Console.Write(device.Show());
string line;
while ((line = input.ReadLine()) != null)
{
    if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
    Console.WriteLine("> " + line.Trim());
    try { device.Do(line); }
    catch (ActionException e) { Console.WriteLine("! " + e.Message); }
    catch (TimeoutException e) { Console.WriteLine("! " + e.Message); }
    Console.Write(device.Show());
}
