// Plain stand-in for the back-end application server behind IProviderContract (the WCF service
// IKNmProvsWCF), which can't be had here. Every answer is computed from the call's input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmProvsBD.ServiceReference;
using ValreviaDiscovery;

namespace ProviderServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ProviderService : IProviderContract
    {
        static readonly Dictionary<string, List<object>> registros = new Dictionary<string, List<object>>();
        static readonly Dictionary<string, object> parametros = new Dictionary<string, object>();
        string usuario;
        string empresa;

        public static ServiceHost Iniciar(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(ProviderService));
            KnownTypesBehavior.Apply(host.AddServiceEndpoint(typeof(IProviderContract), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/"));
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Iniciar(int.Parse(args[0]));
            Console.WriteLine("Servidor de aplicaciones en el puerto " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        void Sesion()
        {
            if (usuario == null) throw new FaultException("Sesión no iniciada, por favor ingrese nuevamente");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Debe ingresar el usuario";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = new object[] { usuario };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Sesion();
            lock (registros)
            {
                if (!registros.ContainsKey(ProviderName)) registros[ProviderName] = new List<object>();
                registros[ProviderName].Add(Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Sesion();
            object[] datos;
            lock (registros)
            {
                if (!registros.ContainsKey(ProviderName)) throw new FaultException("Proveedor inexistente: " + ProviderName);
                datos = registros[ProviderName].Take(Count == -1 ? int.MaxValue : Count).ToArray();
            }
            RecsOut = datos.Length;
            return datos;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Sesion();
            lock (registros) return registros[ProviderName][Convert.ToInt32(Row)];
        }

        public object AS_GetProviderNames()
        {
            Sesion();
            lock (registros) return string.Join(";", registros.Keys);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Sesion();
            if (string.IsNullOrEmpty(CommandText)) throw new FaultException("Debe ingresar el comando");
            lock (parametros) parametros[ProviderName] = Params;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Sesion();
            lock (parametros) return parametros[ProviderName];
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Sesion();
            return Data;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Sesion();
            return DateTime.Now;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Sesion();
            empresa = (string)pDataIN[0];
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = pArrPrograma.Select(codigo => (object)(empresa + "/" + codigo)).ToArray();
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Sesion();
            Console.WriteLine("Salida del programa " + pStCodProg);
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Sesion();
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Sesion();
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Debe ingresar la sentencia";
                return 1;
            }
            pDataOUT = pDataIN;
            return 0;
        }
    }
}
