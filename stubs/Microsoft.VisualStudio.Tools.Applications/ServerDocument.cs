// Stand-in for Microsoft.VisualStudio.Tools.Applications.ServerDocument, the Visual Studio Tools for Office
// runtime class that reads and removes a document's customization. Only the two static members that
// RemoveCustAssembly calls. It works on Office Open XML files (.docx, .xlsx, ...): a document is customized
// when its custom document properties hold _AssemblyName and _AssemblyLocation.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.VisualStudio.Tools.Applications
{
    public sealed class ServerDocument
    {
        const string CustomPropertiesRelationship = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/custom-properties";
        static readonly XNamespace Relationships = "http://schemas.openxmlformats.org/package/2006/relationships";
        static readonly string[] CustomizationProperties = { "_AssemblyName", "_AssemblyLocation" };

        ServerDocument() { }

        /// <summary>3 for a document that carries a customization, 0 for one that doesn't.</summary>
        public static int GetCustomizationVersion(string documentPath)
        {
            // The version is a fixed 3 whenever both properties are present, and a document with
            // only one of them gives 0; it is never read from the document, whereas the real
            // method reports the runtime version of the customization.
            return Open(documentPath, false, (archive, properties) => Customization(properties).Length == CustomizationProperties.Length ? 3 : 0);
        }

        /// <summary>Removes the customization's properties from the document and saves it.</summary>
        public static void RemoveCustomization(string documentPath)
        {
            if ((File.GetAttributes(documentPath) & FileAttributes.ReadOnly) != 0)
                throw new IOException("The document '" + documentPath + "' is read-only.");
            Open(documentPath, true, (archive, properties) =>
            {
                XElement[] customization = Customization(properties);
                if (customization.Length == 0)
                    throw new InvalidOperationException("The document '" + documentPath + "' has no customization.");
                foreach (XElement property in customization)
                    property.Remove();
                ZipArchiveEntry entry = archive.GetEntry(PartName(archive));
                entry.Delete();
                using (Stream stream = archive.CreateEntry(entry.FullName).Open())
                    properties.Save(stream, SaveOptions.DisableFormatting);
                return 0;
            });
        }

        static XElement[] Customization(XDocument properties)
        {
            if (properties == null)
                return new XElement[0];
            return properties.Root.Elements()
                .Where(p => CustomizationProperties.Contains((string)p.Attribute("name")))
                .ToArray();
        }

        // The custom properties part that the package's relationships name, or null when there is none.
        static string PartName(ZipArchive archive)
        {
            ZipArchiveEntry rels = archive.GetEntry("_rels/.rels");
            if (rels == null)
                throw new InvalidOperationException("The file is not an Office Open XML document.");
            XElement relationship;
            using (Stream stream = rels.Open())
                relationship = XDocument.Load(stream).Root.Elements(Relationships + "Relationship")
                    .FirstOrDefault(r => (string)r.Attribute("Type") == CustomPropertiesRelationship);
            return relationship == null ? null : ((string)relationship.Attribute("Target")).TrimStart('/');
        }

        static int Open(string documentPath, bool write, Func<ZipArchive, XDocument, int> work)
        {
            if (!File.Exists(documentPath))
                throw new FileNotFoundException("The document does not exist.", documentPath);
            try
            {
                using (FileStream file = new FileStream(documentPath, FileMode.Open, write ? FileAccess.ReadWrite : FileAccess.Read, FileShare.Read))
                using (ZipArchive archive = new ZipArchive(file, write ? ZipArchiveMode.Update : ZipArchiveMode.Read))
                {
                    string partName = PartName(archive);
                    ZipArchiveEntry part = partName == null ? null : archive.GetEntry(partName);
                    XDocument properties = null;
                    if (part != null)
                        using (Stream stream = part.Open())
                            properties = XDocument.Load(stream);
                    return work(archive, properties);
                }
            }
            catch (UnauthorizedAccessException e)
            {
                throw new IOException("The document '" + documentPath + "' can't be written.", e);
            }
            catch (InvalidDataException e)
            {
                throw new InvalidOperationException("The file is not an Office Open XML document.", e);
            }
            catch (System.Xml.XmlException e)
            {
                throw new InvalidOperationException("The document's parts can't be read.", e);
            }
        }
    }
}
