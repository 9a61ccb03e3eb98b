// Stand-in for the Kactus application server: the back end behind ServiceReference.IKNmBasirWCF,
// which can't be had here. It only lets KNmBasir's code run: every answer is computed from what it
// receives, the providers' rows are kept in memory and shared by all sessions, and there is no database.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using KNmBasirBD.ServiceReference;

namespace KNmBasirServer
{
    // IncludeExceptionDetailInFaults: Mono's dispatcher loses a FaultException thrown by an operation with out or ref parameters without it.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmBasirServer : IKNmBasirWCF
    {
        static readonly Dictionary<string, List<string>> gProveedores = new Dictionary<string, List<string>>();
        static readonly Dictionary<string, object> gParametros = new Dictionary<string, object>();
        // Empresa asignada y salidas registradas, por usuario.
        public static readonly Dictionary<string, string> Empresas = new Dictionary<string, string>();
        public static readonly List<string> Salidas = new List<string>();
        string gStUsuario;

        public static ServiceHost Abrir(int pPuerto)
        {
            ServiceHost lHost = new ServiceHost(typeof(KNmBasirServer));
            lHost.AddServiceEndpoint(typeof(IKNmBasirWCF), new NetTcpBinding(SecurityMode.Transport),
                "net.tcp://localhost:" + pPuerto + "/IKNmBasirWCF");
            lHost.Open();
            return lHost;
        }

        static void Main(string[] args)
        {
            ServiceHost lHost = Abrir(int.Parse(args[0]));
            Console.WriteLine(lHost.Description.Endpoints[0].Address);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        void Registra(string pStOperacion, object pArgumento)
        {
            Console.WriteLine(pStOperacion + " " + gStUsuario + " " + pArgumento);
            if (gStUsuario == null)
                throw new FaultException("Sesión no iniciada");
        }

        static string[] Filas(object pDatos)
        {
            return Encoding.UTF8.GetString((byte[])pDatos).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        static List<string> Proveedor(string pStNombre)
        {
            List<string> lFilas;
            if (!gProveedores.TryGetValue(pStNombre, out lFilas))
                throw new FaultException("Proveedor no encontrado: " + pStNombre);
            return lFilas;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string lStUsuario = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
            Console.WriteLine("ProgramLogin " + lStUsuario);
            pDataOUT = null;
            pStError = null;
            if (string.IsNullOrEmpty(lStUsuario) || pDataIN.Length < 2 || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "Usuario o clave no válidos";
                return 1;
            }
            gStUsuario = lStUsuario;
            pDataOUT = new object[] { gStUsuario };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registra("AS_ApplyUpdates", ProviderName);
            lock (gProveedores)
            {
                if (!gProveedores.ContainsKey(ProviderName))
                    gProveedores[ProviderName] = new List<string>();
                gProveedores[ProviderName].AddRange(Filas(Delta));
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registra("AS_GetRecords", ProviderName);
            lock (gProveedores)
            {
                List<string> lFilas = Proveedor(ProviderName);
                string[] lDevueltas = (Count == -1 ? lFilas : lFilas.Take(Count)).ToArray();
                RecsOut = lDevueltas.Length;
                return Encoding.UTF8.GetBytes(string.Join("\n", lDevueltas));
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registra("AS_DataRequest", ProviderName);
            return string.Join("\n", Data);
        }

        public object AS_GetProviderNames()
        {
            Registra("AS_GetProviderNames", null);
            lock (gProveedores)
                return string.Join("\n", gProveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registra("AS_GetParams", ProviderName);
            object lParams;
            lock (gProveedores)
                gParametros.TryGetValue(ProviderName, out lParams);
            return lParams;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registra("AS_RowRequest", ProviderName);
            lock (gProveedores)
                return Proveedor(ProviderName).Contains(Filas(Row).FirstOrDefault()) ? Row : null;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registra("AS_Execute", ProviderName);
            lock (gProveedores)
                gParametros[ProviderName] = Params;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registra("Generic", pDataIN.Length);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registra("BuscarFechaServidor", null);
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registra("ActualizarSalidas", pStCodProg);
            lock (Salidas)
                Salidas.Add(gStUsuario + " " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registra("BuscarPathProgramaArreglo", pArrPrograma.Length);
            pDataOUT = pArrPrograma.Select(pPrograma => (object)(pPrograma + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registra("GenerarRMT", pDataIN.Length);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registra("AsignaEmpresa", pDataIN[0]);
            lock (Empresas)
                Empresas[gStUsuario] = pDataIN[0] as string;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string lStSql = pDataIN[0] as string;
            Registra("EjecutarSQL", lStSql);
            pDataOUT = null;
            pStError = null;
            if (string.IsNullOrEmpty(lStSql))
            {
                pStError = "Sentencia SQL vacía";
                return 1;
            }
            pDataOUT = new object[] { lStSql, gStUsuario };
            return 0;
        }
    }
}
