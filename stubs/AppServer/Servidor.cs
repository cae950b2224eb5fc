// Plain stand-in for the app server, which is not to be had: it hosts the library's own contract
// over net.tcp and answers each call from its inputs, with no database behind it.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using KNmRstemBD.ServiceReference;

namespace AppServer
{
    // Mono's WCF sends a thrown FaultException as an internal error unless exception details are
    // included; with them, the client gets the fault's own message.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servidor : IAppServerWcf
    {
        private String usuario;
        private Object empresa;
        private List<String> proveedores = new List<String>();

        public static ServiceHost Abrir(int puerto, String servicio)
        {
            ServiceHost host = new ServiceHost(typeof(Servidor));
            host.AddServiceEndpoint(typeof(IAppServerWcf), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + puerto + "/" + servicio);
            host.Open();
            return host;
        }

        public static void Main(String[] args)
        {
            int puerto = args.Length > 0 ? int.Parse(args[0]) : 8095;
            String servicio = args.Length > 1 ? args[1] : "KNmRstemWCF";
            Abrir(puerto, servicio);
            Console.WriteLine("Escuchando en net.tcp://localhost:" + puerto + "/" + servicio);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Prints the call's line and refuses it with a fault when this session has not logged in.
        /// </summary>
        private void Registrar(String operacion, Object primero)
        {
            Console.WriteLine(operacion + " " + usuario + " " + primero);
            if (usuario == null)
            {
                throw new FaultException("Sesión no iniciada");
            }
        }

        private static Object Primero(Object[] arreglo)
        {
            return arreglo.Length > 0 ? arreglo[0] : null;
        }

        private void Usar(String proveedor)
        {
            if (!proveedores.Contains(proveedor)) proveedores.Add(proveedor);
        }

        public int ProgramLogin(Object[] pDataIN, out Object[] pDataOUT, out String pStError)
        {
            Console.WriteLine("ProgramLogin " + usuario + " " + Primero(pDataIN));
            String usuarioNuevo = Primero(pDataIN) as String;
            String clave = pDataIN.Length > 1 ? pDataIN[1] as String : null;
            if (String.IsNullOrEmpty(usuarioNuevo) || String.IsNullOrEmpty(clave))
            {
                pDataOUT = new Object[0];
                pStError = "Usuario o clave no válidos";
                return 1;
            }
            usuario = usuarioNuevo;
            pDataOUT = new Object[] { usuario };
            pStError = "";
            return 0;
        }

        public object AS_GetRecords(String ProviderName, int Count, out int RecsOut, int Options,
            String CommandText, ref Object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords", ProviderName);
            Usar(ProviderName);
            RecsOut = Params.Length;
            return System.Text.Encoding.UTF8.GetBytes(ProviderName + "|" + CommandText + "|" + String.Join(",", Params));
        }

        public object AS_ApplyUpdates(String ProviderName, object Delta, int MaxErrors, out int ErrorCount,
            ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates", ProviderName);
            Usar(ProviderName);
            ErrorCount = 0;
            OwnerData = Delta;
            return null;
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames", null);
            return String.Join(",", proveedores);
        }

        public object AS_GetParams(String ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams", ProviderName);
            return ProviderName + "|" + OwnerData;
        }

        public object AS_RowRequest(String ProviderName, Object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest", ProviderName);
            return Row;
        }

        public object AS_DataRequest(String ProviderName, Object[] Data)
        {
            Registrar("AS_DataRequest", ProviderName);
            return ProviderName + "|" + String.Join(",", Data);
        }

        public void AS_Execute(String ProviderName, String CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute", ProviderName);
            if (String.IsNullOrEmpty(CommandText))
            {
                throw new FaultException("Comando vacío");
            }
            OwnerData = ProviderName + "|" + CommandText;
        }

        public int Generic(Object[] pDataIN, out Object[] pDataOUT)
        {
            Registrar("Generic", Primero(pDataIN));
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor", null);
            return DateTime.Now;
        }

        public void ActualizarSalidas(String pStCodProg)
        {
            Registrar("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(Object[] pArrPrograma, String pStParams, String pStTipUsua,
            String pStCodUsua, out Object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo", Primero(pArrPrograma));
            pDataOUT = new Object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
            {
                pDataOUT[i] = pArrPrograma[i] + "|" + pStParams + "|" + pStTipUsua + "|" + pStCodUsua;
            }
        }

        public int GenerarRMT(Object[] pDataIN)
        {
            Registrar("GenerarRMT", Primero(pDataIN));
            return pDataIN.Length;
        }

        public void AsignaEmpresa(Object[] pDataIN)
        {
            Registrar("AsignaEmpresa", Primero(pDataIN));
            empresa = Primero(pDataIN);
        }

        public int EjecutarSQL(Object[] pDataIN, out Object[] pDataOUT, out String pStError)
        {
            Registrar("EjecutarSQL", Primero(pDataIN));
            if (String.IsNullOrEmpty(Primero(pDataIN) as String))
            {
                pDataOUT = new Object[0];
                pStError = "Sentencia vacía";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
