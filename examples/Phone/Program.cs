// The phone: starts the stand-in device on the app, launches its MainLauncher activity, then reads
// the device user's commands from standard input, one a line, and prints the screen after each.
//   dotnet run --project examples/Phone -- [--data DIR] [--sdk N] [--lock]
using System;
using Android.Host;

string data = "phone-data";
bool lockScreen = false;
for (int i = 0; i < args.Length; i++)
{
    if (args[i] == "--data" && i + 1 < args.Length)
        data = args[++i];
    else if (args[i] == "--sdk" && i + 1 < args.Length && int.TryParse(args[i + 1], out Device.SdkInt))
        i++;
    else if (args[i] == "--lock")
        lockScreen = true;
    else
    {
        Console.Error.WriteLine("usage: Phone [--data DIR] [--sdk N] [--lock]");
        return 2;
    }
}
Device.DataFolder = data;
if (lockScreen)
    Device.LockScreen = true;
Show(() => Device.Start(typeof(Torritix.SeltaRen.DroidApp.SplashActivity).Assembly));
string line;
while ((line = Console.ReadLine()?.Trim()) != null && line != "quit")
{
    if (line.Length == 0)
        continue;
    Console.WriteLine("> " + line);
    Show(() => Device.Act(line));
}
Device.Stop();
return 0;

static void Show(Action action)
{
    try
    {
        action();
    }
    catch (ArgumentException e)
    {
        Console.WriteLine("? " + e.Message);
    }
    catch (InvalidOperationException e)
    {
        Console.WriteLine(e.Message);
        Console.WriteLine(e.InnerException);
    }
    Console.Write(Device.Screen());
}
