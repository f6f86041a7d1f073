// Plain stand-in of the application server, which can't be had here: each answer is made from its request.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using AppServerClient.ServiceReference;
using KactusDiscovery;

namespace AppServer
{
    // Mono sends the text of a FaultException thrown here only with exception details on.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerWcf
    {
        // Deltas kept by provider name, shared by all sessions.
        static readonly Dictionary<string, object> tabla = new Dictionary<string, object>();
        string usuario;

        static void Main(string[] args)
        {
            Abrir(args[0]);
            Console.WriteLine("Servidor escuchando en " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        // Hosts this service at the address, one instance per session.
        public static ServiceHost Abrir(string direccion)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            KnownTypesBehavior.Apply(host.AddServiceEndpoint(typeof(IAppServerWcf), new NetTcpBinding(SecurityMode.None), direccion));
            host.Open();
            return host;
        }

        static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "{" + string.Join(", ", arreglo.Select(Texto)) + "}";
        }

        void Registrar(string operacion, params object[] argumentos)
        {
            Console.WriteLine(operacion + " usuario=" + usuario + " " + Texto(argumentos));
        }

        // Logs the call and refuses it on a session with no successful login.
        void Sesion(string operacion, params object[] argumentos)
        {
            Registrar(operacion, argumentos);
            if (usuario == null)
                throw new FaultException("Sesión sin ingreso: ejecute ProgramLogin primero");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("ProgramLogin", pDataIN);
            pDataOUT = pDataIN;
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Usuario vacío: ingreso rechazado";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Sesion("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (tabla)
                tabla[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Sesion("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            object datos;
            lock (tabla)
                if (!tabla.TryGetValue(ProviderName, out datos))
                    throw new FaultException("No hay datos para el proveedor " + ProviderName);
            object[] arreglo = datos as object[];
            RecsOut = arreglo == null ? 1 : arreglo.Length;
            return datos;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Sesion("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Sesion("AS_GetProviderNames");
            lock (tabla)
                return string.Join(",", tabla.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Sesion("AS_GetParams", ProviderName, OwnerData);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Sesion("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Sesion("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Sesion("Generic", pDataIN);
            pDataOUT = pDataIN;
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Sesion("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Sesion("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Sesion("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Sesion("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Sesion("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Sesion("EjecutarSQL", pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
