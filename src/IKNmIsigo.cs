/*
 * Declares the COM-visible contract for the client proxy class in KNmIsigo.cs, which forwards each
 * call over a WCF channel. Arrays are typed as object here and are cast to object[] before they
 * reach the service contract. Set_Appserver has to be called first, so that a channel exists.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmIsigoBD
{
    [ComVisible(true)]
    [Guid("6BCF263F-2A70-42FE-8BA4-96B2182A67C4")]
    public interface IKNmIsigo
    {
        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN,out object pDataOUT,out string pStError);
        int ProcClientes(object pDataIn, out object pDataOut, out string pStError);
        int ProcProveedores(object pDataIn, out object pDataOut, out string pStError);
        int ProcTerceros(object pDataIn,out object pDataOut,out string pStError);
        int ProcMovContable(object pDataIn, out object pDataOut, out string pStError);
        /// <summary>
        /// Unlike the other methods, the error text is passed by ref, so the caller's value is sent
        /// to the server and replaced by the value that comes back.
        /// </summary>
        int Progreso(object pDataIn, out object pDataOut,ref string pStError);
    }
}
