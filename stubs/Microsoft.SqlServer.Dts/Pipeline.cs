// Stand-in for the SSIS data flow object model (Microsoft.SqlServer.Dts.Pipeline.Wrapper): a pipeline
// task's components and their custom properties, read and written in the package file's
// pipeline/components/component/properties/property elements (see Runtime.cs).
using System;
using System.Xml;
using Microsoft.SqlServer.Dts.Runtime;

namespace Microsoft.SqlServer.Dts.Pipeline.Wrapper
{
    public interface IDTSCustomProperty100
    {
        object Value { get; set; }
    }

    public interface IDTSCustomPropertyCollection100
    {
        IDTSCustomProperty100 this[object index] { get; }
    }

    public interface IDTSComponentMetaData100
    {
        string Name { get; set; }
        IDTSCustomPropertyCollection100 CustomPropertyCollection { get; }
    }

    public interface IDTSComponentMetaDataCollection100
    {
        IDTSComponentMetaData100 this[object index] { get; }
    }

    public class MainPipe
    {
        readonly XmlElement pipeline;
        internal MainPipe(XmlElement pipeline) { this.pipeline = pipeline; }

        public IDTSComponentMetaDataCollection100 ComponentMetaDataCollection { get { return new Components(pipeline); } }

        class Components : IDTSComponentMetaDataCollection100
        {
            readonly XmlElement pipeline;
            internal Components(XmlElement pipeline) { this.pipeline = pipeline; }

            public IDTSComponentMetaData100 this[object index]
            {
                get
                {
                    int i = 0;
                    foreach (XmlElement c in pipeline.SelectNodes("components/component"))
                        if (index is int ? i++ == (int)index : c.GetAttribute("name") == (string)index)
                            return new ComponentMetaData(c);
                    throw new DtsRuntimeException(string.Format("The component \"{0}\" cannot be found in the data flow.", index));
                }
            }
        }
    }

    internal class ComponentMetaData : IDTSComponentMetaData100, IDTSCustomPropertyCollection100
    {
        readonly XmlElement component;
        internal ComponentMetaData(XmlElement component) { this.component = component; }

        public string Name { get { return component.GetAttribute("name"); } set { component.SetAttribute("name", value); } }

        public IDTSCustomPropertyCollection100 CustomPropertyCollection { get { return this; } }

        public IDTSCustomProperty100 this[object index] { get { return new CustomProperty(Property((string)index)); } }

        internal XmlElement Property(string name)
        {
            foreach (XmlElement p in component.SelectNodes("properties/property"))
                if (p.GetAttribute("name") == name)
                    return p;
            throw new DtsRuntimeException(string.Format("The property \"{0}\" cannot be found on \"{1}\".", name, Name));
        }

        class CustomProperty : IDTSCustomProperty100
        {
            readonly XmlElement property;
            internal CustomProperty(XmlElement property) { this.property = property; }
            /// <summary>
            /// A value always reads back as the element's text in this stub, and any value written
            /// is stored as its string form; SSIS instead returns the value in the property's own
            /// type, such as an integer.
            /// </summary>
            public object Value { get { return property.InnerText; } set { property.InnerText = Convert.ToString(value); } }
        }
    }
}
