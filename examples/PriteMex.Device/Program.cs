// The device's console: `dotnet run --project examples/PriteMex.Device -- --api URL [--data DIR]`, then one command a line.
using System;
using System.IO;

namespace PriteMex.Device
{
    static class Program
    {
        static void Main(string[] args)
        {
            string api = "http://127.0.0.1:5080", data = Path.Combine(Path.GetTempPath(), "pritemex-device");
            // Reads flag and value pairs. An unknown flag skips its value, and a last flag with no
            // value is ignored, because i + 1 must stay below args.Length; for args ["--data"] the
            // loop never runs.
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--api") api = args[i + 1];
                else if (args[i] == "--data") data = args[i + 1];
            }
            var device = new Device(api, data);
            Console.Write(device.Start());
            string line;
            // Ends at end of input, when ReadLine gives null, or at a line that reads quit after
            // trimming; an exception from one command is printed and the loop goes on.
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                try { Console.Write(device.Do(line)); }
                catch (Exception e) { Console.WriteLine("?? " + e.Message); }
            }
        }
    }
}
