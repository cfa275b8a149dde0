/*
 * Gives each configuration test its own Home with one document manager and a unique temp folder.
 * The manager can be loaded with the shared description and with a config imported as standard
 * XML. The description defines a Machine root with typed, validated attributes. Machine takes an
 * Axis child one to three times, with two created by default, and an abstract Tool child from
 * which Drill and Saw derive. It also holds two enum types and one translated text. Document and
 * Root return the first document and its first root element, so a config must have been imported
 * or read first. Dispose releases the Home before deleting the folder.
 */
using System;
using System.IO;
using System.Linq;
using MiveTra.RenneTo.Config.DotNetWrapper;

namespace MiveTra.RenneTo.Config.DotNetWrapper.Tests
{
    /// <summary>A home with one manager, a temp folder and the test description.</summary>
    internal sealed class Fixture : IDisposable
    {
        /// <summary>
        /// Speed must lie in the range 0;10 and Code must match three capital letters. Main links
        /// to an Axis Id. Color's Red value carries the text id txtRed, which the embedded
        /// translation block resolves.
        /// </summary>
        public const string Description = @"<pd:DocumentDescription xmlns:pd='http://www.fentavan.de/prodef'>
  <pd:Global Version='1.2.3.4' NamespaceName='urn:machine' NamespacePrefix='m' RootNode='Machine' NodeName='Machine'/>
  <pd:Child Name='Machine' MinOccurs='1' MaxOccurs='1'/>
  <pd:Element Name='Machine' Comment='the machine'>
    <pd:Attribute Name='Name' ValueType='StringValue' AttributeType='Required'/>
    <pd:Attribute Name='Speed' ValueType='DoubleValue' DefaultValue='1.5' ValidationType='Minmax' ValidationExpression='0;10'/>
    <pd:Attribute Name='Count' ValueType='LongValue'/>
    <pd:Attribute Name='Active' ValueType='BoolValue'/>
    <pd:Attribute Name='Color' ValueType='EnumValue' Reference='Colors'/>
    <pd:Attribute Name='Title' ValueType='NlsValue'/>
    <pd:Attribute Name='Code' ValueType='StringValue' ValidationType='Regexp' ValidationExpression='[A-Z]{3}'/>
    <pd:Attribute Name='Main' ValueType='LinkValue' Reference='Axis/@Id'/>
    <pd:Attribute Name='Calc' ValueType='FormulaValue'/>
    <pd:Child Name='Axis' MinOccurs='1' MaxOccurs='3'><pd:Default Name='Axis' Amount='2'/></pd:Child>
    <pd:Child Name='Tool' MinOccurs='0' MaxOccurs='unbounded'/>
  </pd:Element>
  <pd:Element Name='Axis'>
    <pd:Attribute Name='Id' ValueType='StringValue' Identifier='true'/>
    <pd:Attribute Name='Index' ValueType='IndexValue'/>
    <pd:Attribute Name='Slot' ValueType='SetValue' Reference='Slots'/>
    <pd:Attribute Name='Calc' ValueType='FormulaValue'/>
  </pd:Element>
  <pd:Element Name='Tool' InsertCategory='Abstract'/>
  <pd:Element Name='Drill'><pd:Base Name='Tool'/><pd:Attribute Name='Diameter' ValueType='DoubleValue'/></pd:Element>
  <pd:Element Name='Saw'><pd:Base Name='Tool'/></pd:Element>
  <pd:EnumType Name='Colors'><pd:Value Value='Red' NlsValue='txtRed'/><pd:Value Value='Blue'/></pd:EnumType>
  <pd:EnumType Name='Slots'><pd:Value Value='S1'/><pd:Value Value='S2'/></pd:EnumType>
  <xl:xliff xmlns:xl='urn:oasis:names:tc:xliff:document:1.1'><xl:file source-language='ENG'><xl:body>
    <xl:trans-unit id='txtRed'><xl:source>Red colour</xl:source></xl:trans-unit></xl:body></xl:file></xl:xliff>
</pd:DocumentDescription>";

        /// <summary>
        /// The GUID in the name keeps repeated or parallel fixtures from sharing files.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "cfgtest_" + Guid.NewGuid().ToString("N"));
        public readonly Home Home = new Home();
        public readonly IDocumentManager Manager;

        /// <summary>
        /// The description is added before the import, so imported elements are matched against it.
        /// With withDescription false the import runs with no description at all, as the serializer
        /// round trip requires.
        /// </summary>
        public Fixture(bool withDescription = true, string config = null)
        {
            Directory.CreateDirectory(Folder);
            Manager = Home.CreateAndAddDocumentManager();
            if (withDescription)
            {
                Manager.AddDocumentDescriptionFromXmlString(Description);
            }
            if (config != null)
            {
                Manager.ImportFromStandardXml(config);
            }
        }

        /// <summary>
        /// Only builds a path inside Folder; the file itself is not created.
        /// </summary>
        public string File(string name)
        {
            return Path.Combine(Folder, name);
        }

        public IDocument Document
        {
            get { return Manager.Documents.First(); }
        }

        public IElement Root
        {
            get { return Document.RootElements.First(); }
        }

        /// <summary>
        /// A second manager on the same Home, used to read back what the first one wrote.
        /// </summary>
        public IDocumentManager NewManager()
        {
            return Home.CreateAndAddDocumentManager();
        }

        public void Dispose()
        {
            Home.Dispose();
            try
            {
                // Deletes recursively. An IOException, such as a file still held open, is
                // swallowed so cleanup cannot mask the test's own result.
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
