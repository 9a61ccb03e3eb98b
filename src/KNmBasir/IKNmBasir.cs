/*
 * Declares the COM-visible contract, under a fixed GUID, for choosing the server, logging in, and
 * running generic, SQL and other server operations. KNmBasir implements it by forwarding each call
 * to a WCF service.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmBasirBD
{
    [ComVisible(true)]
    [Guid("368B827A-17F2-420F-939B-E31B08561329")]
    public interface IKNmBasir
    {
        void Set_Appserver(string pStServidor, string pStPuerto);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
