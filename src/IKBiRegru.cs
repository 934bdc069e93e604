/*
 * Declares the COM interface, with a fixed GUID, through which COM clients reach the login,
 * generic-call and system members that KBiRegru forwards to its service.
 */
using System;
using System.Runtime.InteropServices;


namespace KBiRegruBD
{
    [ComVisible(true), Guid("56A41E65-67F3-415D-9C5F-4E07CEF7D68C")]
    public interface IKBiRegru
    {
        void Set_Appserver(string valueA, string valueB);
        /// <summary>
        /// The input must be an object[]; connection errors and timeouts come back as result 0 with
        /// error text instead of an exception.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);

        //Funciones de sistema
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
