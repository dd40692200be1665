using System;

namespace MWInstallManager.WebReference.SCCommunication {
    using System.Xml.Serialization;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System;
    using Microsoft.Web.Services3;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.servicecenter.example/managedworkplace/servicecenter/3.0/")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    public enum SiteStatus {
        
        /// <remarks/>
        New,
        
        /// <remarks/>
        Approved,
        
        /// <remarks/>
        Rejected,
        
        /// <remarks/>
        OnHold,
        
        /// <remarks/>
        Uninstalled,
        
        /// <remarks/>
        Unknown,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.servicecenter.example/managedworkplace/servicecenter/3.0/")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    public enum OMPackageType {
        
        /// <remarks/>
        OM,
        
        /// <remarks/>
        OML,
        
        /// <remarks/>
        OMHotFix,
        
        /// <remarks/>
        OMLHotFix,
    }
}
