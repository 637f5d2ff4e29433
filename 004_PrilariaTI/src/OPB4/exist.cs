namespace Prilaria.TI.OPB4 {
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://ws.gematik.de/conn/amts/AMTSService/v1.0")]
    public class WriteConsentResponse {
        [System.Xml.Serialization.XmlElement(Namespace = "http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public Status Status;
        public bool EGKValid;
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://ws.gematik.de/conn/amts/AMTSService/v1.0")]
    public class DeleteConsent {
        [System.Xml.Serialization.XmlElement(Namespace = "http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public string EhcHandle;
        [System.Xml.Serialization.XmlElement(Namespace = "http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public string HpcHandle;
        [System.Xml.Serialization.XmlElement(Namespace = "http://ws.gematik.de/conn/ConnectorContext/v2.0")]
        public ContextType Context;
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://ws.gematik.de/conn/amts/AMTSService/v1.0")]
    public class DeleteConsentResponse {
        [System.Xml.Serialization.XmlElement(Namespace = "http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public Status Status;
        public bool EGKValid;
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://ws.gematik.de/conn/vsds/VSDService/v5.2")]
    public class ReadVSD {
        public string EhcHandle;
        public string HpcHandle;
        public bool PerformOnlineCheck;
        public bool ReadOnlineReceipt;
        [System.Xml.Serialization.XmlElement(Namespace = "http://ws.gematik.de/conn/ConnectorContext/v2.0")]
        public ContextType Context;
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://ws.gematik.de/conn/vsds/VSDService/v5.2")]
    public class ReadVSDResponse {
        [System.Xml.Serialization.XmlElement(DataType = "base64Binary")]
        public byte[] PersoenlicheVersichertendaten;
        [System.Xml.Serialization.XmlElement(DataType = "base64Binary")]
        public byte[] AllgemeineVersicherungsdaten;
        [System.Xml.Serialization.XmlElement(DataType = "base64Binary")]
        public byte[] GeschuetzteVersichertendaten;
        public VSD_StatusType VSD_Status;
        [System.Xml.Serialization.XmlElement(DataType = "base64Binary")]
        public byte[] Pruefungsnachweis;
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://ws.gematik.de/conn/CardTerminalService/v1.1")]
    public class RequestCard {
        [System.Xml.Serialization.XmlElement(Namespace = "http://ws.gematik.de/conn/ConnectorContext/v2.0")]
        public ContextType Context;
        public Slot Slot;
        [System.Xml.Serialization.XmlElement(Namespace = "http://ws.gematik.de/conn/CardServiceCommon/v2.0")]
        public CardTypeType CardType;
        [System.Xml.Serialization.XmlIgnore]
        public bool CardTypeSpecified;
        public string DisplayMsg;
        [System.Xml.Serialization.XmlElement(DataType = "nonNegativeInteger")]
        public string TimeOut;
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://ws.gematik.de/conn/CardTerminalService/v1.1")]
    public class Slot {
        [System.Xml.Serialization.XmlElement(Namespace = "http://ws.gematik.de/conn/CardServiceCommon/v2.0")]
        public string CtId;
        [System.Xml.Serialization.XmlElement(Namespace = "http://ws.gematik.de/conn/CardServiceCommon/v2.0", DataType = "positiveInteger")]
        public string SlotId;
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://ws.gematik.de/conn/CardTerminalService/v1.1")]
    public class RequestCardResponse {
        [System.Xml.Serialization.XmlElement(Namespace = "http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public Status Status;
        public bool AlreadyInserted;
        [System.Xml.Serialization.XmlIgnore]
        public bool AlreadyInsertedSpecified;
        [System.Xml.Serialization.XmlElement(Namespace = "http://ws.gematik.de/conn/CardService/v8.1")]
        public CardInfoType Card;
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://ws.gematik.de/conn/CardTerminalService/v1.1")]
    public class EjectCard {
        [System.Xml.Serialization.XmlElement(Namespace = "http://ws.gematik.de/conn/ConnectorContext/v2.0")]
        public ContextType Context;
        [System.Xml.Serialization.XmlElement("Slot", typeof(Slot))]
        [System.Xml.Serialization.XmlElement("CardHandle", typeof(string), Namespace = "http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public object Item;
        public string DisplayMsg;
        [System.Xml.Serialization.XmlElement(DataType = "nonNegativeInteger")]
        public string TimeOut;
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlType(AnonymousType = true, Namespace = "http://ws.gematik.de/conn/CardTerminalService/v1.1")]
    public class EjectCardResponse {
        [System.Xml.Serialization.XmlElement(Namespace = "http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public Status Status;
    }
}
