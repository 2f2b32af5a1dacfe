using System;
using System.Xml;

namespace Jalvanor.JalvaNor.Framework.ToolBox
{
    /// <summary>
    /// Interface of the plug-in data classes that an XmlPlugInDataManager finds in the given
    /// assemblies, saves under their Name and loads back.
    /// </summary>
    public interface IXmlPlugInData
    {
        string Name { get; }

        bool TryReadXml(XmlNode DataNode, ref Exception Error);

        bool TryWriteXml(XmlTextWriter XmlTxtWriter, ref Exception Error);

        void SetDefault();

        void Initialize();
    }
}
