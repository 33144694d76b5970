/*
 * COM-visible contract, under a fixed GUID, for the session-level calls that KNmPelco forwards to
 * the remote service. Data parameters are typed object so COM callers can pass variant arrays, and
 * the implementation casts them to the object[] the service contract expects.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmPelcoBD
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [GuidAttribute("134B0F2E-7AA9-416B-A890-0241BCDC3ACB")]
    public interface IKNmPelco
    {
        void Set_Appserver(string pStServidor, string pStPuerto);
        Int32 ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        Int32 Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        Int32 GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

   
}
