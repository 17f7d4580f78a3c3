// Stands in for the "BAG USB DALI Interface" with its DALI control gear, for running the core
// without hardware.
//   DaliStandIn serial <tty>    [gear ...]   e.g. serial bag.tty (socat's other end of COM7)
//   DaliStandIn file   <folder> [gear ...]   the core's working folder with bufferOut/In.txt
// gear: short address 0..63 or "-" for none, "h" appended for a HED gear, ":" and 12 hex digits
// for a GTIN other than 040604123456 (e.g. 1:040604123457); default "0 1 -".
using System;
using System.Linq;
using System.Threading;

namespace DaliStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2 || (args[0] != "serial" && args[0] != "file"))
            {
                Console.Error.WriteLine("usage: DaliStandIn serial <tty>|file <folder> [gear ...]  (gear: 0..63 or -, h for HED, :<12 hex digits> for the GTIN)");
                return 2;
            }
            Bus bus = Bus.fromArgs(args.Skip(2));
            IDisposable link = args[0] == "serial" ? new SerialLink(bus, args[1]) : new FileLink(bus, args[1]);
            Console.WriteLine("DaliStandIn: " + bus.Gears.Count + " gear on " + args[0] + " " + args[1]);
            foreach (Gear g in bus.Gears)
            {
                Console.WriteLine("  " + (g.ShortAddress == Gear.NO_ADDRESS ? "-" : g.ShortAddress.ToString()) + (g.Hed ? " HED" : "") + " GTIN " + Convert.ToHexString(g.bank(0), 3, 6));
            }
            Thread.Sleep(Timeout.Infinite);
            link.Dispose();
            return 0;
        }
    }
}
