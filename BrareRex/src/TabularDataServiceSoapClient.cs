namespace BrareRex {
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class TabularDataServiceSoapClient : System.ServiceModel.ClientBase<ITabularDataServiceSoap>, ITabularDataServiceSoap {
        
        public TabularDataServiceSoapClient() {
        }
        
        public TabularDataServiceSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public TabularDataServiceSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public TabularDataServiceSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public TabularDataServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AddTabularDataImportFileResponse ITabularDataServiceSoap.AddTabularDataImportFile(AddTabularDataImportFileRequest request) {
            return base.Channel.AddTabularDataImportFile(request);
        }
        
        public System.Guid AddTabularDataImportFile(System.Guid templateIdentifier, string filename, byte[] binaryTabularData) {
            AddTabularDataImportFileRequest inValue = new AddTabularDataImportFileRequest();
            inValue.templateIdentifier = templateIdentifier;
            inValue.filename = filename;
            inValue.binaryTabularData = binaryTabularData;
            AddTabularDataImportFileResponse retVal = ((ITabularDataServiceSoap)(this)).AddTabularDataImportFile(inValue);
            return retVal.AddTabularDataImportFileResult;
        }
        
        public UploadConfiguration[] GetUploadToolConfiguration() {
            return base.Channel.GetUploadToolConfiguration();
        }
        
        public int GetServiceVersion(int uploadToolVersion) {
            return base.Channel.GetServiceVersion(uploadToolVersion);
        }
    }
}
