/*
 * Checks KNmRstem end to end against the in-process AppServer.Servidor over net.tcp, reading each
 * expected value off what that server does with its inputs. xUnit builds a new instance for every
 * test, so the constructor gives each test its own port, host and logged-in session, and Dispose
 * aborts that host afterwards. Lines the server prints are captured in consola, so a test can see
 * what reached the server. Reiniciar replaces the host on the same port, which drops the server's
 * per-session state and the client's open channel, to exercise how KNmRstem handles a lost
 * connection.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.Text;
using Xunit;

namespace KNmRstemBD.Tests
{
    /// <summary>
    /// Each test opens the stand-in app server in-process on a free loopback port, then does what
    /// the COM host does: creates KNmRstem, calls Set_Appserver and ProgramLogin.
    /// </summary>
    public class KNmRstemTests : IDisposable
    {
        private const String Servicio = "KNmRstemWCF";
        private const String Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        private readonly int puerto;
        private ServiceHost host;
        private readonly KNmRstem servidor = new KNmRstem();
        private readonly int login;
        private readonly Object loginSalida;
        private readonly StringWriter consola = new StringWriter();

        public KNmRstemTests()
        {
            // Binding to port 0 lets the system pick a free loopback port, and the listener is
            // stopped at once so the host can take that port.
            System.Net.Sockets.TcpListener libre = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((System.Net.IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = AppServer.Servidor.Abrir(puerto, Servicio);
            // Set before the login, so every Registrar line the in-process server prints, such as
            // "ActualizarSalidas usuario PRG01", lands in consola.
            Console.SetOut(consola);
            servidor.Set_Appserver("localhost:" + puerto, Servicio);
            String error;
            // Logging in here means every test starts with a session that has a user; without one,
            // the server refuses every other call with a fault.
            login = servidor.ProgramLogin(new Object[] { "usuario", "clave" }, out loginSalida, out error);
        }

        public void Dispose()
        {
            // Abort shuts the host down at once, without waiting for open sessions to close.
            host.Abort();
        }

        private void Reiniciar()
        {
            // The new host on the same port has no sessions, so the channel KNmRstem holds is dead
            // and the user logged in on the old host is gone.
            host.Abort();
            host = AppServer.Servidor.Abrir(puerto, Servicio);
        }

        [Fact]
        public void ProgramLogin_DevuelveUsuarioRechazaClaveVaciaYEntradaQueNoEsArreglo()
        {
            Assert.Equal(0, login);
            Assert.Equal(new Object[] { "usuario" }, (Object[])loginSalida);

            Object salida;
            String error;
            Assert.Equal(1, servidor.ProgramLogin(new Object[] { "usuario", "" }, out salida, out error));
            Assert.Equal("Usuario o clave no válidos", error);
            // A single string passed where an object array is expected must come back as a
            // COMException, not as a return code.
            Assert.Throws<System.Runtime.InteropServices.COMException>(
                () => servidor.ProgramLogin("usuario", out salida, out error));
        }

        [Fact]
        public void AS_GetRecords_EnviaTextoVacioYValorEnArregloYDevuelveParamsVacio()
        {
            int registros;
            Object parametros = 5;
            Object datosPropios = null;
            Object paquete = servidor.AS_GetRecords("dspEmpleados", -1, out registros, 0, null,
                ref parametros, ref datosPropios);
            // Traced through the server: a null CommandText joins as empty text and the value 5
            // arrives as a one-element Params array, which gives "dspEmpleados||5" and RecsOut 1.
            Assert.Equal("dspEmpleados||5", Encoding.UTF8.GetString((byte[])paquete));
            Assert.Equal(1, registros);
            // The server leaves Params as it got it, yet KNmRstem is expected to hand back an
            // empty string.
            Assert.Equal("", parametros);
        }

        [Fact]
        public void AS_ApplyUpdates_DevuelveDBNullYOwnerData()
        {
            int errores;
            byte[] delta = Encoding.UTF8.GetBytes("delta");
            Object datosPropios = null;
            // The server returns null, which KNmRstem is expected to turn into DBNull.Value, and
            // the delta comes back as OwnerData because the server copies it there.
            Assert.Equal(System.DBNull.Value, servidor.AS_ApplyUpdates("dspEmpleados", delta, 0, out errores, ref datosPropios));
            Assert.Equal(0, errores);
            Assert.Equal(delta, (byte[])datosPropios);
        }

        [Fact]
        public void LlamadasDeProveedor_ReenvianYMandanDBNullComoTextoVacio()
        {
            int errores;
            Object datosPropios = "propio";
            servidor.AS_ApplyUpdates("dspA", new byte[0], 0, out errores, ref datosPropios);
            // Only "dspA" is listed, because the session's provider list starts empty and
            // AS_ApplyUpdates is the only call so far that adds to it.
            Assert.Equal("dspA", servidor.AS_GetProviderNames());
            datosPropios = "propio";
            Assert.Equal("dspA|propio", servidor.AS_GetParams("dspA", ref datosPropios));
            byte[] fila = { 1, 2 };
            Assert.Equal(fila, (byte[])servidor.AS_RowRequest("dspA", fila, 0, ref datosPropios));
            // The server joins Data with commas, so "dspA|" shows that DBNull arrived carrying no
            // text.
            Assert.Equal("dspA|", servidor.AS_DataRequest("dspA", System.DBNull.Value));
            Assert.Equal("dspA|x,1", servidor.AS_DataRequest("dspA", new Object[] { "x", 1 }));
        }

        [Fact]
        public void AS_Execute_ReenviaYConvierteFallaDelServidorEnCOMException()
        {
            Object parametros = "";
            Object datosPropios = null;
            servidor.AS_Execute("dspA", "CERRAR", ref parametros, ref datosPropios);
            Assert.Equal("dspA|CERRAR", datosPropios);
            System.Runtime.InteropServices.COMException error = Assert.Throws<System.Runtime.InteropServices.COMException>(
                () => servidor.AS_Execute("dspA", "", ref parametros, ref datosPropios));
            // The message of the server's FaultException must survive as the message of the
            // COMException.
            Assert.Equal("Comando vacío", error.Message);
        }

        [Fact]
        public void Generic_MandaDBNullComoTextoVacio()
        {
            Object salida;
            // Generic returns the length of its input, so the result 1 and the echoed { "" } show
            // that DBNull was sent as a one-element array holding an empty string.
            Assert.Equal(1, servidor.Generic(System.DBNull.Value, out salida));
            Assert.Equal(new Object[] { "" }, (Object[])salida);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
        {
            // Client and server run on the same machine, so a one-minute window around the local
            // clock is enough.
            Assert.InRange(servidor.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void AyudasDePrograma_ReenvianAlServidor()
        {
            servidor.ActualizarSalidas("PRG01");
            servidor.AsignaEmpresa(new Object[] { "E01" });
            // These calls return nothing, so the captured server log is the only sign that they
            // reached the server under the logged-in user.
            Assert.Contains("ActualizarSalidas usuario PRG01", consola.ToString());
            Assert.Contains("AsignaEmpresa usuario E01", consola.ToString());
            Object salida;
            servidor.BuscarPathProgramaArreglo(new Object[] { "P1", "P2" }, "par", "T", "U", out salida);
            Assert.Equal(new Object[] { "P1|par|T|U", "P2|par|T|U" }, (Object[])salida);
            Assert.Equal(2, servidor.GenerarRMT(new Object[] { "a", "b" }));
        }

        [Fact]
        public void EjecutarSQL_ReenviaYDevuelveElErrorDeUnaSentenciaVacia()
        {
            Object salida;
            String error;
            Assert.Equal(0, servidor.EjecutarSQL(new Object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal(new Object[] { "SELECT 1" }, (Object[])salida);
            Assert.Equal(1, servidor.EjecutarSQL(new Object[] { "" }, out salida, out error));
            Assert.Equal("Sentencia vacía", error);
            // For the empty statement the server sets pDataOUT to a new empty array and pStError
            // to its message.
            Assert.Empty((Object[])salida);
        }

        [Fact]
        public void ConexionCaida_ReintentaConNuevoLoginOAvisaInactividad()
        {
            // The call after the first restart is expected to succeed, which needs KNmRstem to
            // reconnect and log in again, since the new host refuses calls from a session with no
            // user.
            Reiniciar();
            int registros;
            Object parametros = "p";
            Object datosPropios = null;
            Object paquete = servidor.AS_GetRecords("dspEmpleados", -1, out registros, 0, "cmd",
                ref parametros, ref datosPropios);
            Assert.Equal("dspEmpleados|cmd|p", Encoding.UTF8.GetString((byte[])paquete));

            // After a second restart the test expects a COMException whose message ends with the
            // inactivity text, not another call that quietly succeeds.
            Reiniciar();
            Object salida;
            System.Runtime.InteropServices.COMException error = Assert.Throws<System.Runtime.InteropServices.COMException>(
                () => servidor.Generic(new Object[] { "x" }, out salida));
            Assert.EndsWith(Inactividad, error.Message);
        }

        [Fact]
        public void Dispose_NoFallaConCanalSanoNiTrasConexionCaida()
        {
            // Disposing a healthy, logged-in instance must not throw.
            servidor.Dispose();

            KNmRstem otro = new KNmRstem();
            otro.Set_Appserver("localhost:" + puerto, Servicio);
            Object salida;
            String error;
            otro.ProgramLogin(new Object[] { "usuario", "clave" }, out salida, out error);
            // The restart leaves otro with a dead channel, so its Generic call must fail, and the
            // Dispose that follows must still not throw.
            Reiniciar();
            Assert.Throws<System.Runtime.InteropServices.COMException>(() => otro.Generic(new Object[] { "x" }, out salida));
            otro.Dispose();
        }
    }
}
