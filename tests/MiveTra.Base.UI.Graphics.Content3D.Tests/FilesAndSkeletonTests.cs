/*
 * Exercises the static FileNameHelper lookup and the XmlWorker and SkeletonReader skeleton path
 * against real files in the temp folder. The first test registers a folder in the shared
 * Component3DSearchPaths and switches AppContext, so it puts AppContext back to None in finally;
 * otherwise later tests would keep resolving through the ToolManager context. The skeleton tests
 * read an XML skeleton through XmlWorker and query SkeletonReader. Its lookups are expected to
 * come back empty while no skeleton has been loaded.
 */
using System;
using System.IO;
using System.Linq;
using MiveTra.Base.UI.Graphics.Content3D.Enums;
using MiveTra.Base.UI.Graphics.Content3D.Helper;
using MiveTra.Base.UI.Graphics.Content3D.IOWorker;
using MiveTra.Base.UI.Graphics.Content3D.SkeletonInfo;
using Xunit;

namespace MiveTra.Base.UI.Graphics.Content3D.Tests
{
    /// <summary>Model-file lookup, CAD skeleton.</summary>
    public class FilesAndSkeletonTests
    {
        [Fact]
        public void ModelFilesAreFoundInSearchPathsAndContextFolder()
        {
            // A unique folder name keeps repeated runs from seeing each other's files. The
            // ToolManager subfolder holds a second Machine1.xml that only the ToolManager context
            // should pick.
            string lFolder = Path.Combine(Path.GetTempPath(), "Content3DTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(lFolder, "ToolManager"));
            File.WriteAllText(Path.Combine(lFolder, "Machine1.xml"), "<a/>");
            File.WriteAllText(Path.Combine(lFolder, "ToolManager", "Machine1.xml"), "<a/>");
            File.WriteAllText(Path.Combine(lFolder, "Drill.stl"), "solid");
            try
            {
                FileNameHelper.Component3DSearchPaths.Add(lFolder);

                Assert.Equal(Path.Combine(lFolder, "Machine1.xml"), FileNameHelper.GetFileInfoForSerializationOutput("Machine1").FullName);
                Assert.Equal(Path.Combine(lFolder, "Drill.stl"), FileNameHelper.GetFileInfoForExternalContent("Drill").FullName);
                // Unknown names still yield a FileInfo, with Exists false. An empty name yields
                // null for external content instead.
                Assert.False(FileNameHelper.GetFileInfoForSerializationOutput("Unknown").Exists);
                Assert.False(FileNameHelper.GetFileInfoForExternalContent("Unknown").Exists);
                Assert.Null(FileNameHelper.GetFileInfoForExternalContent(string.Empty));

                // After the context switch, the same name resolves to the ToolManager subfolder
                // rather than to the search-path root.
                FileNameHelper.AppContext = AppContextType.ToolManager;
                Assert.Equal(Path.Combine(lFolder, "ToolManager", "Machine1.xml"), FileNameHelper.GetFileInfoForSerializationOutput("Machine1").FullName);
            }
            finally
            {
                FileNameHelper.AppContext = AppContextType.None;
                Directory.Delete(lFolder, true);
            }
        }

        [Fact]
        public void SkeletonFileIsReadAndBaseAxesSelected()
        {
            string lFile = Path.GetTempFileName();
            File.WriteAllText(lFile,
                "<Skeleton><AxisSystems>" +
                "<AxisSystem Name=\"Base\"><Origin>0,0,0</Origin><Basis>1,0,0,0,1,0,0,0,1</Basis></AxisSystem>" +
                "<AxisSystem Name=\"Head1\"><Origin>100.5,0,20</Origin><ReferenceAxis>Base</ReferenceAxis></AxisSystem>" +
                "<AxisSystem Name=\"Tip\"><ReferencePoint>Head1</ReferencePoint></AxisSystem>" +
                "</AxisSystems></Skeleton>");
            try
            {
                Skeleton lSkeleton = new XmlWorker().DeserializeXml<Skeleton>(new FileInfo(lFile));

                Assert.Equal(3, lSkeleton.AxisSystems.Count);
                // Origin is kept as the raw comma-separated text and is not parsed into numbers.
                Assert.Equal("100.5,0,20", lSkeleton.AxisSystems[1].Origin);
                // Of the three axis systems, only Base is expected as a base axis; it is the one
                // that names neither a ReferenceAxis nor a ReferencePoint.
                Assert.Equal(new[] { "Base" }, SkeletonReader.GetBaseAxis(lSkeleton).Select(lAxis => lAxis.Name));
                Assert.Throws<ArgumentNullException>(() => SkeletonReader.GetBaseAxis(null));
            }
            finally
            {
                File.Delete(lFile);
            }
        }

        [Fact]
        public void LookupsBeforeAnySkeletonIsLoadedFindNothing()
        {
            // These checks depend on no earlier test having loaded a skeleton into SkeletonReader.
            // A missing file gives null rather than an exception.
            Assert.False(SkeletonReader.HasSkeleton());
            Assert.Empty(SkeletonReader.GetComponentPositionsFromSkeleton("Head"));
            Assert.Empty(SkeletonReader.GetAxisReferencedOnAxisName("Base"));
            Assert.Null(SkeletonReader.GetSkeletonContent(Path.Combine(Path.GetTempPath(), "missing-skeleton.xml")));
        }
    }
}
