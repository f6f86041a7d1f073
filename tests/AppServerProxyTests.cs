using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using Xunit;

namespace AppServerClient.Tests
{
    // The stand-in server, hosted in-process for one test class.
    public class Servidor : IDisposable
    {
        /// <summary>
        /// The host opens while the fixture is constructed, so it is listening before any test of
        /// the class runs, and Dispose closes it after the last one.
        /// </summary>
        public ServiceHost Host = AppServerService.Abrir("net.tcp://localhost:8611/AppServer");

        public void Dispose()
        {
            Host.Close();
        }
    }

    public class AppServerProxyTests : IClassFixture<Servidor>
    {
        const string SinIngreso = "Sesión sin ingreso: ejecute ProgramLogin primero";

        /// <summary>
        /// With ingresar false, the proxy is bound to the server but sends no login, so any call
        /// except ProgramLogin fails the server's session check.
        /// </summary>
        static AppServerProxy Conectar(bool ingresar = true)
        {
            AppServerProxy proxy = new AppServerProxy();
            proxy.Set_Appserver("localhost:8611", "AppServer");
            object datos;
            string error;
            if (ingresar)
                proxy.ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error);
            return proxy;
        }

        [Fact]
        public void ProgramLogin_ReturnsZeroWithData_AndOneWithErrorForEmptyUser()
        {
            AppServerProxy proxy = Conectar(false);
            object datos;
            string error;
            Assert.Equal(0, proxy.ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error));
            Assert.Equal(new object[] { "ana", "secreto" }, (object[])datos);
            // An empty user name takes the server's rejection branch, which returns 1 and the
            // error text instead of throwing.
            Assert.Equal(1, proxy.ProgramLogin(new object[] { "", "secreto" }, out datos, out error));
            Assert.Equal("Usuario vacío: ingreso rechazado", error);
        }

        [Fact]
        public void Generic_ReturnsArray_AndSendsDBNullAsEmptyString()
        {
            AppServerProxy proxy = Conectar();
            object salida;
            Assert.Equal(0, proxy.Generic(new object[] { 1, "dos" }, out salida));
            Assert.Equal(new object[] { 1, "dos" }, (object[])salida);
            // DBNull.Value is expected to reach the server as a one-element array holding an empty
            // string, which Generic echoes back.
            proxy.Generic(DBNull.Value, out salida);
            Assert.Equal(new object[] { "" }, (object[])salida);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsServerClock()
        {
            // A window of one minute either side of the local clock is used because client and
            // server share the machine.
            Assert.InRange(Conectar().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasAndAsignaEmpresa_FailWithFaultTextUntilLogin()
        {
            AppServerProxy proxy = Conectar(false);
            // The text of the server's FaultException is expected as the Message of a
            // COMException, which is what a COM caller sees.
            Assert.Equal(SinIngreso, Assert.Throws<COMException>(() => proxy.ActualizarSalidas("NOM")).Message);
            Assert.Equal(SinIngreso, Assert.Throws<COMException>(() => proxy.AsignaEmpresa(new object[] { 1 })).Message);
            object datos;
            string error;
            proxy.ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error);
            proxy.ActualizarSalidas("NOM");
            proxy.AsignaEmpresa(new object[] { 1 });
        }

        [Fact]
        public void BuscarPathProgramaArregloAndGenerarRMT_Answer_AndRejectNonArrays()
        {
            AppServerProxy proxy = Conectar();
            object salida;
            proxy.BuscarPathProgramaArreglo(new object[] { "NOM" }, "-p", "A", "ana", out salida);
            Assert.Equal(new object[] { "NOM" }, (object[])salida);
            Assert.Equal(2, proxy.GenerarRMT(new object[] { 1, 2 }));
            // A plain string where the contract takes an array fails with a COMException whose
            // message names InvalidCastException.
            Assert.Contains("InvalidCastException", Assert.Throws<COMException>(() => proxy.BuscarPathProgramaArreglo("NOM", "", "", "", out salida)).Message);
            Assert.Contains("InvalidCastException", Assert.Throws<COMException>(() => proxy.GenerarRMT("NOM")).Message);
        }

        [Fact]
        public void EjecutarSQL_ReturnsResultArrayAndError()
        {
            object salida;
            string error;
            Assert.Equal(0, Conectar().EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])salida);
            Assert.Equal("", error);
        }

        [Fact]
        public void DataProvider_AppliesAndReadsBackUpdates()
        {
            AppServerProxy proxy = Conectar();
            object owner = "dueño";
            int errores, registros;
            // The server returns null here, and the proxy is expected to hand it back as
            // DBNull.Value.
            Assert.Same(DBNull.Value, proxy.AS_ApplyUpdates("Empleados", new object[] { 7, "Ana" }, -1, out errores, ref owner));
            object parametros = DBNull.Value;
            Assert.Equal(new object[] { 7, "Ana" }, (object[])proxy.AS_GetRecords("Empleados", -1, out registros, 0, null, ref parametros, ref owner));
            // RecsOut is the stored array's length, so the two-element delta gives 2; a delta that
            // is not an array would give 1.
            Assert.Equal(2, registros);
            // Params went in as DBNull.Value and is expected to come back by ref as an empty
            // string.
            Assert.Equal("", parametros);
            Assert.Contains("Empleados", ((string)proxy.AS_GetProviderNames()).Split(','));
            // A provider with no stored delta makes the server throw, and only the fault text is
            // expected as the exception message.
            Assert.Equal("No hay datos para el proveedor Nadie", Assert.Throws<COMException>(() => proxy.AS_GetRecords("Nadie", -1, out registros, 0, "", ref parametros, ref owner)).Message);
            object fila = new object[] { 1, new object[] { "a", 2 } };
            // The nested array inside the row must survive the round trip and compare equal
            // element by element.
            Assert.Equal(fila, proxy.AS_RowRequest("Empleados", fila, 0, ref owner));
        }

        [Fact]
        public void DataRequestGetParamsAndExecute_ForwardAndAnswer()
        {
            AppServerProxy proxy = Conectar();
            Assert.Equal(new object[] { "a", 1 }, proxy.AS_DataRequest("Empleados", new object[] { "a", 1 }));
            Assert.Equal(new object[] { "" }, proxy.AS_DataRequest("Empleados", DBNull.Value));
            object owner = new object[] { "dueño" };
            Assert.Equal(new object[] { "dueño" }, proxy.AS_GetParams("Empleados", ref owner));
            object parametros = new object[] { 3 };
            proxy.AS_Execute("Empleados", "UPDATE", ref parametros, ref owner);
        }

        [Fact]
        public void Dispose_WorksUnconnectedAndAfterUse()
        {
            // A proxy that never had Set_Appserver called must be disposable without throwing.
            new AppServerProxy().Dispose();
            AppServerProxy proxy = Conectar();
            proxy.BuscarFechaServidor();
            proxy.Dispose();
        }
    }

    public class ReconnectTests
    {
        /// <summary>
        /// This uses a port separate from the fixture's 8611, so closing this host leaves the
        /// shared server running.
        /// </summary>
        const string Direccion = "net.tcp://localhost:8612/AppServer";

        [Fact]
        public void DroppedSession_IsReopenedAndLoggedInAgain()
        {
            ServiceHost host = AppServerService.Abrir(Direccion);
            AppServerProxy proxy = new AppServerProxy();
            proxy.Set_Appserver("localhost:8612", "AppServer");
            object datos, owner = null, parametros = "";
            string error;
            int errores, registros;
            proxy.ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error);
            proxy.AS_ApplyUpdates("Reconexion", "fila", 0, out errores, ref owner);
            host.Close();
            host = AppServerService.Abrir(Direccion);
            // This succeeds only if the proxy reopened the session and logged in again, because a
            // fresh session has no user. The delta is still there because the table is static and
            // the host runs in the same process.
            Assert.Equal("fila", proxy.AS_GetRecords("Reconexion", -1, out registros, 0, "", ref parametros, ref owner));
            host.Close();
            host = AppServerService.Abrir(Direccion);
            Assert.Equal(0, proxy.EjecutarSQL(new object[] { 1 }, out datos, out error));
            host.Close();
            host = AppServerService.Abrir(Direccion);
            // ProgramLogin over a dropped session is expected to return 1 with an error text
            // instead of being recovered like the calls above. Set_Appserver then binds the proxy
            // again, so that the next login succeeds.
            Assert.Equal(1, proxy.ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error));
            Assert.NotEmpty(error);
            proxy.Set_Appserver("localhost:8612", "AppServer");
            proxy.ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error);
            host.Close();
            host = AppServerService.Abrir(Direccion);
            // After this sequence, the next dropped session is expected to fail with a
            // COMException ending in the inactivity message, instead of being reopened.
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", Assert.Throws<COMException>(() => proxy.Generic(new object[] { 1 }, out datos)).Message);
            proxy.Dispose();
            host.Close();
        }
    }
}
