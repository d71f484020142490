namespace BrareRex {
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddTabularDataImportFile", WrapperNamespace="http://namespace.valvovo.nl/Insight/TabularData/", IsWrapped=true)]
    public partial class AddTabularDataImportFileRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://namespace.valvovo.nl/Insight/TabularData/", Order=0)]
        public System.Guid templateIdentifier;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://namespace.valvovo.nl/Insight/TabularData/", Order=1)]
        public string filename;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://namespace.valvovo.nl/Insight/TabularData/", Order=2)]
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] binaryTabularData;
        
        public AddTabularDataImportFileRequest() {
        }
        
        public AddTabularDataImportFileRequest(System.Guid templateIdentifier, string filename, byte[] binaryTabularData) {
            this.templateIdentifier = templateIdentifier;
            this.filename = filename;
            this.binaryTabularData = binaryTabularData;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddTabularDataImportFileResponse", WrapperNamespace="http://namespace.valvovo.nl/Insight/TabularData/", IsWrapped=true)]
    public partial class AddTabularDataImportFileResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://namespace.valvovo.nl/Insight/TabularData/", Order=0)]
        public System.Guid AddTabularDataImportFileResult;
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://namespace.valvovo.nl/Insight/TabularData/")]
    public partial class UploadConfiguration {
        
        private string localFilePathField;
        
        private System.Guid templateIdentifierField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string LocalFilePath {
            get {
                return this.localFilePathField;
            }
            set {
                this.localFilePathField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public System.Guid TemplateIdentifier {
            get {
                return this.templateIdentifierField;
            }
            set {
                this.templateIdentifierField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://namespace.valvovo.nl/Insight/TabularData/", ConfigurationName="ITabularDataServiceSoap")]
    public interface ITabularDataServiceSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.valvovo.nl/Insight/TabularData/AddTabularDataImportFile", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AddTabularDataImportFileResponse AddTabularDataImportFile(AddTabularDataImportFileRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.valvovo.nl/Insight/TabularData/GetUploadToolConfiguration", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        UploadConfiguration[] GetUploadToolConfiguration();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://namespace.valvovo.nl/Insight/TabularData/GetServiceVersion", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        int GetServiceVersion(int uploadToolVersion);
    }
}
