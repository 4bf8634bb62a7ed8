/*
 * COM-visible contract a COM client uses to reach the remote application service. Set_Appserver
 * prepares the connection, ProgramLogin authenticates, and the other operations exchange object
 * arrays with the server.
 */
using System;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace KNmRdeliBD
{
    [ComVisible(true)]
    [Guid("DBE9C7EA-A51A-43CB-B0BE-2C219CF32D94")]
    public interface IKNmRdeli
    {
        void Set_Appserver(string valueA, string valueB);
        /// <summary>
        /// The implementation keeps this input so it can log in again after the connection drops.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
