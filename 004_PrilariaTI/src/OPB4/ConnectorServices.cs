namespace Prilaria.TI.OPB4 {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/ServiceDirectory/v3.1")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://ws.gematik.de/conn/ServiceDirectory/v3.1", IsNullable=false)]
    public class ConnectorServices {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/int/version/ProductInformation/v1.1")]
        public ProductInformation ProductInformation;
        
        /// <remarks/>
        public bool TLSMandatory;
        
        /// <remarks/>
        public bool ClientAutMandatory;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="http://ws.gematik.de/conn/ServiceInformation/v2.0")]
        [System.Xml.Serialization.XmlArrayItemAttribute("Service", IsNullable=false)]
        public ServiceType[] ServiceInformation;
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.gematik.de/conn/ServiceInformation/v2.0")]
    [System.Xml.Serialization.XmlRootAttribute("ServiceInformation", Namespace="http://ws.gematik.de/conn/ServiceInformation/v2.0", IsNullable=false)]
    public class ServicesType {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Service")]
        public ServiceType[] Service;
    }
}
