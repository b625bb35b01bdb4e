// Stand-in for the application server that KNmRneno reaches over WCF, which can't be had here.
// It serves IAppServerService on net.tcp://127.0.0.1:PORT/ and builds each answer from the call's own inputs.
// Usage: AppServer.exe PORT PROVIDER...
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmRnenoBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        public static string[] Providers;
        private string user;

        private static string Text(object value)
        {
            return value == null ? "null" : value is object[] ? "{" + string.Join(",", ((object[])value).Select(Text)) + "}" : Convert.ToString(value);
        }

        private static void Print(string operation, params object[] inputs)
        {
            Console.WriteLine(operation + " " + string.Join(" ", inputs.Select(Text)));
        }

        private void Check(string operation, params object[] inputs)
        {
            Print(operation, inputs);
            if (user == null)
            {
                throw new FaultException(operation + ": login required");
            }
        }

        private void CheckProvider(string operation, string ProviderName, params object[] inputs)
        {
            Check(operation, new object[] { ProviderName }.Concat(inputs).ToArray());
            if (!Providers.Contains(ProviderName))
            {
                throw new FaultException("Unknown provider " + ProviderName);
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Print("ProgramLogin", (object)pDataIN);
            string name = Convert.ToString(pDataIN[0]);
            if (name == "")
            {
                pDataOUT = new object[0];
                pStError = "User is missing";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public object AS_GetProviderNames()
        {
            Check("AS_GetProviderNames");
            return string.Join(",", Providers);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            CheckProvider("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
            string records = string.Join("|", new object[] { ProviderName, CommandText }.Concat(Params).Select(Text));
            RecsOut = Count;
            Params = new object[] { Params.Length };
            return records;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            CheckProvider("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            CheckProvider("AS_GetParams", ProviderName);
            return ProviderName;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            CheckProvider("AS_DataRequest", ProviderName, (object)Data);
            return Data.Length;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            CheckProvider("AS_RowRequest", ProviderName, Row, RequestType);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            CheckProvider("AS_Execute", ProviderName, CommandText, Params);
            Params = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Check("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Check("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Check("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Check("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public DateTime BuscarFechaServidor()
        {
            Check("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Check("ActualizarSalidas", pStCodProg);
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Check("AsignaEmpresa", (object)pDataIN);
        }

        public static void Main(string[] args)
        {
            Providers = args.Skip(1).ToArray();
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + args[0] + "/");
            host.Open();
            Console.WriteLine("Listening on port " + args[0] + " for " + string.Join(",", Providers));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
