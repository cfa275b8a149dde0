/*
 * Round-trips a typed XML config through ConfigSerializer and checks the id links declared with
 * the XmlLink attributes. The test writes a document description into a temp folder, writes a
 * PlantConfig against it and reads it back. LinkManager then turns the MainId key into the Main
 * object and, after Main is changed, copies the object's id back into the key. ResolveReferences
 * therefore runs after Read, and UpdateKeys runs after any change to Main and before the keys are
 * used again.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using MiveTra.Base.Config.Xml;
using Xunit;

namespace MiveTra.Base.Tests
{
    /// <summary>
    /// Root of the typed file: MainId holds the link key, Main the linked object, and Machines is
    /// the container searched for an item whose identifier matches the key.
    /// </summary>
    [XmlRoot("Plant")]
    public class PlantConfig : ConfigRootNodeBase
    {
        public PlantConfig() { Machines = new List<MachineNode>(); }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Main"), XmlLinkKey]
        public string MainId { get; set; }

        [XmlLinkValue]
        public MachineNode Main { get; set; }

        [XmlElement("Machine"), XmlLinkContainer(typeof(MachineNode))]
        public List<MachineNode> Machines { get; set; }
    }

    /// <summary>
    /// Item type of the link container; its Id, marked XmlLinkIdentifier, is what MainId is
    /// compared with.
    /// </summary>
    public class MachineNode
    {
        [XmlAttribute("Id"), XmlLinkIdentifier]
        public string Id { get; set; }
    }

    public class ConfigSerializerTests
    {
        /// <summary>
        /// Description handed to Write: one Plant root with Name and Main attributes, at most one
        /// Global child with two string attributes, and any number of Machine children that each
        /// carry an Id.
        /// </summary>
        private const string Description = @"<pd:DocumentDescription xmlns:pd='http://www.fentavan.de/prodef'>
  <pd:Global Version='1.0.0.0' RootNode='Plant' NodeName='Plant'/>
  <pd:Child Name='Plant' MinOccurs='1' MaxOccurs='1'/>
  <pd:Element Name='Plant'>
    <pd:Attribute Name='Name' ValueType='StringValue'/>
    <pd:Attribute Name='Main' ValueType='StringValue'/>
    <pd:Child Name='Global' MinOccurs='0' MaxOccurs='1'/>
    <pd:Child Name='Machine' MinOccurs='0' MaxOccurs='unbounded'/>
  </pd:Element>
  <pd:Element Name='Global'>
    <pd:Attribute Name='MachineNumber' ValueType='StringValue'/>
    <pd:Attribute Name='Customer' ValueType='StringValue'/>
  </pd:Element>
  <pd:Element Name='Machine'><pd:Attribute Name='Id' ValueType='StringValue'/></pd:Element>
</pd:DocumentDescription>";

        // a typed config file is written through the config engine and read back, with its
        // Global node; LinkManager resolves the link by id and writes the id back
        [Fact]
        public void WriteReadAndLinks()
        {
            var folder = TestFolder.Create();
            var description = System.IO.Path.Combine(folder, "Plant.pd.xml");
            File.WriteAllText(description, Description);
            var file = System.IO.Path.Combine(folder, "Plant.xml");
            // MainId m2 names the second machine, so after resolving, Main must be the object at
            // Machines[1].
            var data = new PlantConfig { Name = "Line 1", MainId = "m2", Global = new GlobalNode { MachineNumber = "4711", Customer = "ACME" } };
            data.Machines.Add(new MachineNode { Id = "m1" });
            data.Machines.Add(new MachineNode { Id = "m2" });

            var serializer = new ConfigSerializer<PlantConfig>();
            serializer.Write(file, description, data);
            var read = serializer.Read(file);
            Assert.Equal("Line 1", read.Name);
            Assert.Equal("4711", read.Global.MachineNumber);
            Assert.Equal(new[] { "m1", "m2" }, read.Machines.Select(m => m.Id));

            var links = new LinkManager();
            links.ResolveReferences(read);
            Assert.Same(read.Machines[1], read.Main);
            // Pointing Main at the first machine and then calling UpdateKeys copies that machine's
            // Id, m1, into MainId.
            read.Main = read.Machines[0];
            links.UpdateKeys(read);
            Assert.Equal("m1", read.MainId);

            // An unset optional key leaves the link empty
            read.MainId = null;
            links.ResolveReferences(read);
            Assert.Null(read.Main);
        }
    }
}
