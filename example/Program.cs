// Plays the desktop client's part: it creates AppServerProxy as the client does through COM.
using System;
using AppServerClient;

namespace Example
{
    class Program
    {
        static void Main(string[] args)
        {
            AppServerProxy proxy = new AppServerProxy();
            proxy.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            int resultado = proxy.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
            Console.WriteLine("ProgramLogin: " + resultado + " " + error);
            if (resultado != 1)
                Console.WriteLine("BuscarFechaServidor: " + proxy.BuscarFechaServidor());
            proxy.Dispose();
        }
    }
}
