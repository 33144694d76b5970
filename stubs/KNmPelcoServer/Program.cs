// Stand-in for the application server: hosts ServicioKNmPelco until the process is stopped.
using System;
using System.Threading;

namespace KNmPelcoServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var host = ServicioKNmPelco.Hospedar(args.Length > 0 ? args[0] : "8090");
            Console.WriteLine("Escuchando en " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
