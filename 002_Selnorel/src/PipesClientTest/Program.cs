using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Selnorel.lib.protocol;
using _velrobex.lib.enums;
using _velrobex.lib.parameter;

namespace PipesClientTest
{
    /// <summary>
    /// Start of the pipe client: "serial COM&lt;n&gt;" or "file" selects the server's communicator.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            PipeClient client = new PipeClient("EXELIQOserver", new Eip());

            if (args.Length >= 2 && args[0] == "serial")
            {
                client.setCommunicator(CommunicatorType.SERIAL, new List<Parameter> { new Parameter("port", args[1]) });
            }
            else if (args.Length >= 1 && args[0] == "file")
            {
                client.setCommunicator(CommunicatorType.FILE_STREAM);
            }

            // The server opens the new link on its connection thread (a pass every 100 ms, up to
            // 500 ms for the port to open) and reports the old link's state until then.
            Thread.Sleep(700);
            Stopwatch sw = Stopwatch.StartNew();
            while (!client.isInterfaceConnected() && sw.ElapsedMilliseconds < 5000)
            {
                // Wait until interface is connected
                Thread.Sleep(10);
            }

            Console.WriteLine("interface connected: " + client.isInterfaceConnected());
            Console.WriteLine("any device connected: " + client.isAnyDeviceConnected());

            client.scan();
            byte progress = 0;
            while (progress < 100)
            {
                Thread.Sleep(200);
                progress = client.getScanProgressInPercent();
                Console.WriteLine("scan: " + progress + " %");
            }

            foreach (byte address in client.getDeviceAddresses() ?? new byte[0])
            {
                byte[] gtin = client.readMemoryLocation(address, 0, 3, 6);
                Console.WriteLine("device " + address + " GTIN " + (gtin == null ? "-" : BitConverter.ToString(gtin)));
            }
        }
    }
}
