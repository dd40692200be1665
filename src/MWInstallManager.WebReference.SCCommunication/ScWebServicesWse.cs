namespace MWInstallManager.WebReference.SCCommunication {
    using System;
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ScWebServicesSoap", Namespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/")]
    public class ScWebServicesWse : Microsoft.Web.Services3.WebServicesClientProtocol {
        
        private System.Threading.SendOrPostCallback PostOMDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback PostOMData1OperationCompleted;
        
        private System.Threading.SendOrPostCallback GetFileOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetFile1OperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSCSerialNumberOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetOMCommandsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetOMCommandsCompressedOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetOMSiteStatusOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetVpnRequestOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetVpnStatusOperationCompleted;
        
        private System.Threading.SendOrPostCallback IsOnLineOperationCompleted;
        
        private System.Threading.SendOrPostCallback PostSiteStatusOperationCompleted;
        
        private System.Threading.SendOrPostCallback PostNewSiteOperationCompleted;
        
        private System.Threading.SendOrPostCallback PostNewSite1OperationCompleted;
        
        private System.Threading.SendOrPostCallback PostNewLAOperationCompleted;
        
        private System.Threading.SendOrPostCallback ReRegisterSiteOperationCompleted;
        
        private System.Threading.SendOrPostCallback ReRegisterSite1OperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSiteContactInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSiteInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback PostNewSite2OperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateMWExpertSystemCommPortOperationCompleted;
        
        private System.Threading.SendOrPostCallback PostOMInstallInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback PostOMInstallInfo1OperationCompleted;
        
        private System.Threading.SendOrPostCallback PostOMUninstalledOperationCompleted;
        
        private System.Threading.SendOrPostCallback PostOMScanningStatusOperationCompleted;
        
        private System.Threading.SendOrPostCallback PostMBSAScanningStatusOperationCompleted;
        
        private System.Threading.SendOrPostCallback PostOMSettingsOperationCompleted;
        
        private System.Threading.SendOrPostCallback RemoteObjectOnlineOperationCompleted;
        
        private System.Threading.SendOrPostCallback PostNewLicenseExpirationDateOperationCompleted;
        
        private System.Threading.SendOrPostCallback PostSiteDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback CheckSiteStatusOperationCompleted;
        
        private System.Threading.SendOrPostCallback ClearSCEAlertOperationCompleted;
        
        private System.Threading.SendOrPostCallback AMTPowerRequestCompletedOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetPrimaryCompanyLogoOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetMWCommunicationsSettingsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetOMInstallerOperationCompleted;
        
        private System.Threading.SendOrPostCallback ReportOMInstallResultOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetOMUpgradeOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetOMUpgradeInstallerOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetOMLBrandingDataOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public ScWebServicesWse() {
            this.Url = "http://localhost/SCMessaging/ScWebServices.asmx";
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        /// <remarks/>
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public event PostOMDataCompletedEventHandler PostOMDataCompleted;
        
        /// <remarks/>
        public event PostOMData1CompletedEventHandler PostOMData1Completed;
        
        /// <remarks/>
        public event GetFileCompletedEventHandler GetFileCompleted;
        
        /// <remarks/>
        public event GetFile1CompletedEventHandler GetFile1Completed;
        
        /// <remarks/>
        public event GetSCSerialNumberCompletedEventHandler GetSCSerialNumberCompleted;
        
        /// <remarks/>
        public event GetOMCommandsCompletedEventHandler GetOMCommandsCompleted;
        
        /// <remarks/>
        public event GetOMCommandsCompressedCompletedEventHandler GetOMCommandsCompressedCompleted;
        
        /// <remarks/>
        public event GetOMSiteStatusCompletedEventHandler GetOMSiteStatusCompleted;
        
        /// <remarks/>
        public event GetVpnRequestCompletedEventHandler GetVpnRequestCompleted;
        
        /// <remarks/>
        public event SetVpnStatusCompletedEventHandler SetVpnStatusCompleted;
        
        /// <remarks/>
        public event IsOnLineCompletedEventHandler IsOnLineCompleted;
        
        /// <remarks/>
        public event PostSiteStatusCompletedEventHandler PostSiteStatusCompleted;
        
        /// <remarks/>
        public event PostNewSiteCompletedEventHandler PostNewSiteCompleted;
        
        /// <remarks/>
        public event PostNewSite1CompletedEventHandler PostNewSite1Completed;
        
        /// <remarks/>
        public event PostNewLACompletedEventHandler PostNewLACompleted;
        
        /// <remarks/>
        public event ReRegisterSiteCompletedEventHandler ReRegisterSiteCompleted;
        
        /// <remarks/>
        public event ReRegisterSite1CompletedEventHandler ReRegisterSite1Completed;
        
        /// <remarks/>
        public event GetSiteContactInfoCompletedEventHandler GetSiteContactInfoCompleted;
        
        /// <remarks/>
        public event GetSiteInfoCompletedEventHandler GetSiteInfoCompleted;
        
        /// <remarks/>
        public event PostNewSite2CompletedEventHandler PostNewSite2Completed;
        
        /// <remarks/>
        public event UpdateMWExpertSystemCommPortCompletedEventHandler UpdateMWExpertSystemCommPortCompleted;
        
        /// <remarks/>
        public event PostOMInstallInfoCompletedEventHandler PostOMInstallInfoCompleted;
        
        /// <remarks/>
        public event PostOMInstallInfo1CompletedEventHandler PostOMInstallInfo1Completed;
        
        /// <remarks/>
        public event PostOMUninstalledCompletedEventHandler PostOMUninstalledCompleted;
        
        /// <remarks/>
        public event PostOMScanningStatusCompletedEventHandler PostOMScanningStatusCompleted;
        
        /// <remarks/>
        public event PostMBSAScanningStatusCompletedEventHandler PostMBSAScanningStatusCompleted;
        
        /// <remarks/>
        public event PostOMSettingsCompletedEventHandler PostOMSettingsCompleted;
        
        /// <remarks/>
        public event RemoteObjectOnlineCompletedEventHandler RemoteObjectOnlineCompleted;
        
        /// <remarks/>
        public event PostNewLicenseExpirationDateCompletedEventHandler PostNewLicenseExpirationDateCompleted;
        
        /// <remarks/>
        public event PostSiteDataCompletedEventHandler PostSiteDataCompleted;
        
        /// <remarks/>
        public event CheckSiteStatusCompletedEventHandler CheckSiteStatusCompleted;
        
        /// <remarks/>
        public event ClearSCEAlertCompletedEventHandler ClearSCEAlertCompleted;
        
        /// <remarks/>
        public event AMTPowerRequestCompletedCompletedEventHandler AMTPowerRequestCompletedCompleted;
        
        /// <remarks/>
        public event GetPrimaryCompanyLogoCompletedEventHandler GetPrimaryCompanyLogoCompleted;
        
        /// <remarks/>
        public event GetMWCommunicationsSettingsCompletedEventHandler GetMWCommunicationsSettingsCompleted;
        
        /// <remarks/>
        public event GetOMInstallerCompletedEventHandler GetOMInstallerCompleted;
        
        /// <remarks/>
        public event ReportOMInstallResultCompletedEventHandler ReportOMInstallResultCompleted;
        
        /// <remarks/>
        public event GetOMUpgradeCompletedEventHandler GetOMUpgradeCompleted;
        
        /// <remarks/>
        public event GetOMUpgradeInstallerCompletedEventHandler GetOMUpgradeInstallerCompleted;
        
        /// <remarks/>
        public event GetOMLBrandingDataCompletedEventHandler GetOMLBrandingDataCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/PostOMDataWithSiteG" +
            "uid", RequestElementName="PostOMDataWithSiteGuid", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseElementName="PostOMDataWithSiteGuidResponse", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void PostOMData(System.Guid OmGuid, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] allData) {
            this.Invoke("PostOMData", new object[] {
                        OmGuid,
                        allData});
        }
        
        /// <remarks/>
        public void PostOMDataAsync(System.Guid OmGuid, byte[] allData) {
            this.PostOMDataAsync(OmGuid, allData, null);
        }
        
        /// <remarks/>
        public void PostOMDataAsync(System.Guid OmGuid, byte[] allData, object userState) {
            if ((this.PostOMDataOperationCompleted == null)) {
                this.PostOMDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostOMDataOperationCompleted);
            }
            this.InvokeAsync("PostOMData", new object[] {
                        OmGuid,
                        allData}, this.PostOMDataOperationCompleted, userState);
        }
        
        private void OnPostOMDataOperationCompleted(object arg) {
            if ((this.PostOMDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostOMDataCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.WebMethodAttribute(MessageName="PostOMData1")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/PostOMData", RequestElementName="PostOMData", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseElementName="PostOMDataResponse", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void PostOMData([System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] allData) {
            this.Invoke("PostOMData1", new object[] {
                        allData});
        }
        
        /// <remarks/>
        public void PostOMData1Async(byte[] allData) {
            this.PostOMData1Async(allData, null);
        }
        
        /// <remarks/>
        public void PostOMData1Async(byte[] allData, object userState) {
            if ((this.PostOMData1OperationCompleted == null)) {
                this.PostOMData1OperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostOMData1OperationCompleted);
            }
            this.InvokeAsync("PostOMData1", new object[] {
                        allData}, this.PostOMData1OperationCompleted, userState);
        }
        
        private void OnPostOMData1OperationCompleted(object arg) {
            if ((this.PostOMData1Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostOMData1Completed(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/GetFile", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] GetFile(System.Guid omSerialNo, string Filename, string args) {
            object[] results = this.Invoke("GetFile", new object[] {
                        omSerialNo,
                        Filename,
                        args});
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        public void GetFileAsync(System.Guid omSerialNo, string Filename, string args) {
            this.GetFileAsync(omSerialNo, Filename, args, null);
        }
        
        /// <remarks/>
        public void GetFileAsync(System.Guid omSerialNo, string Filename, string args, object userState) {
            if ((this.GetFileOperationCompleted == null)) {
                this.GetFileOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetFileOperationCompleted);
            }
            this.InvokeAsync("GetFile", new object[] {
                        omSerialNo,
                        Filename,
                        args}, this.GetFileOperationCompleted, userState);
        }
        
        private void OnGetFileOperationCompleted(object arg) {
            if ((this.GetFileCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetFileCompleted(this, new GetFileCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.WebMethodAttribute(MessageName="GetFile1")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/GetFileByFileID", RequestElementName="GetFileByFileID", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseElementName="GetFileByFileIDResponse", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetFileByFileIDResult", DataType="base64Binary")]
        public byte[] GetFile(System.Guid omSerialNo, int fileID) {
            object[] results = this.Invoke("GetFile1", new object[] {
                        omSerialNo,
                        fileID});
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        public void GetFile1Async(System.Guid omSerialNo, int fileID) {
            this.GetFile1Async(omSerialNo, fileID, null);
        }
        
        /// <remarks/>
        public void GetFile1Async(System.Guid omSerialNo, int fileID, object userState) {
            if ((this.GetFile1OperationCompleted == null)) {
                this.GetFile1OperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetFile1OperationCompleted);
            }
            this.InvokeAsync("GetFile1", new object[] {
                        omSerialNo,
                        fileID}, this.GetFile1OperationCompleted, userState);
        }
        
        private void OnGetFile1OperationCompleted(object arg) {
            if ((this.GetFile1Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetFile1Completed(this, new GetFile1CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/GetSCSerialNumber", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Guid GetSCSerialNumber(string strVarCode) {
            object[] results = this.Invoke("GetSCSerialNumber", new object[] {
                        strVarCode});
            return ((System.Guid)(results[0]));
        }
        
        /// <remarks/>
        public void GetSCSerialNumberAsync(string strVarCode) {
            this.GetSCSerialNumberAsync(strVarCode, null);
        }
        
        /// <remarks/>
        public void GetSCSerialNumberAsync(string strVarCode, object userState) {
            if ((this.GetSCSerialNumberOperationCompleted == null)) {
                this.GetSCSerialNumberOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSCSerialNumberOperationCompleted);
            }
            this.InvokeAsync("GetSCSerialNumber", new object[] {
                        strVarCode}, this.GetSCSerialNumberOperationCompleted, userState);
        }
        
        private void OnGetSCSerialNumberOperationCompleted(object arg) {
            if ((this.GetSCSerialNumberCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSCSerialNumberCompleted(this, new GetSCSerialNumberCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/GetOMCommands", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("DataSet")]
        public System.Data.DataSet[] GetOMCommands(System.Guid omSerialNo, System.Data.DataSet PrevCommands) {
            object[] results = this.Invoke("GetOMCommands", new object[] {
                        omSerialNo,
                        PrevCommands});
            return ((System.Data.DataSet[])(results[0]));
        }
        
        /// <remarks/>
        public void GetOMCommandsAsync(System.Guid omSerialNo, System.Data.DataSet PrevCommands) {
            this.GetOMCommandsAsync(omSerialNo, PrevCommands, null);
        }
        
        /// <remarks/>
        public void GetOMCommandsAsync(System.Guid omSerialNo, System.Data.DataSet PrevCommands, object userState) {
            if ((this.GetOMCommandsOperationCompleted == null)) {
                this.GetOMCommandsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetOMCommandsOperationCompleted);
            }
            this.InvokeAsync("GetOMCommands", new object[] {
                        omSerialNo,
                        PrevCommands}, this.GetOMCommandsOperationCompleted, userState);
        }
        
        private void OnGetOMCommandsOperationCompleted(object arg) {
            if ((this.GetOMCommandsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetOMCommandsCompleted(this, new GetOMCommandsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/GetOMCommandsCo" +
            "mpressed", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] GetOMCommandsCompressed(System.Guid omSerialNo, System.Data.DataSet PrevCommands) {
            object[] results = this.Invoke("GetOMCommandsCompressed", new object[] {
                        omSerialNo,
                        PrevCommands});
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        public void GetOMCommandsCompressedAsync(System.Guid omSerialNo, System.Data.DataSet PrevCommands) {
            this.GetOMCommandsCompressedAsync(omSerialNo, PrevCommands, null);
        }
        
        /// <remarks/>
        public void GetOMCommandsCompressedAsync(System.Guid omSerialNo, System.Data.DataSet PrevCommands, object userState) {
            if ((this.GetOMCommandsCompressedOperationCompleted == null)) {
                this.GetOMCommandsCompressedOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetOMCommandsCompressedOperationCompleted);
            }
            this.InvokeAsync("GetOMCommandsCompressed", new object[] {
                        omSerialNo,
                        PrevCommands}, this.GetOMCommandsCompressedOperationCompleted, userState);
        }
        
        private void OnGetOMCommandsCompressedOperationCompleted(object arg) {
            if ((this.GetOMCommandsCompressedCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetOMCommandsCompressedCompleted(this, new GetOMCommandsCompressedCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/GetOMSiteStatus", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SiteStatus GetOMSiteStatus(System.Guid omSerialNo) {
            object[] results = this.Invoke("GetOMSiteStatus", new object[] {
                        omSerialNo});
            return ((SiteStatus)(results[0]));
        }
        
        /// <remarks/>
        public void GetOMSiteStatusAsync(System.Guid omSerialNo) {
            this.GetOMSiteStatusAsync(omSerialNo, null);
        }
        
        /// <remarks/>
        public void GetOMSiteStatusAsync(System.Guid omSerialNo, object userState) {
            if ((this.GetOMSiteStatusOperationCompleted == null)) {
                this.GetOMSiteStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetOMSiteStatusOperationCompleted);
            }
            this.InvokeAsync("GetOMSiteStatus", new object[] {
                        omSerialNo}, this.GetOMSiteStatusOperationCompleted, userState);
        }
        
        private void OnGetOMSiteStatusOperationCompleted(object arg) {
            if ((this.GetOMSiteStatusCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetOMSiteStatusCompleted(this, new GetOMSiteStatusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/GetVpnRequest", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool GetVpnRequest(System.Guid omSerialNo) {
            object[] results = this.Invoke("GetVpnRequest", new object[] {
                        omSerialNo});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void GetVpnRequestAsync(System.Guid omSerialNo) {
            this.GetVpnRequestAsync(omSerialNo, null);
        }
        
        /// <remarks/>
        public void GetVpnRequestAsync(System.Guid omSerialNo, object userState) {
            if ((this.GetVpnRequestOperationCompleted == null)) {
                this.GetVpnRequestOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetVpnRequestOperationCompleted);
            }
            this.InvokeAsync("GetVpnRequest", new object[] {
                        omSerialNo}, this.GetVpnRequestOperationCompleted, userState);
        }
        
        private void OnGetVpnRequestOperationCompleted(object arg) {
            if ((this.GetVpnRequestCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetVpnRequestCompleted(this, new GetVpnRequestCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/SetVpnStatus", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetVpnStatus(System.Guid omSerialNo, short vpnStatus) {
            this.Invoke("SetVpnStatus", new object[] {
                        omSerialNo,
                        vpnStatus});
        }
        
        /// <remarks/>
        public void SetVpnStatusAsync(System.Guid omSerialNo, short vpnStatus) {
            this.SetVpnStatusAsync(omSerialNo, vpnStatus, null);
        }
        
        /// <remarks/>
        public void SetVpnStatusAsync(System.Guid omSerialNo, short vpnStatus, object userState) {
            if ((this.SetVpnStatusOperationCompleted == null)) {
                this.SetVpnStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetVpnStatusOperationCompleted);
            }
            this.InvokeAsync("SetVpnStatus", new object[] {
                        omSerialNo,
                        vpnStatus}, this.SetVpnStatusOperationCompleted, userState);
        }
        
        private void OnSetVpnStatusOperationCompleted(object arg) {
            if ((this.SetVpnStatusCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetVpnStatusCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/IsOnLine", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsOnLine() {
            object[] results = this.Invoke("IsOnLine", new object[0]);
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void IsOnLineAsync() {
            this.IsOnLineAsync(null);
        }
        
        /// <remarks/>
        public void IsOnLineAsync(object userState) {
            if ((this.IsOnLineOperationCompleted == null)) {
                this.IsOnLineOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIsOnLineOperationCompleted);
            }
            this.InvokeAsync("IsOnLine", new object[0], this.IsOnLineOperationCompleted, userState);
        }
        
        private void OnIsOnLineOperationCompleted(object arg) {
            if ((this.IsOnLineCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.IsOnLineCompleted(this, new IsOnLineCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/PostSiteStatus", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void PostSiteStatus(System.Guid siteGuid) {
            this.Invoke("PostSiteStatus", new object[] {
                        siteGuid});
        }
        
        /// <remarks/>
        public void PostSiteStatusAsync(System.Guid siteGuid) {
            this.PostSiteStatusAsync(siteGuid, null);
        }
        
        /// <remarks/>
        public void PostSiteStatusAsync(System.Guid siteGuid, object userState) {
            if ((this.PostSiteStatusOperationCompleted == null)) {
                this.PostSiteStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostSiteStatusOperationCompleted);
            }
            this.InvokeAsync("PostSiteStatus", new object[] {
                        siteGuid}, this.PostSiteStatusOperationCompleted, userState);
        }
        
        private void OnPostSiteStatusOperationCompleted(object arg) {
            if ((this.PostSiteStatusCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostSiteStatusCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/PostNewSiteForCo" +
            "nnectionService", RequestElementName="PostNewSiteForConnectionService", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseElementName="PostNewSiteForConnectionServiceResponse", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("PostNewSiteForConnectionServiceResult")]
        public SCRegistrationResponse PostNewSite(string varCode, System.Guid siteGuid, string company, string street, string poBox, string city, string province, string postalCode, string country, string contactName, string contactPhone, string contactEmail, System.DateTime currentTime, string version, System.Data.DataSet dsOmIPsAndVpnRanges, string omIPs, string osVersion, int mwExpertPort) {
            object[] results = this.Invoke("PostNewSite", new object[] {
                        varCode,
                        siteGuid,
                        company,
                        street,
                        poBox,
                        city,
                        province,
                        postalCode,
                        country,
                        contactName,
                        contactPhone,
                        contactEmail,
                        currentTime,
                        version,
                        dsOmIPsAndVpnRanges,
                        omIPs,
                        osVersion,
                        mwExpertPort});
            return ((SCRegistrationResponse)(results[0]));
        }
        
        /// <remarks/>
        public void PostNewSiteAsync(string varCode, System.Guid siteGuid, string company, string street, string poBox, string city, string province, string postalCode, string country, string contactName, string contactPhone, string contactEmail, System.DateTime currentTime, string version, System.Data.DataSet dsOmIPsAndVpnRanges, string omIPs, string osVersion, int mwExpertPort) {
            this.PostNewSiteAsync(varCode, siteGuid, company, street, poBox, city, province, postalCode, country, contactName, contactPhone, contactEmail, currentTime, version, dsOmIPsAndVpnRanges, omIPs, osVersion, mwExpertPort, null);
        }
        
        /// <remarks/>
        public void PostNewSiteAsync(string varCode, System.Guid siteGuid, string company, string street, string poBox, string city, string province, string postalCode, string country, string contactName, string contactPhone, string contactEmail, System.DateTime currentTime, string version, System.Data.DataSet dsOmIPsAndVpnRanges, string omIPs, string osVersion, int mwExpertPort, object userState) {
            if ((this.PostNewSiteOperationCompleted == null)) {
                this.PostNewSiteOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostNewSiteOperationCompleted);
            }
            this.InvokeAsync("PostNewSite", new object[] {
                        varCode,
                        siteGuid,
                        company,
                        street,
                        poBox,
                        city,
                        province,
                        postalCode,
                        country,
                        contactName,
                        contactPhone,
                        contactEmail,
                        currentTime,
                        version,
                        dsOmIPsAndVpnRanges,
                        omIPs,
                        osVersion,
                        mwExpertPort}, this.PostNewSiteOperationCompleted, userState);
        }
        
        private void OnPostNewSiteOperationCompleted(object arg) {
            if ((this.PostNewSiteCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostNewSiteCompleted(this, new PostNewSiteCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.WebMethodAttribute(MessageName="PostNewSite1")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/PostNewSiteWith" +
            "VarDomain", RequestElementName="PostNewSiteWithVarDomain", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseElementName="PostNewSiteWithVarDomainResponse", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("PostNewSiteWithVarDomainResult")]
        public SCRegistrationResponse PostNewSite(string varCode, System.Guid siteGuid, string company, string street, string poBox, string city, string province, string postalCode, string country, string contactName, string contactPhone, string contactEmail, System.DateTime currentTime, string version) {
            object[] results = this.Invoke("PostNewSite1", new object[] {
                        varCode,
                        siteGuid,
                        company,
                        street,
                        poBox,
                        city,
                        province,
                        postalCode,
                        country,
                        contactName,
                        contactPhone,
                        contactEmail,
                        currentTime,
                        version});
            return ((SCRegistrationResponse)(results[0]));
        }
        
        /// <remarks/>
        public void PostNewSite1Async(string varCode, System.Guid siteGuid, string company, string street, string poBox, string city, string province, string postalCode, string country, string contactName, string contactPhone, string contactEmail, System.DateTime currentTime, string version) {
            this.PostNewSite1Async(varCode, siteGuid, company, street, poBox, city, province, postalCode, country, contactName, contactPhone, contactEmail, currentTime, version, null);
        }
        
        /// <remarks/>
        public void PostNewSite1Async(string varCode, System.Guid siteGuid, string company, string street, string poBox, string city, string province, string postalCode, string country, string contactName, string contactPhone, string contactEmail, System.DateTime currentTime, string version, object userState) {
            if ((this.PostNewSite1OperationCompleted == null)) {
                this.PostNewSite1OperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostNewSite1OperationCompleted);
            }
            this.InvokeAsync("PostNewSite1", new object[] {
                        varCode,
                        siteGuid,
                        company,
                        street,
                        poBox,
                        city,
                        province,
                        postalCode,
                        country,
                        contactName,
                        contactPhone,
                        contactEmail,
                        currentTime,
                        version}, this.PostNewSite1OperationCompleted, userState);
        }
        
        private void OnPostNewSite1OperationCompleted(object arg) {
            if ((this.PostNewSite1Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostNewSite1Completed(this, new PostNewSite1CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/PostNewLA", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SCRegistrationResponse PostNewLA(string varCode, System.Guid laGuid, System.Guid customerGuid, System.DateTime timeAtSite, string version, string osVersion, int mwExpertPort) {
            object[] results = this.Invoke("PostNewLA", new object[] {
                        varCode,
                        laGuid,
                        customerGuid,
                        timeAtSite,
                        version,
                        osVersion,
                        mwExpertPort});
            return ((SCRegistrationResponse)(results[0]));
        }
        
        /// <remarks/>
        public void PostNewLAAsync(string varCode, System.Guid laGuid, System.Guid customerGuid, System.DateTime timeAtSite, string version, string osVersion, int mwExpertPort) {
            this.PostNewLAAsync(varCode, laGuid, customerGuid, timeAtSite, version, osVersion, mwExpertPort, null);
        }
        
        /// <remarks/>
        public void PostNewLAAsync(string varCode, System.Guid laGuid, System.Guid customerGuid, System.DateTime timeAtSite, string version, string osVersion, int mwExpertPort, object userState) {
            if ((this.PostNewLAOperationCompleted == null)) {
                this.PostNewLAOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostNewLAOperationCompleted);
            }
            this.InvokeAsync("PostNewLA", new object[] {
                        varCode,
                        laGuid,
                        customerGuid,
                        timeAtSite,
                        version,
                        osVersion,
                        mwExpertPort}, this.PostNewLAOperationCompleted, userState);
        }
        
        private void OnPostNewLAOperationCompleted(object arg) {
            if ((this.PostNewLACompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostNewLACompleted(this, new PostNewLACompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/ReRegisterSite", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SCRegistrationResponse ReRegisterSite(string varDomain, System.Guid siteGuid, string version) {
            object[] results = this.Invoke("ReRegisterSite", new object[] {
                        varDomain,
                        siteGuid,
                        version});
            return ((SCRegistrationResponse)(results[0]));
        }
        
        /// <remarks/>
        public void ReRegisterSiteAsync(string varDomain, System.Guid siteGuid, string version) {
            this.ReRegisterSiteAsync(varDomain, siteGuid, version, null);
        }
        
        /// <remarks/>
        public void ReRegisterSiteAsync(string varDomain, System.Guid siteGuid, string version, object userState) {
            if ((this.ReRegisterSiteOperationCompleted == null)) {
                this.ReRegisterSiteOperationCompleted = new System.Threading.SendOrPostCallback(this.OnReRegisterSiteOperationCompleted);
            }
            this.InvokeAsync("ReRegisterSite", new object[] {
                        varDomain,
                        siteGuid,
                        version}, this.ReRegisterSiteOperationCompleted, userState);
        }
        
        private void OnReRegisterSiteOperationCompleted(object arg) {
            if ((this.ReRegisterSiteCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ReRegisterSiteCompleted(this, new ReRegisterSiteCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.WebMethodAttribute(MessageName="ReRegisterSite1")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/ReRegisterSiteWit" +
            "hSiteGuid", RequestElementName="ReRegisterSiteWithSiteGuid", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseElementName="ReRegisterSiteWithSiteGuidResponse", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("ReRegisterSiteWithSiteGuidResult")]
        public SCRegistrationResponse ReRegisterSite(System.Guid siteGuid, string version, System.Data.DataSet dsOmIPsAndVpnRanges, string omIPs, string osVersion, int mwExpertPort, out bool isHosted) {
            object[] results = this.Invoke("ReRegisterSite1", new object[] {
                        siteGuid,
                        version,
                        dsOmIPsAndVpnRanges,
                        omIPs,
                        osVersion,
                        mwExpertPort});
            isHosted = ((bool)(results[1]));
            return ((SCRegistrationResponse)(results[0]));
        }
        
        /// <remarks/>
        public void ReRegisterSite1Async(System.Guid siteGuid, string version, System.Data.DataSet dsOmIPsAndVpnRanges, string omIPs, string osVersion, int mwExpertPort) {
            this.ReRegisterSite1Async(siteGuid, version, dsOmIPsAndVpnRanges, omIPs, osVersion, mwExpertPort, null);
        }
        
        /// <remarks/>
        public void ReRegisterSite1Async(System.Guid siteGuid, string version, System.Data.DataSet dsOmIPsAndVpnRanges, string omIPs, string osVersion, int mwExpertPort, object userState) {
            if ((this.ReRegisterSite1OperationCompleted == null)) {
                this.ReRegisterSite1OperationCompleted = new System.Threading.SendOrPostCallback(this.OnReRegisterSite1OperationCompleted);
            }
            this.InvokeAsync("ReRegisterSite1", new object[] {
                        siteGuid,
                        version,
                        dsOmIPsAndVpnRanges,
                        omIPs,
                        osVersion,
                        mwExpertPort}, this.ReRegisterSite1OperationCompleted, userState);
        }
        
        private void OnReRegisterSite1OperationCompleted(object arg) {
            if ((this.ReRegisterSite1Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ReRegisterSite1Completed(this, new ReRegisterSite1CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/GetSiteContactI" +
            "nfo", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SCRegistrationResponse GetSiteContactInfo(string varDomain, System.Guid siteGuid, out SiteContactInfoToken siteContactInfo) {
            object[] results = this.Invoke("GetSiteContactInfo", new object[] {
                        varDomain,
                        siteGuid});
            siteContactInfo = ((SiteContactInfoToken)(results[1]));
            return ((SCRegistrationResponse)(results[0]));
        }
        
        /// <remarks/>
        public void GetSiteContactInfoAsync(string varDomain, System.Guid siteGuid) {
            this.GetSiteContactInfoAsync(varDomain, siteGuid, null);
        }
        
        /// <remarks/>
        public void GetSiteContactInfoAsync(string varDomain, System.Guid siteGuid, object userState) {
            if ((this.GetSiteContactInfoOperationCompleted == null)) {
                this.GetSiteContactInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSiteContactInfoOperationCompleted);
            }
            this.InvokeAsync("GetSiteContactInfo", new object[] {
                        varDomain,
                        siteGuid}, this.GetSiteContactInfoOperationCompleted, userState);
        }
        
        private void OnGetSiteContactInfoOperationCompleted(object arg) {
            if ((this.GetSiteContactInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSiteContactInfoCompleted(this, new GetSiteContactInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/GetSiteInfo", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SCRegistrationResponse GetSiteInfo(System.Guid siteGuid, out SiteInfoToken siteInfo, out bool isHosted) {
            object[] results = this.Invoke("GetSiteInfo", new object[] {
                        siteGuid});
            siteInfo = ((SiteInfoToken)(results[1]));
            isHosted = ((bool)(results[2]));
            return ((SCRegistrationResponse)(results[0]));
        }
        
        /// <remarks/>
        public void GetSiteInfoAsync(System.Guid siteGuid) {
            this.GetSiteInfoAsync(siteGuid, null);
        }
        
        /// <remarks/>
        public void GetSiteInfoAsync(System.Guid siteGuid, object userState) {
            if ((this.GetSiteInfoOperationCompleted == null)) {
                this.GetSiteInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSiteInfoOperationCompleted);
            }
            this.InvokeAsync("GetSiteInfo", new object[] {
                        siteGuid}, this.GetSiteInfoOperationCompleted, userState);
        }
        
        private void OnGetSiteInfoOperationCompleted(object arg) {
            if ((this.GetSiteInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSiteInfoCompleted(this, new GetSiteInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.WebMethodAttribute(MessageName="PostNewSite2")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/PostNewSite", RequestElementName="PostNewSite", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseElementName="PostNewSiteResponse", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("PostNewSiteResult")]
        public SCRegistrationResponse PostNewSite(System.Guid siteGuid, string company, string street, string poBox, string city, string province, string postalCode, string country, string contactName, string contactPhone, string contactEmail, System.DateTime currentTime) {
            object[] results = this.Invoke("PostNewSite2", new object[] {
                        siteGuid,
                        company,
                        street,
                        poBox,
                        city,
                        province,
                        postalCode,
                        country,
                        contactName,
                        contactPhone,
                        contactEmail,
                        currentTime});
            return ((SCRegistrationResponse)(results[0]));
        }
        
        /// <remarks/>
        public void PostNewSite2Async(System.Guid siteGuid, string company, string street, string poBox, string city, string province, string postalCode, string country, string contactName, string contactPhone, string contactEmail, System.DateTime currentTime) {
            this.PostNewSite2Async(siteGuid, company, street, poBox, city, province, postalCode, country, contactName, contactPhone, contactEmail, currentTime, null);
        }
        
        /// <remarks/>
        public void PostNewSite2Async(System.Guid siteGuid, string company, string street, string poBox, string city, string province, string postalCode, string country, string contactName, string contactPhone, string contactEmail, System.DateTime currentTime, object userState) {
            if ((this.PostNewSite2OperationCompleted == null)) {
                this.PostNewSite2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostNewSite2OperationCompleted);
            }
            this.InvokeAsync("PostNewSite2", new object[] {
                        siteGuid,
                        company,
                        street,
                        poBox,
                        city,
                        province,
                        postalCode,
                        country,
                        contactName,
                        contactPhone,
                        contactEmail,
                        currentTime}, this.PostNewSite2OperationCompleted, userState);
        }
        
        private void OnPostNewSite2OperationCompleted(object arg) {
            if ((this.PostNewSite2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostNewSite2Completed(this, new PostNewSite2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/UpdateMWExpertSys" +
            "temCommPort", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateMWExpertSystemCommPort(System.Guid siteGuid, int mwExpertSystemCommPort) {
            this.Invoke("UpdateMWExpertSystemCommPort", new object[] {
                        siteGuid,
                        mwExpertSystemCommPort});
        }
        
        /// <remarks/>
        public void UpdateMWExpertSystemCommPortAsync(System.Guid siteGuid, int mwExpertSystemCommPort) {
            this.UpdateMWExpertSystemCommPortAsync(siteGuid, mwExpertSystemCommPort, null);
        }
        
        /// <remarks/>
        public void UpdateMWExpertSystemCommPortAsync(System.Guid siteGuid, int mwExpertSystemCommPort, object userState) {
            if ((this.UpdateMWExpertSystemCommPortOperationCompleted == null)) {
                this.UpdateMWExpertSystemCommPortOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateMWExpertSystemCommPortOperationCompleted);
            }
            this.InvokeAsync("UpdateMWExpertSystemCommPort", new object[] {
                        siteGuid,
                        mwExpertSystemCommPort}, this.UpdateMWExpertSystemCommPortOperationCompleted, userState);
        }
        
        private void OnUpdateMWExpertSystemCommPortOperationCompleted(object arg) {
            if ((this.UpdateMWExpertSystemCommPortCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateMWExpertSystemCommPortCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/PostOMInstallInfo", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void PostOMInstallInfo(System.Guid siteGuid, string strCurrentVersion, string strAbout) {
            this.Invoke("PostOMInstallInfo", new object[] {
                        siteGuid,
                        strCurrentVersion,
                        strAbout});
        }
        
        /// <remarks/>
        public void PostOMInstallInfoAsync(System.Guid siteGuid, string strCurrentVersion, string strAbout) {
            this.PostOMInstallInfoAsync(siteGuid, strCurrentVersion, strAbout, null);
        }
        
        /// <remarks/>
        public void PostOMInstallInfoAsync(System.Guid siteGuid, string strCurrentVersion, string strAbout, object userState) {
            if ((this.PostOMInstallInfoOperationCompleted == null)) {
                this.PostOMInstallInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostOMInstallInfoOperationCompleted);
            }
            this.InvokeAsync("PostOMInstallInfo", new object[] {
                        siteGuid,
                        strCurrentVersion,
                        strAbout}, this.PostOMInstallInfoOperationCompleted, userState);
        }
        
        private void OnPostOMInstallInfoOperationCompleted(object arg) {
            if ((this.PostOMInstallInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostOMInstallInfoCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.WebMethodAttribute(MessageName="PostOMInstallInfo1")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/PostOMInstallInfoW" +
            "ithSQlInfo", RequestElementName="PostOMInstallInfoWithSQlInfo", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseElementName="PostOMInstallInfoWithSQlInfoResponse", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void PostOMInstallInfo(System.Guid siteGuid, string strCurrentVersion, string strAbout, string strSQLVersion, bool bIsSqlLocal) {
            this.Invoke("PostOMInstallInfo1", new object[] {
                        siteGuid,
                        strCurrentVersion,
                        strAbout,
                        strSQLVersion,
                        bIsSqlLocal});
        }
        
        /// <remarks/>
        public void PostOMInstallInfo1Async(System.Guid siteGuid, string strCurrentVersion, string strAbout, string strSQLVersion, bool bIsSqlLocal) {
            this.PostOMInstallInfo1Async(siteGuid, strCurrentVersion, strAbout, strSQLVersion, bIsSqlLocal, null);
        }
        
        /// <remarks/>
        public void PostOMInstallInfo1Async(System.Guid siteGuid, string strCurrentVersion, string strAbout, string strSQLVersion, bool bIsSqlLocal, object userState) {
            if ((this.PostOMInstallInfo1OperationCompleted == null)) {
                this.PostOMInstallInfo1OperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostOMInstallInfo1OperationCompleted);
            }
            this.InvokeAsync("PostOMInstallInfo1", new object[] {
                        siteGuid,
                        strCurrentVersion,
                        strAbout,
                        strSQLVersion,
                        bIsSqlLocal}, this.PostOMInstallInfo1OperationCompleted, userState);
        }
        
        private void OnPostOMInstallInfo1OperationCompleted(object arg) {
            if ((this.PostOMInstallInfo1Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostOMInstallInfo1Completed(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/PostOMUninstalled" +
            "", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void PostOMUninstalled(System.Guid siteGuid) {
            this.Invoke("PostOMUninstalled", new object[] {
                        siteGuid});
        }
        
        /// <remarks/>
        public void PostOMUninstalledAsync(System.Guid siteGuid) {
            this.PostOMUninstalledAsync(siteGuid, null);
        }
        
        /// <remarks/>
        public void PostOMUninstalledAsync(System.Guid siteGuid, object userState) {
            if ((this.PostOMUninstalledOperationCompleted == null)) {
                this.PostOMUninstalledOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostOMUninstalledOperationCompleted);
            }
            this.InvokeAsync("PostOMUninstalled", new object[] {
                        siteGuid}, this.PostOMUninstalledOperationCompleted, userState);
        }
        
        private void OnPostOMUninstalledOperationCompleted(object arg) {
            if ((this.PostOMUninstalledCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostOMUninstalledCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/PostOMScanningSta" +
            "tus", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void PostOMScanningStatus(System.Guid siteGuid, bool isScanning) {
            this.Invoke("PostOMScanningStatus", new object[] {
                        siteGuid,
                        isScanning});
        }
        
        /// <remarks/>
        public void PostOMScanningStatusAsync(System.Guid siteGuid, bool isScanning) {
            this.PostOMScanningStatusAsync(siteGuid, isScanning, null);
        }
        
        /// <remarks/>
        public void PostOMScanningStatusAsync(System.Guid siteGuid, bool isScanning, object userState) {
            if ((this.PostOMScanningStatusOperationCompleted == null)) {
                this.PostOMScanningStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostOMScanningStatusOperationCompleted);
            }
            this.InvokeAsync("PostOMScanningStatus", new object[] {
                        siteGuid,
                        isScanning}, this.PostOMScanningStatusOperationCompleted, userState);
        }
        
        private void OnPostOMScanningStatusOperationCompleted(object arg) {
            if ((this.PostOMScanningStatusCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostOMScanningStatusCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/PostMBSAScanning" +
            "Status", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void PostMBSAScanningStatus(System.Guid siteGuid, bool isScanning) {
            this.Invoke("PostMBSAScanningStatus", new object[] {
                        siteGuid,
                        isScanning});
        }
        
        /// <remarks/>
        public void PostMBSAScanningStatusAsync(System.Guid siteGuid, bool isScanning) {
            this.PostMBSAScanningStatusAsync(siteGuid, isScanning, null);
        }
        
        /// <remarks/>
        public void PostMBSAScanningStatusAsync(System.Guid siteGuid, bool isScanning, object userState) {
            if ((this.PostMBSAScanningStatusOperationCompleted == null)) {
                this.PostMBSAScanningStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostMBSAScanningStatusOperationCompleted);
            }
            this.InvokeAsync("PostMBSAScanningStatus", new object[] {
                        siteGuid,
                        isScanning}, this.PostMBSAScanningStatusOperationCompleted, userState);
        }
        
        private void OnPostMBSAScanningStatusOperationCompleted(object arg) {
            if ((this.PostMBSAScanningStatusCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostMBSAScanningStatusCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/PostOMSettings", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void PostOMSettings(System.Guid siteGuid, System.Data.DataSet dsSettings) {
            this.Invoke("PostOMSettings", new object[] {
                        siteGuid,
                        dsSettings});
        }
        
        /// <remarks/>
        public void PostOMSettingsAsync(System.Guid siteGuid, System.Data.DataSet dsSettings) {
            this.PostOMSettingsAsync(siteGuid, dsSettings, null);
        }
        
        /// <remarks/>
        public void PostOMSettingsAsync(System.Guid siteGuid, System.Data.DataSet dsSettings, object userState) {
            if ((this.PostOMSettingsOperationCompleted == null)) {
                this.PostOMSettingsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostOMSettingsOperationCompleted);
            }
            this.InvokeAsync("PostOMSettings", new object[] {
                        siteGuid,
                        dsSettings}, this.PostOMSettingsOperationCompleted, userState);
        }
        
        private void OnPostOMSettingsOperationCompleted(object arg) {
            if ((this.PostOMSettingsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostOMSettingsCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/RemoteObjectOnl" +
            "ine", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool RemoteObjectOnline() {
            object[] results = this.Invoke("RemoteObjectOnline", new object[0]);
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void RemoteObjectOnlineAsync() {
            this.RemoteObjectOnlineAsync(null);
        }
        
        /// <remarks/>
        public void RemoteObjectOnlineAsync(object userState) {
            if ((this.RemoteObjectOnlineOperationCompleted == null)) {
                this.RemoteObjectOnlineOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRemoteObjectOnlineOperationCompleted);
            }
            this.InvokeAsync("RemoteObjectOnline", new object[0], this.RemoteObjectOnlineOperationCompleted, userState);
        }
        
        private void OnRemoteObjectOnlineOperationCompleted(object arg) {
            if ((this.RemoteObjectOnlineCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RemoteObjectOnlineCompleted(this, new RemoteObjectOnlineCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/PostNewLicenseEx" +
            "pirationDate", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void PostNewLicenseExpirationDate(System.Guid omSerialNo, System.DateTime issueDate, System.DateTime newExpirationDate) {
            this.Invoke("PostNewLicenseExpirationDate", new object[] {
                        omSerialNo,
                        issueDate,
                        newExpirationDate});
        }
        
        /// <remarks/>
        public void PostNewLicenseExpirationDateAsync(System.Guid omSerialNo, System.DateTime issueDate, System.DateTime newExpirationDate) {
            this.PostNewLicenseExpirationDateAsync(omSerialNo, issueDate, newExpirationDate, null);
        }
        
        /// <remarks/>
        public void PostNewLicenseExpirationDateAsync(System.Guid omSerialNo, System.DateTime issueDate, System.DateTime newExpirationDate, object userState) {
            if ((this.PostNewLicenseExpirationDateOperationCompleted == null)) {
                this.PostNewLicenseExpirationDateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostNewLicenseExpirationDateOperationCompleted);
            }
            this.InvokeAsync("PostNewLicenseExpirationDate", new object[] {
                        omSerialNo,
                        issueDate,
                        newExpirationDate}, this.PostNewLicenseExpirationDateOperationCompleted, userState);
        }
        
        private void OnPostNewLicenseExpirationDateOperationCompleted(object arg) {
            if ((this.PostNewLicenseExpirationDateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostNewLicenseExpirationDateCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/PostSiteData", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CommunicationStatus PostSiteData(System.Guid omGuid, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] data) {
            object[] results = this.Invoke("PostSiteData", new object[] {
                        omGuid,
                        data});
            return ((CommunicationStatus)(results[0]));
        }
        
        /// <remarks/>
        public void PostSiteDataAsync(System.Guid omGuid, byte[] data) {
            this.PostSiteDataAsync(omGuid, data, null);
        }
        
        /// <remarks/>
        public void PostSiteDataAsync(System.Guid omGuid, byte[] data, object userState) {
            if ((this.PostSiteDataOperationCompleted == null)) {
                this.PostSiteDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPostSiteDataOperationCompleted);
            }
            this.InvokeAsync("PostSiteData", new object[] {
                        omGuid,
                        data}, this.PostSiteDataOperationCompleted, userState);
        }
        
        private void OnPostSiteDataOperationCompleted(object arg) {
            if ((this.PostSiteDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PostSiteDataCompleted(this, new PostSiteDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/CheckSiteStatus", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public CommunicationStatus CheckSiteStatus(System.Guid omGuid) {
            object[] results = this.Invoke("CheckSiteStatus", new object[] {
                        omGuid});
            return ((CommunicationStatus)(results[0]));
        }
        
        /// <remarks/>
        public void CheckSiteStatusAsync(System.Guid omGuid) {
            this.CheckSiteStatusAsync(omGuid, null);
        }
        
        /// <remarks/>
        public void CheckSiteStatusAsync(System.Guid omGuid, object userState) {
            if ((this.CheckSiteStatusOperationCompleted == null)) {
                this.CheckSiteStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCheckSiteStatusOperationCompleted);
            }
            this.InvokeAsync("CheckSiteStatus", new object[] {
                        omGuid}, this.CheckSiteStatusOperationCompleted, userState);
        }
        
        private void OnCheckSiteStatusOperationCompleted(object arg) {
            if ((this.CheckSiteStatusCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CheckSiteStatusCompleted(this, new CheckSiteStatusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/ClearSCEAlert", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ClearSCEAlert(System.Guid omGuid, System.Guid alertGuid, string resolutionNotes) {
            this.Invoke("ClearSCEAlert", new object[] {
                        omGuid,
                        alertGuid,
                        resolutionNotes});
        }
        
        /// <remarks/>
        public void ClearSCEAlertAsync(System.Guid omGuid, System.Guid alertGuid, string resolutionNotes) {
            this.ClearSCEAlertAsync(omGuid, alertGuid, resolutionNotes, null);
        }
        
        /// <remarks/>
        public void ClearSCEAlertAsync(System.Guid omGuid, System.Guid alertGuid, string resolutionNotes, object userState) {
            if ((this.ClearSCEAlertOperationCompleted == null)) {
                this.ClearSCEAlertOperationCompleted = new System.Threading.SendOrPostCallback(this.OnClearSCEAlertOperationCompleted);
            }
            this.InvokeAsync("ClearSCEAlert", new object[] {
                        omGuid,
                        alertGuid,
                        resolutionNotes}, this.ClearSCEAlertOperationCompleted, userState);
        }
        
        private void OnClearSCEAlertOperationCompleted(object arg) {
            if ((this.ClearSCEAlertCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ClearSCEAlertCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/AMTPowerRequestC" +
            "ompleted", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void AMTPowerRequestCompleted(System.Guid siteGuid, int deviceID, bool powerRequestOperationSucceeded, bool powerState) {
            this.Invoke("AMTPowerRequestCompleted", new object[] {
                        siteGuid,
                        deviceID,
                        powerRequestOperationSucceeded,
                        powerState});
        }
        
        /// <remarks/>
        public void AMTPowerRequestCompletedAsync(System.Guid siteGuid, int deviceID, bool powerRequestOperationSucceeded, bool powerState) {
            this.AMTPowerRequestCompletedAsync(siteGuid, deviceID, powerRequestOperationSucceeded, powerState, null);
        }
        
        /// <remarks/>
        public void AMTPowerRequestCompletedAsync(System.Guid siteGuid, int deviceID, bool powerRequestOperationSucceeded, bool powerState, object userState) {
            if ((this.AMTPowerRequestCompletedOperationCompleted == null)) {
                this.AMTPowerRequestCompletedOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAMTPowerRequestCompletedOperationCompleted);
            }
            this.InvokeAsync("AMTPowerRequestCompleted", new object[] {
                        siteGuid,
                        deviceID,
                        powerRequestOperationSucceeded,
                        powerState}, this.AMTPowerRequestCompletedOperationCompleted, userState);
        }
        
        private void OnAMTPowerRequestCompletedOperationCompleted(object arg) {
            if ((this.AMTPowerRequestCompletedCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AMTPowerRequestCompletedCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/GetPrimaryCompa" +
            "nyLogo", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] GetPrimaryCompanyLogo(System.Guid siteGuid, out string fileName) {
            object[] results = this.Invoke("GetPrimaryCompanyLogo", new object[] {
                        siteGuid});
            fileName = ((string)(results[1]));
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        public void GetPrimaryCompanyLogoAsync(System.Guid siteGuid) {
            this.GetPrimaryCompanyLogoAsync(siteGuid, null);
        }
        
        /// <remarks/>
        public void GetPrimaryCompanyLogoAsync(System.Guid siteGuid, object userState) {
            if ((this.GetPrimaryCompanyLogoOperationCompleted == null)) {
                this.GetPrimaryCompanyLogoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPrimaryCompanyLogoOperationCompleted);
            }
            this.InvokeAsync("GetPrimaryCompanyLogo", new object[] {
                        siteGuid}, this.GetPrimaryCompanyLogoOperationCompleted, userState);
        }
        
        private void OnGetPrimaryCompanyLogoOperationCompleted(object arg) {
            if ((this.GetPrimaryCompanyLogoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetPrimaryCompanyLogoCompleted(this, new GetPrimaryCompanyLogoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/GetMWCommunica" +
            "tionsSettings", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataSet GetMWCommunicationsSettings() {
            object[] results = this.Invoke("GetMWCommunicationsSettings", new object[0]);
            return ((System.Data.DataSet)(results[0]));
        }
        
        /// <remarks/>
        public void GetMWCommunicationsSettingsAsync() {
            this.GetMWCommunicationsSettingsAsync(null);
        }
        
        /// <remarks/>
        public void GetMWCommunicationsSettingsAsync(object userState) {
            if ((this.GetMWCommunicationsSettingsOperationCompleted == null)) {
                this.GetMWCommunicationsSettingsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetMWCommunicationsSettingsOperationCompleted);
            }
            this.InvokeAsync("GetMWCommunicationsSettings", new object[0], this.GetMWCommunicationsSettingsOperationCompleted, userState);
        }
        
        private void OnGetMWCommunicationsSettingsOperationCompleted(object arg) {
            if ((this.GetMWCommunicationsSettingsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetMWCommunicationsSettingsCompleted(this, new GetMWCommunicationsSettingsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/GetOMInstaller", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] GetOMInstaller(string domainName, System.Guid customerGuid, OMPackageType packageType, out string fileName, out string Error) {
            object[] results = this.Invoke("GetOMInstaller", new object[] {
                        domainName,
                        customerGuid,
                        packageType});
            fileName = ((string)(results[1]));
            Error = ((string)(results[2]));
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        public void GetOMInstallerAsync(string domainName, System.Guid customerGuid, OMPackageType packageType) {
            this.GetOMInstallerAsync(domainName, customerGuid, packageType, null);
        }
        
        /// <remarks/>
        public void GetOMInstallerAsync(string domainName, System.Guid customerGuid, OMPackageType packageType, object userState) {
            if ((this.GetOMInstallerOperationCompleted == null)) {
                this.GetOMInstallerOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetOMInstallerOperationCompleted);
            }
            this.InvokeAsync("GetOMInstaller", new object[] {
                        domainName,
                        customerGuid,
                        packageType}, this.GetOMInstallerOperationCompleted, userState);
        }
        
        private void OnGetOMInstallerOperationCompleted(object arg) {
            if ((this.GetOMInstallerCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetOMInstallerCompleted(this, new GetOMInstallerCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/ReportOMInstallR" +
            "esult", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool ReportOMInstallResult(System.Data.DataSet ds, out string Error) {
            object[] results = this.Invoke("ReportOMInstallResult", new object[] {
                        ds});
            Error = ((string)(results[1]));
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void ReportOMInstallResultAsync(System.Data.DataSet ds) {
            this.ReportOMInstallResultAsync(ds, null);
        }
        
        /// <remarks/>
        public void ReportOMInstallResultAsync(System.Data.DataSet ds, object userState) {
            if ((this.ReportOMInstallResultOperationCompleted == null)) {
                this.ReportOMInstallResultOperationCompleted = new System.Threading.SendOrPostCallback(this.OnReportOMInstallResultOperationCompleted);
            }
            this.InvokeAsync("ReportOMInstallResult", new object[] {
                        ds}, this.ReportOMInstallResultOperationCompleted, userState);
        }
        
        private void OnReportOMInstallResultOperationCompleted(object arg) {
            if ((this.ReportOMInstallResultCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ReportOMInstallResultCompleted(this, new ReportOMInstallResultCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/GetOMUpgrade", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] GetOMUpgrade(System.Guid omGuid, out string installerFileName, out string Error) {
            object[] results = this.Invoke("GetOMUpgrade", new object[] {
                        omGuid});
            installerFileName = ((string)(results[1]));
            Error = ((string)(results[2]));
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        public void GetOMUpgradeAsync(System.Guid omGuid) {
            this.GetOMUpgradeAsync(omGuid, null);
        }
        
        /// <remarks/>
        public void GetOMUpgradeAsync(System.Guid omGuid, object userState) {
            if ((this.GetOMUpgradeOperationCompleted == null)) {
                this.GetOMUpgradeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetOMUpgradeOperationCompleted);
            }
            this.InvokeAsync("GetOMUpgrade", new object[] {
                        omGuid}, this.GetOMUpgradeOperationCompleted, userState);
        }
        
        private void OnGetOMUpgradeOperationCompleted(object arg) {
            if ((this.GetOMUpgradeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetOMUpgradeCompleted(this, new GetOMUpgradeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/GetOMUpgradeInstal" +
            "ler", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] GetOMUpgradeInstaller(string domainName, System.Guid omGuid, string currentVersion, out string fileName, out string Error) {
            object[] results = this.Invoke("GetOMUpgradeInstaller", new object[] {
                        domainName,
                        omGuid,
                        currentVersion});
            fileName = ((string)(results[1]));
            Error = ((string)(results[2]));
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        public void GetOMUpgradeInstallerAsync(string domainName, System.Guid omGuid, string currentVersion) {
            this.GetOMUpgradeInstallerAsync(domainName, omGuid, currentVersion, null);
        }
        
        /// <remarks/>
        public void GetOMUpgradeInstallerAsync(string domainName, System.Guid omGuid, string currentVersion, object userState) {
            if ((this.GetOMUpgradeInstallerOperationCompleted == null)) {
                this.GetOMUpgradeInstallerOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetOMUpgradeInstallerOperationCompleted);
            }
            this.InvokeAsync("GetOMUpgradeInstaller", new object[] {
                        domainName,
                        omGuid,
                        currentVersion}, this.GetOMUpgradeInstallerOperationCompleted, userState);
        }
        
        private void OnGetOMUpgradeInstallerOperationCompleted(object arg) {
            if ((this.GetOMUpgradeInstallerCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetOMUpgradeInstallerCompleted(this, new GetOMUpgradeInstallerCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.quaveno.com/managedworkplace/servicecenter/3.0/GetOMLBrandin" +
            "gData", RequestNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", ResponseNamespace="http://www.quaveno.com/managedworkplace/servicecenter/3.0/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] GetOMLBrandingData(System.Guid omlGuid, out string Error) {
            object[] results = this.Invoke("GetOMLBrandingData", new object[] {
                        omlGuid});
            Error = ((string)(results[1]));
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        public void GetOMLBrandingDataAsync(System.Guid omlGuid) {
            this.GetOMLBrandingDataAsync(omlGuid, null);
        }
        
        /// <remarks/>
        public void GetOMLBrandingDataAsync(System.Guid omlGuid, object userState) {
            if ((this.GetOMLBrandingDataOperationCompleted == null)) {
                this.GetOMLBrandingDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetOMLBrandingDataOperationCompleted);
            }
            this.InvokeAsync("GetOMLBrandingData", new object[] {
                        omlGuid}, this.GetOMLBrandingDataOperationCompleted, userState);
        }
        
        private void OnGetOMLBrandingDataOperationCompleted(object arg) {
            if ((this.GetOMLBrandingDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetOMLBrandingDataCompleted(this, new GetOMLBrandingDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}
