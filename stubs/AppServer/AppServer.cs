// Plain stand-in for the application server, which can't be had here. It hosts the contract of
// src/ServiceReference/IAppService.cs at net.tcp://localhost:PORT/ without security, one instance per
// session, and answers from one in-memory SQLite database shared by all sessions (a provider is a
// table). It prints "listening on PORT", then one line per call, and runs until killed.
// Start: mono AppServer.exe PORT USER PASSWORD
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using KNmRdeliBD.ServiceReference;
using Mono.Data.Sqlite;

namespace AppServer
{
    public class AppServer : IAppService
    {
        static string User, Password;
        static SqliteConnection Db;
        bool loggedIn;

        static void Main(string[] args)
        {
            User = args[1];
            Password = args[2];
            Db = new SqliteConnection("Data Source=:memory:");
            Db.Open();
            var host = new ServiceHost(typeof(AppServer));
            host.AddServiceEndpoint(typeof(IAppService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + args[0] + "/");
            host.Description.Behaviors.Add(new FaultBehavior());
            host.Open();
            Console.WriteLine("listening on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Prints the call, then refuses it when its session has not logged in.
        /// </summary>
        void Call(string name, params object[] args)
        {
            Console.WriteLine(name + " " + string.Join(" ", args.Select(a => a is object[] ? string.Join(",", ((object[])a).Select(Text)) : Text(a))));
            if (name != "ProgramLogin" && !loggedIn)
                throw new Exception("Sesión no iniciada");
        }

        static string Text(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Runs sql with values as its ? parameters and gives the rows read, or null for a statement
        /// with no result, whose changed rows go to changed.
        /// </summary>
        static List<object[]> Run(string sql, IEnumerable<object> values, out int changed)
        {
            lock (Db)
                using (var cmd = new SqliteCommand(sql, Db))
                {
                    foreach (var v in values)
                        cmd.Parameters.Add(new SqliteParameter { Value = v });
                    using (var reader = cmd.ExecuteReader())
                    {
                        changed = reader.RecordsAffected;
                        if (reader.FieldCount == 0)
                            return null;
                        var rows = new List<object[]>();
                        while (reader.Read())
                        {
                            var row = new object[reader.FieldCount];
                            reader.GetValues(row);
                            rows.Add(row.Select(v => v is DBNull ? null : v).ToArray());
                        }
                        return rows;
                    }
                }
        }

        static string Line(object[] row)
        {
            return string.Join("\t", row.Select(Text));
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("ProgramLogin", (object)pDataIN);
            loggedIn = pDataIN.Length == 2 && Text(pDataIN[0]) == User && Text(pDataIN[1]) == Password;
            pDataOUT = loggedIn ? new object[] { User } : new object[0];
            pStError = loggedIn ? "" : "Usuario o clave incorrectos";
            return loggedIn ? 0 : 1;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", (object)pDataIN);
            pDataOUT = new object[0];
            pStError = "";
            try
            {
                int changed;
                var rows = Run(Text(pDataIN[0]), pDataIN.Skip(1), out changed);
                if (rows == null)
                    return changed;
                pDataOUT = rows.SelectMany(r => r).ToArray();
                return rows.Count;
            }
            catch (SqliteException e)
            {
                pStError = e.Message;
                return -1;
            }
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            return string.Join(",", Run("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name", new object[0], out _).Select(r => r[0]));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName, OwnerData);
            return string.Join(",", Run("SELECT name FROM pragma_table_info(?)", new object[] { ProviderName }, out _).Select(r => r[0]));
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            string sql = CommandText == "" ? "SELECT * FROM " + Quote(ProviderName) : CommandText;
            bool none = Params == null || (Params.Length == 1 && Text(Params[0]) == "");
            var rows = Run(sql, none ? new object[0] : Params, out _) ?? new List<object[]>();
            var sent = rows.Take(Count > 0 ? Count : rows.Count).Select(Line).ToList();
            RecsOut = sent.Count;
            return string.Join("\n", sent);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return string.Join("\n", Run("SELECT * FROM " + Quote(ProviderName) + " WHERE rowid = ?", new[] { Row }, out _).Select(Line));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName, Data);
            return string.Join(",", Data.Select(Text));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Run(CommandText, Params == null ? new object[0] : new[] { Params }, out _);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            var errors = new List<string>();
            foreach (var line in Text(Delta).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var values = line.Split('\t');
                try
                {
                    Run("INSERT INTO " + Quote(ProviderName) + " VALUES (" + string.Join(", ", values.Select(v => "?")) + ")", values, out _);
                }
                catch (SqliteException e)
                {
                    errors.Add(e.Message);
                }
            }
            ErrorCount = errors.Count;
            return errors.Count == 0 ? null : string.Join("\n", errors);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)(Text(p) + ".exe " + pStParams)).ToArray();
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", (object)pDataIN);
        }
    }

    /// <summary>
    /// Sends every exception as a fault that a .NET client receives; Mono's own fault reply never
    /// reaches it.
    /// </summary>
    class FaultBehavior : IServiceBehavior, IErrorHandler
    {
        public void AddBindingParameters(ServiceDescription description, ServiceHostBase host, Collection<ServiceEndpoint> endpoints, BindingParameterCollection parameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription description, ServiceHostBase host)
        {
            foreach (ChannelDispatcher dispatcher in host.ChannelDispatchers)
                dispatcher.ErrorHandlers.Add(this);
        }

        public void Validate(ServiceDescription description, ServiceHostBase host)
        {
        }

        public bool HandleError(Exception error)
        {
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            fault = Message.CreateMessage(version, MessageFault.CreateFault(FaultCode.CreateSenderFaultCode("Error", "urn:appserver"), error.Message), null);
            fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
        }
    }
}
