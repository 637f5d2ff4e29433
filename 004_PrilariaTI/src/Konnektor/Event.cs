namespace Prilaria.TI.Konnektor
{
    using System.Xml.Serialization;

    public class KonnektorEventArgs : System.EventArgs
    {

        public KonEreignis Data { get; set; }

        public KonnektorEventArgs(KonEreignis data)
        {
            Data = data;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://ws.gematik.de/conn/EventService/v7.2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://ws.gematik.de/conn/EventService/v7.2", IsNullable = false)]
    public class Event
    {

        private string topicField;

        private EventType typeField;

        private EventSeverityType severityField;

        private string subscriptionIDField;

        private EventParameter[] messageField;

        public string Topic
        {
            get => this.topicField;
            set => this.topicField = value;
        }

        public EventType Type
        {
            get => typeField;
            set => typeField = value;
        }

        public EventSeverityType Severity
        {
            get => severityField;
            set => severityField = value;
        }

        public string SubscriptionID
        {
            get => this.subscriptionIDField;
            set => this.subscriptionIDField = value;
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("Parameter", IsNullable = false)]
        public EventParameter[] Message
        {
            get => this.messageField;
            set => this.messageField = value;
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://ws.gematik.de/conn/EventService/v7.2")]
        public class EventParameter
        {

            private string keyField;

            private string valueField;

            public string Key
            {
                get => this.keyField;
                set => this.keyField = value;
            }

            public string Value
            {
                get => this.valueField;
                set => this.valueField = value;
            }
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
        [System.SerializableAttribute()]
        [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://ws.gematik.de/conn/EventService/v7.2")]
        public enum EventSeverityType
        {

            Info,

            Warning,

            Error,

            Fatal,
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
        [System.SerializableAttribute()]
        [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://ws.gematik.de/conn/EventService/v7.2")]
        public enum EventType
        {

            Operation,

            Security,

            Infrastructure,

            Business,

            Other,
        }
    }
}
