// Stand-in for the application server. It serves IKNmIsigoWCF on net.tcp so that KNmIsigo has a
// server to reach: it keeps each session's login and company and, for the whole server, the data
// packets applied to each provider, and answers every other call from what it received.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using KNmIsigoBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmIsigoWCF : IKNmIsigoWCF
    {
        static readonly Dictionary<string, object> providers = new Dictionary<string, object>();

        string user = null;
        object[] company = null;

        /// <summary>
        /// Opens the server at net.tcp://{host}:{port}/IKNmIsigoWCF, the address ServiceWrapper builds.
        /// </summary>
        public static ServiceHost Open(string host, string port)
        {
            ServiceHost serviceHost = new ServiceHost(typeof(KNmIsigoWCF));
            serviceHost.AddServiceEndpoint(typeof(IKNmIsigoWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://" + host + ":" + port + "/IKNmIsigoWCF");
            serviceHost.Open();
            return serviceHost;
        }

        static void Main(string[] args)
        {
            Open(args[0], args[1]);
            Console.WriteLine("Servidor de aplicaciones (sustituto) en net.tcp://" + args[0] + ":" + args[1] + "/IKNmIsigoWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        static string Describe(object value)
        {
            if (value == null) return "null";
            if (value is string) return "\"" + value + "\"";
            if (value is byte[]) return "byte[" + ((byte[])value).Length + "]";
            object[] items = value as object[];
            if (items == null) return value.ToString();
            return "[" + string.Join(", ", Array.ConvertAll(items, Describe)) + "]";
        }

        /// <summary>
        /// Prints the call and what it received; a session with no login gets a fault instead.
        /// </summary>
        void Receive(string operation, params object[] received)
        {
            Console.WriteLine(operation + " usuario=" + Describe(user) + " empresa=" + Describe(company) + ": " + Describe(received));
            if (user == null)
            {
                throw new FaultException("No hay una sesión iniciada: llame primero a ProgramLogin");
            }
        }

        static object Packet(string ProviderName)
        {
            lock (providers)
            {
                object packet;
                providers.TryGetValue(ProviderName, out packet);
                return packet;
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Receive("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (providers)
            {
                providers[ProviderName] = Delta;
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Receive("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            object packet = Packet(ProviderName);
            RecsOut = packet == null ? 0 : 1;
            return packet;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Receive("AS_DataRequest", ProviderName, Data);
            return Describe(Data);
        }

        public object AS_GetProviderNames()
        {
            Receive("AS_GetProviderNames");
            lock (providers)
            {
                return Describe(new List<object>(providers.Keys).ToArray());
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Receive("AS_GetParams", ProviderName, OwnerData);
            return Describe(new object[] { ProviderName, OwnerData });
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Receive("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Packet(ProviderName);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Receive("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Params = CommandText;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin usuario=" + Describe(pDataIN[0]));
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pDataOUT = null;
                pStError = "El usuario no puede estar vacío";
                return 1;
            }
            user = (string)pDataIN[0];
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Receive("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataOUT.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Receive("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Receive("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Receive("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Receive("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Receive("AsignaEmpresa", pDataIN);
            company = pDataIN;
        }

        int Answer(string operation, object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Receive(operation, pDataIn);
            pDataOut = pDataIn;
            pStError = "";
            return pDataOut.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            return Answer("EjecutarSQL", pDataIN, out pDataOUT, out pStError);
        }

        public int ProcClientes(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Answer("ProcClientes", pDataIn, out pDataOut, out pStError);
        }

        public int ProcProveedores(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Answer("ProcProveedores", pDataIn, out pDataOut, out pStError);
        }

        public int ProcTerceros(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Answer("ProcTerceros", pDataIn, out pDataOut, out pStError);
        }

        public int ProcMovContable(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Answer("ProcMovContable", pDataIn, out pDataOut, out pStError);
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, ref string pStError)
        {
            Receive("Progreso", pDataIn, pStError);
            pDataOut = pDataIn;
            return pDataOut.Length;
        }
    }
}
