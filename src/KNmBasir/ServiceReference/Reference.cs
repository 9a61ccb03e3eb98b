using System;
using System.ServiceModel;

namespace KNmBasirBD.ServiceReference
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0"), System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceReference.IKNmBasirWCF", SessionMode=System.ServiceModel.SessionMode.Required, Namespace="http://kactus")]
    public interface IKNmBasirWCF
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmBasirWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmBasirWCF/AS_ApplyUpdatesResponse"), System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmBasirWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmBasirWCF/AS_GetRecordsResponse"), System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmBasirWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmBasirWCF/AS_DataRequestResponse"), System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmBasirWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmBasirWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmBasirWCF/AS_GetParams", ReplyAction="http://kactus/IKNmBasirWCF/AS_GetParamsResponse"), System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmBasirWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmBasirWCF/AS_RowRequestResponse"), System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmBasirWCF/AS_Execute", ReplyAction="http://kactus/IKNmBasirWCF/AS_ExecuteResponse"), System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmBasirWCF/ProgramLogin", ReplyAction="http://kactus/IKNmBasirWCF/ProgramLoginResponse"), System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmBasirWCF/Generic", ReplyAction="http://kactus/IKNmBasirWCF/GenericResponse"), System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmBasirWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmBasirWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmBasirWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmBasirWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmBasirWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmBasirWCF/BuscarPathProgramaArregloResponse"), System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmBasirWCF/GenerarRMT", ReplyAction="http://kactus/IKNmBasirWCF/GenerarRMTResponse"), System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmBasirWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmBasirWCF/AsignaEmpresaResponse"), System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmBasirWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmBasirWCF/EjecutarSQLResponse"), System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);    
    }
}
