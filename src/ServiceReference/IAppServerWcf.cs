using System;
using System.ServiceModel;

namespace KNmRstemBD.ServiceReference
{
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(Namespace = "http://kactus", ConfigurationName = "ServiceReference.IKNmRstemWCF", SessionMode = SessionMode.Required)]
    public interface IAppServerWcf
    {

        [OperationContract(Action = "http://kactus/IKNmRstemWCF/AS_ApplyUpdates", ReplyAction = "http://kactus/IKNmRstemWCF/AS_ApplyUpdatesResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, 
            out int ErrorCount, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmRstemWCF/AS_GetRecords", ReplyAction = "http://kactus/IKNmRstemWCF/AS_GetRecordsResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, 
            string CommandText, ref object[] Params, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmRstemWCF/AS_DataRequest", ReplyAction = "http://kactus/IKNmRstemWCF/AS_DataRequestResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_DataRequest(string ProviderName, Object[] Data);

        [OperationContract(Action = "http://kactus/IKNmRstemWCF/AS_GetProviderNames", ReplyAction = "http://kactus/IKNmRstemWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();


        [OperationContract(Action = "http://kactus/IKNmRstemWCF/AS_GetParams", ReplyAction = "http://kactus/IKNmRstemWCF/AS_GetParamsResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);


        [OperationContract(Action = "http://kactus/IKNmRstemWCF/AS_RowRequest", ReplyAction = "http://kactus/IKNmRstemWCF/AS_RowRequestResponse")]
        [ServiceKnownType(typeof(object[]))]
        object AS_RowRequest(string ProviderName, Object Row, int RequestType, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmRstemWCF/AS_Execute", ReplyAction = "http://kactus/IKNmRstemWCF/AS_ExecuteResponse")]
        [ServiceKnownType(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmRstemWCF/ProgramLogin", ReplyAction = "http://kactus/IKNmRstemWCF/ProgramLoginResponse")]
        [ServiceKnownType(typeof(object[]))]
        int ProgramLogin(Object[] pDataIN, out Object[] pDataOUT, out string pStError);

        [OperationContract(Action = "http://kactus/IKNmRstemWCF/Generic", ReplyAction = "http://kactus/IKNmRstemWCF/GenericResponse")]
        [ServiceKnownType(typeof(object[]))]
        int Generic(Object[] pDataIN, out Object[] pDataOUT);

        [OperationContract(Action = "http://kactus/IKNmRstemWCF/BuscarFechaServidor", ReplyAction = "http://kactus/IKNmRstemWCF/BuscarFechaServidorResponse")]
        DateTime BuscarFechaServidor();

        [OperationContract(Action = "http://kactus/IKNmRstemWCF/ActualizarSalidas", ReplyAction = "http://kactus/IKNmRstemWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(String pStCodProg);

        [OperationContract(Action = "http://kactus/IKNmRstemWCF/BuscarPathProgramaArreglo", 
            ReplyAction = "http://kactus/IKNmRstemWCF/BuscarPathProgramaArregloResponse")]
        [ServiceKnownType(typeof(object[]))]
        void BuscarPathProgramaArreglo(
            Object[] pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, 
            out Object[] pDataOUT);

        [OperationContract(Action = "http://kactus/IKNmRstemWCF/GenerarRMT", 
            ReplyAction = "http://kactus/IKNmRstemWCF/GenerarRMTResponse")]
        [ServiceKnownType(typeof(object[]))]
        int GenerarRMT(
            Object[] pDataIN);

        [OperationContract(Action = "http://kactus/IKNmRstemWCF/AsignaEmpresa", 
            ReplyAction = "http://kactus/IKNmRstemWCF/AsignaEmpresaResponse")]
        [ServiceKnownType(typeof(object[]))]
        void AsignaEmpresa(
            Object[] pDataIN);

        [OperationContract(Action = "http://kactus/IKNmRstemWCF/EjecutarSQL", 
            ReplyAction = "http://kactus/IKNmRstemWCF/EjecutarSQLResponse")]
        [ServiceKnownType(typeof(object[]))]
        int EjecutarSQL(
            Object[] pDataIN, out Object[] pDataOUT, out String pStError);
    }
}
