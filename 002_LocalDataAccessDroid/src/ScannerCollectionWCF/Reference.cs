namespace LocalDataAccess.Droid.ScannerCollectionWCF {
    using System;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ExportClientDatabaseCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public ExportClientDatabaseCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public byte[] dataReturned {
            get {
                this.RaiseExceptionIfNecessary();
                return ((byte[])(this.results[0]));
            }
        }
        
        public string errorMessage {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[1]));
            }
        }
        
        public bool errorFound {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[2]));
            }
        }
        
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[3]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ValidClientNumberCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public ValidClientNumberCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ScannerCollectionWCFClient : System.ServiceModel.ClientBase<IScannerCollectionWCF>, IScannerCollectionWCF {
        
        private System.ServiceModel.ClientBase<IScannerCollectionWCF>.BeginOperationDelegate onBeginExportDatabaseDelegate;
        
        private System.ServiceModel.ClientBase<IScannerCollectionWCF>.EndOperationDelegate onEndExportDatabaseDelegate;
        
        private System.Threading.SendOrPostCallback onExportDatabaseCompletedDelegate;

        private System.ServiceModel.ClientBase<IScannerCollectionWCF>.BeginOperationDelegate onBeginExportClientDatabaseDelegate;
        
        private System.ServiceModel.ClientBase<IScannerCollectionWCF>.EndOperationDelegate onEndExportClientDatabaseDelegate;
        
        private System.Threading.SendOrPostCallback onExportClientDatabaseCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IScannerCollectionWCF>.BeginOperationDelegate onBeginImportDatabaseDelegate;
        
        private System.ServiceModel.ClientBase<IScannerCollectionWCF>.EndOperationDelegate onEndImportDatabaseDelegate;
        
        private System.Threading.SendOrPostCallback onImportDatabaseCompletedDelegate;

        private System.ServiceModel.ClientBase<IScannerCollectionWCF>.BeginOperationDelegate onBeginTestDelegate;
        
        private System.ServiceModel.ClientBase<IScannerCollectionWCF>.EndOperationDelegate onEndTestDelegate;
        
        private System.Threading.SendOrPostCallback onTestCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IScannerCollectionWCF>.BeginOperationDelegate onBeginValidClientNumberDelegate;
        
        private System.ServiceModel.ClientBase<IScannerCollectionWCF>.EndOperationDelegate onEndValidClientNumberDelegate;
        
        private System.Threading.SendOrPostCallback onValidClientNumberCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IScannerCollectionWCF>.BeginOperationDelegate onBeginOpenDelegate;
        
        private System.ServiceModel.ClientBase<IScannerCollectionWCF>.EndOperationDelegate onEndOpenDelegate;
        
        private System.Threading.SendOrPostCallback onOpenCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IScannerCollectionWCF>.BeginOperationDelegate onBeginCloseDelegate;
        
        private System.ServiceModel.ClientBase<IScannerCollectionWCF>.EndOperationDelegate onEndCloseDelegate;
        
        private System.Threading.SendOrPostCallback onCloseCompletedDelegate;
        
        public ScannerCollectionWCFClient() {
        }
        
        public ScannerCollectionWCFClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ScannerCollectionWCFClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ScannerCollectionWCFClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ScannerCollectionWCFClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public System.Net.CookieContainer CookieContainer {
            get {
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                if ((httpCookieContainerManager != null)) {
                    return httpCookieContainerManager.CookieContainer;
                }
                else {
                    return null;
                }
            }
            set {
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                if ((httpCookieContainerManager != null)) {
                    httpCookieContainerManager.CookieContainer = value;
                }
                else {
                    throw new System.InvalidOperationException("Unable to set the CookieContainer. Please make sure the binding contains an HttpC" +
                            "ookieContainerBindingElement.");
                }
            }
        }
        
        public event System.EventHandler<ExportDatabaseCompletedEventArgs> ExportDatabaseCompleted;

        public event System.EventHandler<ExportClientDatabaseCompletedEventArgs> ExportClientDatabaseCompleted;
        
        public event System.EventHandler<ImportDatabaseCompletedEventArgs> ImportDatabaseCompleted;

        public event System.EventHandler<TestCompletedEventArgs> TestCompleted;
        
        public event System.EventHandler<ValidClientNumberCompletedEventArgs> ValidClientNumberCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> OpenCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CloseCompleted;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IScannerCollectionWCF.BeginExportDatabase(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginExportDatabase(callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        byte[] IScannerCollectionWCF.EndExportDatabase(out byte[] contents, out string errorMessage, out bool errorFound, System.IAsyncResult result) {
            return base.Channel.EndExportDatabase(out contents, out errorMessage, out errorFound, result);
        }
        
        private System.IAsyncResult OnBeginExportDatabase(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((IScannerCollectionWCF)(this)).BeginExportDatabase(callback, asyncState);
        }
        
        private object[] OnEndExportDatabase(System.IAsyncResult result) {
            byte[] contents = base.GetDefaultValueForInitialization<byte[]>();
            string errorMessage = base.GetDefaultValueForInitialization<string>();
            bool errorFound = base.GetDefaultValueForInitialization<bool>();
            byte[] retVal = ((IScannerCollectionWCF)(this)).EndExportDatabase(out contents, out errorMessage, out errorFound, result);
            return new object[] {
                    contents,
                    errorMessage,
                    errorFound,
                    retVal};
        }
        
        private void OnExportDatabaseCompleted(object state) {
            if ((this.ExportDatabaseCompleted != null)) {
                System.ServiceModel.ClientBase<IScannerCollectionWCF>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IScannerCollectionWCF>.InvokeAsyncCompletedEventArgs)(state));
                this.ExportDatabaseCompleted(this, new ExportDatabaseCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ExportDatabaseAsync() {
            this.ExportDatabaseAsync(null);
        }
        
        public void ExportDatabaseAsync(object userState) {
            if ((this.onBeginExportDatabaseDelegate == null)) {
                this.onBeginExportDatabaseDelegate = new System.ServiceModel.ClientBase<IScannerCollectionWCF>.BeginOperationDelegate(this.OnBeginExportDatabase);
            }
            if ((this.onEndExportDatabaseDelegate == null)) {
                this.onEndExportDatabaseDelegate = new System.ServiceModel.ClientBase<IScannerCollectionWCF>.EndOperationDelegate(this.OnEndExportDatabase);
            }
            if ((this.onExportDatabaseCompletedDelegate == null)) {
                this.onExportDatabaseCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnExportDatabaseCompleted);
            }
            base.InvokeAsync(this.onBeginExportDatabaseDelegate, null, this.onEndExportDatabaseDelegate, this.onExportDatabaseCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IScannerCollectionWCF.BeginExportClientDatabase(string clientNumber, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginExportClientDatabase(clientNumber, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool IScannerCollectionWCF.EndExportClientDatabase(out byte[] dataReturned, out string errorMessage, out bool errorFound, System.IAsyncResult result) {
            return base.Channel.EndExportClientDatabase(out dataReturned, out errorMessage, out errorFound, result);
        }
        
        private System.IAsyncResult OnBeginExportClientDatabase(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string clientNumber = ((string)(inValues[0]));
            return ((IScannerCollectionWCF)(this)).BeginExportClientDatabase(clientNumber, callback, asyncState);
        }
        
        private object[] OnEndExportClientDatabase(System.IAsyncResult result) {
            byte[] dataReturned = base.GetDefaultValueForInitialization<byte[]>();
            string errorMessage = base.GetDefaultValueForInitialization<string>();
            bool errorFound = base.GetDefaultValueForInitialization<bool>();
            bool retVal = ((IScannerCollectionWCF)(this)).EndExportClientDatabase(out dataReturned, out errorMessage, out errorFound, result);
            return new object[] {
                    dataReturned,
                    errorMessage,
                    errorFound,
                    retVal};
        }
        
        private void OnExportClientDatabaseCompleted(object state) {
            if ((this.ExportClientDatabaseCompleted != null)) {
                System.ServiceModel.ClientBase<IScannerCollectionWCF>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IScannerCollectionWCF>.InvokeAsyncCompletedEventArgs)(state));
                this.ExportClientDatabaseCompleted(this, new ExportClientDatabaseCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ExportClientDatabaseAsync(string clientNumber) {
            this.ExportClientDatabaseAsync(clientNumber, null);
        }
        
        public void ExportClientDatabaseAsync(string clientNumber, object userState) {
            if ((this.onBeginExportClientDatabaseDelegate == null)) {
                this.onBeginExportClientDatabaseDelegate = new System.ServiceModel.ClientBase<IScannerCollectionWCF>.BeginOperationDelegate(this.OnBeginExportClientDatabase);
            }
            if ((this.onEndExportClientDatabaseDelegate == null)) {
                this.onEndExportClientDatabaseDelegate = new System.ServiceModel.ClientBase<IScannerCollectionWCF>.EndOperationDelegate(this.OnEndExportClientDatabase);
            }
            if ((this.onExportClientDatabaseCompletedDelegate == null)) {
                this.onExportClientDatabaseCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnExportClientDatabaseCompleted);
            }
            base.InvokeAsync(this.onBeginExportClientDatabaseDelegate, new object[] {
                        clientNumber}, this.onEndExportClientDatabaseDelegate, this.onExportClientDatabaseCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IScannerCollectionWCF.BeginImportDatabase(byte[] clientDatabaseContents, string clientNumber, string storeNumber, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginImportDatabase(clientDatabaseContents, clientNumber, storeNumber, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool IScannerCollectionWCF.EndImportDatabase(out string errorMessage, System.IAsyncResult result) {
            return base.Channel.EndImportDatabase(out errorMessage, result);
        }
        
        private System.IAsyncResult OnBeginImportDatabase(object[] inValues, System.AsyncCallback callback, object asyncState) {
            byte[] clientDatabaseContents = ((byte[])(inValues[0]));
            string clientNumber = ((string)(inValues[1]));
            string storeNumber = ((string)(inValues[2]));
            return ((IScannerCollectionWCF)(this)).BeginImportDatabase(clientDatabaseContents, clientNumber, storeNumber, callback, asyncState);
        }
        
        private object[] OnEndImportDatabase(System.IAsyncResult result) {
            string errorMessage = base.GetDefaultValueForInitialization<string>();
            bool retVal = ((IScannerCollectionWCF)(this)).EndImportDatabase(out errorMessage, result);
            return new object[] {
                    errorMessage,
                    retVal};
        }
        
        private void OnImportDatabaseCompleted(object state) {
            if ((this.ImportDatabaseCompleted != null)) {
                System.ServiceModel.ClientBase<IScannerCollectionWCF>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IScannerCollectionWCF>.InvokeAsyncCompletedEventArgs)(state));
                this.ImportDatabaseCompleted(this, new ImportDatabaseCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ImportDatabaseAsync(byte[] clientDatabaseContents, string clientNumber, string storeNumber) {
            this.ImportDatabaseAsync(clientDatabaseContents, clientNumber, storeNumber, null);
        }
        
        public void ImportDatabaseAsync(byte[] clientDatabaseContents, string clientNumber, string storeNumber, object userState) {
            if ((this.onBeginImportDatabaseDelegate == null)) {
                this.onBeginImportDatabaseDelegate = new System.ServiceModel.ClientBase<IScannerCollectionWCF>.BeginOperationDelegate(this.OnBeginImportDatabase);
            }
            if ((this.onEndImportDatabaseDelegate == null)) {
                this.onEndImportDatabaseDelegate = new System.ServiceModel.ClientBase<IScannerCollectionWCF>.EndOperationDelegate(this.OnEndImportDatabase);
            }
            if ((this.onImportDatabaseCompletedDelegate == null)) {
                this.onImportDatabaseCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnImportDatabaseCompleted);
            }
            base.InvokeAsync(this.onBeginImportDatabaseDelegate, new object[] {
                        clientDatabaseContents,
                        clientNumber,
                        storeNumber}, this.onEndImportDatabaseDelegate, this.onImportDatabaseCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IScannerCollectionWCF.BeginTest(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginTest(callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        string IScannerCollectionWCF.EndTest(System.IAsyncResult result) {
            return base.Channel.EndTest(result);
        }
        
        private System.IAsyncResult OnBeginTest(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((IScannerCollectionWCF)(this)).BeginTest(callback, asyncState);
        }
        
        private object[] OnEndTest(System.IAsyncResult result) {
            string retVal = ((IScannerCollectionWCF)(this)).EndTest(result);
            return new object[] {
                    retVal};
        }
        
        private void OnTestCompleted(object state) {
            if ((this.TestCompleted != null)) {
                System.ServiceModel.ClientBase<IScannerCollectionWCF>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IScannerCollectionWCF>.InvokeAsyncCompletedEventArgs)(state));
                this.TestCompleted(this, new TestCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void TestAsync() {
            this.TestAsync(null);
        }
        
        public void TestAsync(object userState) {
            if ((this.onBeginTestDelegate == null)) {
                this.onBeginTestDelegate = new System.ServiceModel.ClientBase<IScannerCollectionWCF>.BeginOperationDelegate(this.OnBeginTest);
            }
            if ((this.onEndTestDelegate == null)) {
                this.onEndTestDelegate = new System.ServiceModel.ClientBase<IScannerCollectionWCF>.EndOperationDelegate(this.OnEndTest);
            }
            if ((this.onTestCompletedDelegate == null)) {
                this.onTestCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnTestCompleted);
            }
            base.InvokeAsync(this.onBeginTestDelegate, null, this.onEndTestDelegate, this.onTestCompletedDelegate, userState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IScannerCollectionWCF.BeginValidClientNumber(string clientNumber, string deviceID, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginValidClientNumber(clientNumber, deviceID, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        bool IScannerCollectionWCF.EndValidClientNumber(System.IAsyncResult result) {
            return base.Channel.EndValidClientNumber(result);
        }
        
        private System.IAsyncResult OnBeginValidClientNumber(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string clientNumber = ((string)(inValues[0]));
            string deviceID = ((string)(inValues[1]));
            return ((IScannerCollectionWCF)(this)).BeginValidClientNumber(clientNumber, deviceID, callback, asyncState);
        }
        
        private object[] OnEndValidClientNumber(System.IAsyncResult result) {
            bool retVal = ((IScannerCollectionWCF)(this)).EndValidClientNumber(result);
            return new object[] {
                    retVal};
        }
        
        private void OnValidClientNumberCompleted(object state) {
            if ((this.ValidClientNumberCompleted != null)) {
                System.ServiceModel.ClientBase<IScannerCollectionWCF>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IScannerCollectionWCF>.InvokeAsyncCompletedEventArgs)(state));
                this.ValidClientNumberCompleted(this, new ValidClientNumberCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ValidClientNumberAsync(string clientNumber, string deviceID) {
            this.ValidClientNumberAsync(clientNumber, deviceID, null);
        }
        
        public void ValidClientNumberAsync(string clientNumber, string deviceID, object userState) {
            if ((this.onBeginValidClientNumberDelegate == null)) {
                this.onBeginValidClientNumberDelegate = new System.ServiceModel.ClientBase<IScannerCollectionWCF>.BeginOperationDelegate(this.OnBeginValidClientNumber);
            }
            if ((this.onEndValidClientNumberDelegate == null)) {
                this.onEndValidClientNumberDelegate = new System.ServiceModel.ClientBase<IScannerCollectionWCF>.EndOperationDelegate(this.OnEndValidClientNumber);
            }
            if ((this.onValidClientNumberCompletedDelegate == null)) {
                this.onValidClientNumberCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnValidClientNumberCompleted);
            }
            base.InvokeAsync(this.onBeginValidClientNumberDelegate, new object[] {
                        clientNumber,
                        deviceID}, this.onEndValidClientNumberDelegate, this.onValidClientNumberCompletedDelegate, userState);
        }
        
        private System.IAsyncResult OnBeginOpen(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(callback, asyncState);
        }
        
        private object[] OnEndOpen(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndOpen(result);
            return null;
        }
        
        private void OnOpenCompleted(object state) {
            if ((this.OpenCompleted != null)) {
                System.ServiceModel.ClientBase<IScannerCollectionWCF>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IScannerCollectionWCF>.InvokeAsyncCompletedEventArgs)(state));
                this.OpenCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void OpenAsync() {
            this.OpenAsync(null);
        }
        
        public void OpenAsync(object userState) {
            if ((this.onBeginOpenDelegate == null)) {
                this.onBeginOpenDelegate = new System.ServiceModel.ClientBase<IScannerCollectionWCF>.BeginOperationDelegate(this.OnBeginOpen);
            }
            if ((this.onEndOpenDelegate == null)) {
                this.onEndOpenDelegate = new System.ServiceModel.ClientBase<IScannerCollectionWCF>.EndOperationDelegate(this.OnEndOpen);
            }
            if ((this.onOpenCompletedDelegate == null)) {
                this.onOpenCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnOpenCompleted);
            }
            base.InvokeAsync(this.onBeginOpenDelegate, null, this.onEndOpenDelegate, this.onOpenCompletedDelegate, userState);
        }
        
        private System.IAsyncResult OnBeginClose(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginClose(callback, asyncState);
        }
        
        private object[] OnEndClose(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndClose(result);
            return null;
        }
        
        private void OnCloseCompleted(object state) {
            if ((this.CloseCompleted != null)) {
                System.ServiceModel.ClientBase<IScannerCollectionWCF>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IScannerCollectionWCF>.InvokeAsyncCompletedEventArgs)(state));
                this.CloseCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CloseAsync() {
            this.CloseAsync(null);
        }
        
        public void CloseAsync(object userState) {
            if ((this.onBeginCloseDelegate == null)) {
                this.onBeginCloseDelegate = new System.ServiceModel.ClientBase<IScannerCollectionWCF>.BeginOperationDelegate(this.OnBeginClose);
            }
            if ((this.onEndCloseDelegate == null)) {
                this.onEndCloseDelegate = new System.ServiceModel.ClientBase<IScannerCollectionWCF>.EndOperationDelegate(this.OnEndClose);
            }
            if ((this.onCloseCompletedDelegate == null)) {
                this.onCloseCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCloseCompleted);
            }
            base.InvokeAsync(this.onBeginCloseDelegate, null, this.onEndCloseDelegate, this.onCloseCompletedDelegate, userState);
        }
        
        protected override IScannerCollectionWCF CreateChannel() {
            return new ScannerCollectionWCFClientChannel(this);
        }

        private class ScannerCollectionWCFClientChannel : ChannelBase<IScannerCollectionWCF>, IScannerCollectionWCF {
            
            public ScannerCollectionWCFClientChannel(System.ServiceModel.ClientBase<IScannerCollectionWCF> client) : 
                    base(client) {
            }
            
            public System.IAsyncResult BeginExportDatabase(System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[0];
                System.IAsyncResult _result = base.BeginInvoke("ExportDatabase", _args, callback, asyncState);
                return _result;
            }
            
            public byte[] EndExportDatabase(out byte[] contents, out string errorMessage, out bool errorFound, System.IAsyncResult result) {
                object[] outArgs = new object[3];
                object _result = null;
                _result = base.EndInvoke("ExportDatabase", outArgs, result);
                contents = ((byte[])(outArgs[0]));
                errorMessage = ((string)(outArgs[1]));
                errorFound = ((bool)(outArgs[2]));
                return ((byte[])(_result));
            }

            public System.IAsyncResult BeginExportClientDatabase(string clientNumber, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = clientNumber;
                System.IAsyncResult _result = base.BeginInvoke("ExportClientDatabase", _args, callback, asyncState);
                return _result;
            }
            
            public bool EndExportClientDatabase(out byte[] dataReturned, out string errorMessage, out bool errorFound, System.IAsyncResult result) {
                object[] outArgs = new object[3];
                object _result = null;
                _result = base.EndInvoke("ExportClientDatabase", outArgs, result);
                dataReturned = ((byte[])(outArgs[0]));
                errorMessage = ((string)(outArgs[1]));
                errorFound = ((bool)(outArgs[2]));
                return ((bool)(_result));
            }
            
            public System.IAsyncResult BeginImportDatabase(byte[] clientDatabaseContents, string clientNumber, string storeNumber, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[3];
                _args[0] = clientDatabaseContents;
                _args[1] = clientNumber;
                _args[2] = storeNumber;
                System.IAsyncResult _result = base.BeginInvoke("ImportDatabase", _args, callback, asyncState);
                return _result;
            }
            
            public bool EndImportDatabase(out string errorMessage, System.IAsyncResult result) {
                object[] outArgs = new object[1];
                object _result = null;
                _result = base.EndInvoke("ImportDatabase", outArgs, result);
                errorMessage = ((string)(outArgs[0]));
                return ((bool)(_result));
            }

            public System.IAsyncResult BeginTest(System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[0];
                System.IAsyncResult _result = base.BeginInvoke("Test", _args, callback, asyncState);
                return _result;
            }
            
            public string EndTest(System.IAsyncResult result) {
                object[] _args = new object[0];
                object _result = base.EndInvoke("Test", _args, result);
                return ((string)(_result));
            }
            
            public System.IAsyncResult BeginValidClientNumber(string clientNumber, string deviceID, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = clientNumber;
                _args[1] = deviceID;
                System.IAsyncResult _result = base.BeginInvoke("ValidClientNumber", _args, callback, asyncState);
                return _result;
            }
            
            public bool EndValidClientNumber(System.IAsyncResult result) {
                object[] _args = new object[0];
                object _result = base.EndInvoke("ValidClientNumber", _args, result);
                return ((bool)(_result));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class TestCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public TestCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ExportDatabaseCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public ExportDatabaseCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public byte[] contents {
            get {
                this.RaiseExceptionIfNecessary();
                return ((byte[])(this.results[0]));
            }
        }
        
        public string errorMessage {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[1]));
            }
        }
        
        public bool errorFound {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[2]));
            }
        }
        
        public byte[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((byte[])(this.results[3]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ImportDatabaseCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public ImportDatabaseCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public string errorMessage {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
        
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[1]));
            }
        }
    }
}
