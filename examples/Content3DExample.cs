using System;
using System.IO;
using MiveTra.Base.UI.Graphics.Content3D.Helper;
using MiveTra.Base.UI.Graphics.Content3D.Model3D;
using MiveTra.Base.UI.Graphics.Viewer3D.ControlContent;
using MiveTra.Base.UI.Graphics.Viewer3D.Mapper;

namespace Examples
{
    /// <summary>
    /// MiveTra.Base.UI.Graphics.Content3D/Viewer3D: loads a machine file by name (argument: a folder
    /// holding "&lt;name&gt;.xml" and the name; without arguments a small built-in machine), expands its
    /// arrays and labels as the viewer does before drawing, and prints the component tree.
    /// </summary>
    public static class Content3DExample
    {
        private const string SampleMachine =
            "<Component3DGroup xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" Name=\"Machine\" Layer=\"Base\">\n" +
            "  <Subcomponents>\n" +
            "    <Component3DBase xsi:type=\"Component3DGroup\" Name=\"Magazine_1\" Layer=\"Magazine\">\n" +
            "      <TransformationGroup>\n" +
            "        <Transformation xsi:type=\"TranslationTransform\"><VectorOffset X=\"500\" Y=\"0\" Z=\"0\" /></Transformation>\n" +
            "      </TransformationGroup>\n" +
            "      <Subcomponents>\n" +
            "        <Component3DBase xsi:type=\"Component3DLinearArray\" Name=\"Places\" Layer=\"Magazine\">\n" +
            "          <Component3DForArray xsi:type=\"CircularZone\" Name=\"Place\" Layer=\"Magazine\">\n" +
            "            <IsSelectableAsDropZone>true</IsSelectableAsDropZone>\n" +
            "            <Diameter>40</Diameter><LabelOffset>25</LabelOffset>\n" +
            "          </Component3DForArray>\n" +
            "          <ColumnCount>3</ColumnCount><DistanceBetweenColumns>50</DistanceBetweenColumns>\n" +
            "        </Component3DBase>\n" +
            "      </Subcomponents>\n" +
            "    </Component3DBase>\n" +
            "    <Component3DBase xsi:type=\"CuboidComponent\" Name=\"Table\" Layer=\"Base\">\n" +
            "      <Size X=\"1000\" Y=\"600\" Z=\"20\" />\n" +
            "    </Component3DBase>\n" +
            "    <Component3DBase xsi:type=\"LoadedComponent\" Name=\"Spindle\" Layer=\"Head\" />\n" +
            "  </Subcomponents>\n" +
            "</Component3DGroup>\n";

        public static void Run(string[] args)
        {
            // Folder and name are taken only when both arguments are given; a single argument is
            // ignored and the built-in sample is used.
            string lFolder = args.Length > 1 ? args[0] : Path.Combine(Path.GetTempPath(), "Content3DExample");
            string lName = args.Length > 1 ? args[1] : "SampleMachine";
            if (args.Length <= 1)
            {
                Directory.CreateDirectory(lFolder);
                // Without arguments the sample file is rewritten on every run, replacing any edits
                // to it.
                File.WriteAllText(Path.Combine(lFolder, lName + ".xml"), SampleMachine);
            }

            // DeSerializeMachine looks for the name in the search paths, so the folder has to be
            // added first.
            FileNameHelper.Component3DSearchPaths.Add(lFolder);
            Component3DGroup lMachine = new Viewer3DContentWorker().DeSerializeMachine(lName);
            // On a null result the run stops after printing the path that
            // GetFileInfoForSerializationOutput gives for the name.
            if (lMachine == null)
            {
                Console.WriteLine("machine not found: " + FileNameHelper.GetFileInfoForSerializationOutput(lName).FullName);
                return;
            }

            var lGenerator = new Component3DGenerator();
            // Labels are expanded first and arrays second, in that order, before printing.
            lGenerator.ExpandLabelsToComponent3DGroup(lMachine);
            lGenerator.ExpandArrayToComponent3DGroup(lMachine);
            Print(lMachine, 0);
        }

        private static void Print(Component3DBase component, int depth)
        {
            // Each level is indented by two spaces, and a null ParentName prints as "-".
            Console.WriteLine("{0}{1} {2} (parent {3})", new string(' ', depth * 2), component.GetType().Name, component.Name, component.ParentName ?? "-");
            var lGroup = component as Component3DGroup;
            if (lGroup != null)
            {
                // Only groups recurse; any other component type is printed as a leaf.
                foreach (Component3DBase lSub in lGroup.Subcomponents)
                {
                    Print(lSub, depth + 1);
                }
            }
        }
    }
}
