using System;
using KNmRstemBD;

namespace Cliente
{
    /// <summary>
    /// Does the COM host's part: creates KNmRstem, points it at the app server, logs in and reads.
    /// Arguments: server (localhost:8095), service (KNmRstemWCF), user, password.
    /// </summary>
    public class Programa
    {
        public static int Main(String[] args)
        {
            KNmRstem servidor = new KNmRstem();
            servidor.Set_Appserver(args[0], args[1]);
            Object salida;
            String error;
            int retorno = servidor.ProgramLogin(new Object[] { args[2], args[3] }, out salida, out error);
            Console.WriteLine("ProgramLogin: " + retorno);
            if (retorno == 1)
            {
                Console.WriteLine(error);
                servidor.Dispose();
                return 1;
            }
            Console.WriteLine("Fecha del servidor: " + servidor.BuscarFechaServidor());
            int registros;
            Object parametros = System.DBNull.Value;
            Object datosPropios = null;
            Object paquete = servidor.AS_GetRecords("dspEmpleados", -1, out registros, 0, null,
                ref parametros, ref datosPropios);
            Console.WriteLine("Registros de dspEmpleados (" + registros + "): "
                + System.Text.Encoding.UTF8.GetString((byte[])paquete));
            servidor.Dispose();
            return 0;
        }
    }
}
