// Does the Delphi caller's part: mono Example.exe <host> <port> <user> [items...]
using System;
using System.Linq;
using KNmPelcoBD;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            using (var pelco = new KNmPelco())
            {
                // args[0] and args[1] are the host and port of the server; this call has to come
                // first, since a KNmPelco used before it fails with a NullReferenceException
                // reported as a COMException.
                pelco.Set_Appserver(args[0], args[1]);
                object datos;
                string error;
                // A result of 1 means the login failed, and error then holds the message; the
                // program prints it and exits with code 1.
                if (pelco.ProgramLogin(new object[] { args[2] }, out datos, out error) == 1)
                {
                    Console.WriteLine("Error de login: " + error);
                    return 1;
                }
                Console.WriteLine("Usuario: " + string.Join(",", (object[])datos));
                Console.WriteLine("Fecha del servidor: " + pelco.BuscarFechaServidor());
                // Every argument after the third is sent as one item of Generic's input array.
                int cantidad = pelco.Generic(args.Skip(3).ToArray<object>(), out datos);
                Console.WriteLine("Generic (" + cantidad + "): " + string.Join(",", (object[])datos));
            }
            return 0;
        }
    }
}
