/*
 * Shows a text label as a 2D text block turned into a 3D visual, shifted from its owner by an
 * offset in one of several fixed directions. The constructor copies the text, the offset and an
 * oriented direction from the label component. The parameterless constructor leaves Label empty,
 * so LoadContent then adds nothing. LoadContent builds the offset translation, puts it before the
 * existing Transform, and adds the scaled text visual as a child.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using MiveTra.Base.UI.Graphics.Content3D.Model3D;
using MiveTra.Base.UI.Graphics.Viewer3D.Helper;

namespace MiveTra.Base.UI.Graphics.Viewer3D.ModelVisualContent3D
{
    public class GeneratedLabelObject3D : Object3D
    {
        public GeneratedLabelObject3D()
        {
        }

        public GeneratedLabelObject3D(Transform3D transform3D, LabelComponent label) : base(transform3D, label)
        {
            // With a null component the properties keep their defaults, and LoadContent draws
            // nothing.
            if (label != null)
            {
                Label = label.Label;
                LabelOffset = label.LabelOffsetIndirection;
                LabelOffsetDirection = TransformationHelper.OrientateDirection(label.LabelDirection);

            }
        }


        public sealed override void LoadContent()
        {
            // Nothing is drawn when the text is empty or the offset is zero or less.
            if (!string.IsNullOrEmpty(Label) && LabelOffset > 0)
            {
                // The start vector moves the label by a hundredth of the offset along negative Z.
                // Offset 20 gives (0, 0, -0.2). A direction that matches none of the cases below
                // keeps this vector.
                var offsetToFaceCenterFromLabel = new Vector3D(0, 0, LabelOffset / 100 * -1);
                if (!LabelOffset.Equals(0))
                {
                    // Each case replaces X, Y or both with plus or minus LabelOffset and keeps Z.
                    // Offset 20 at 90 gives (0, 20, -0.2), and at 225 gives (-20, -20, -0.2).
                    // Diagonals use the full offset on both axes.
                    if (LabelOffsetDirection.Equals(0) || LabelOffsetDirection.Equals(-270))
                    {
                        offsetToFaceCenterFromLabel = new Vector3D(LabelOffset, offsetToFaceCenterFromLabel.Y,
                            offsetToFaceCenterFromLabel.Z);
                    }
                    if (LabelOffsetDirection.Equals(90))
                    {
                        offsetToFaceCenterFromLabel = new Vector3D(offsetToFaceCenterFromLabel.X, LabelOffset,
                            offsetToFaceCenterFromLabel.Z);
                    }
                    if (LabelOffsetDirection.Equals(180) || LabelOffsetDirection.Equals(-180))
                    {
                        offsetToFaceCenterFromLabel = new Vector3D(LabelOffset*-1, offsetToFaceCenterFromLabel.Y,
                            offsetToFaceCenterFromLabel.Z);
                    }
                    if (LabelOffsetDirection.Equals(270) || LabelOffsetDirection.Equals(-90))
                    {
                        offsetToFaceCenterFromLabel = new Vector3D(offsetToFaceCenterFromLabel.X, LabelOffset*-1,
                            offsetToFaceCenterFromLabel.Z);
                    }
                    if (LabelOffsetDirection.Equals(45))
                    {
                        offsetToFaceCenterFromLabel = new Vector3D(LabelOffset, LabelOffset, offsetToFaceCenterFromLabel.Z);
                    }
                    if (LabelOffsetDirection.Equals(135))
                    {
                        offsetToFaceCenterFromLabel = new Vector3D(LabelOffset * -1, LabelOffset, offsetToFaceCenterFromLabel.Z);
                    }
                    if (LabelOffsetDirection.Equals(225))
                    {
                        offsetToFaceCenterFromLabel = new Vector3D(LabelOffset * -1, LabelOffset * -1, offsetToFaceCenterFromLabel.Z);
                    }
                    if (LabelOffsetDirection.Equals(315))
                    {
                        offsetToFaceCenterFromLabel = new Vector3D(LabelOffset, LabelOffset * -1, offsetToFaceCenterFromLabel.Z);
                    }

                    // The offset translation is applied first, followed by the children of an
                    // existing group transform. A Transform that is not a Transform3DGroup is
                    // added after the translation as a single child.
                    var labelTransformGroupTotalOffset = new Transform3DGroup();
                    labelTransformGroupTotalOffset.Children.Add(new TranslateTransform3D(offsetToFaceCenterFromLabel));

                    if (Transform is Transform3DGroup)
                    {
                        var transformGroup = Transform as Transform3DGroup;
                        foreach (var child in transformGroup.Children)
                        {
                            labelTransformGroupTotalOffset.Children.Add(child);
                        }
                    }
                    else if (Transform != null)
                    {
                        labelTransformGroupTotalOffset.Children.Add(Transform);
                    }

                    // The combined group replaces Transform and holds the previous transform
                    // inside it, so a later call builds on this result.
                    Transform = labelTransformGroupTotalOffset;



                    var labelFontfamily = new System.Windows.Media.FontFamily("Arial Black");

                    var border = new Border();

                    var labelTextBlock = new TextBlock();
                    labelTextBlock.FontFamily = labelFontfamily;
                    labelTextBlock.FontSize = 10;
                    labelTextBlock.Text = Label;
                    border.Child = labelTextBlock;
                    

                    // The Border wrapping the TextBlock goes to VisualHelper.GetVisual2D, and the
                    // returned visual is the one that is scaled and added.
                    var labelVisual = VisualHelper.GetVisual2D(border);

                    // The scale follows the offset: up to 1 gives 0.01, above 1 up to 30 gives
                    // 2.2, and above 30 gives 10. Offset 20, for example, scales the label by 2.2.
                    var labelScaleTransform = new ScaleTransform3D(0.01, 0.01, 0.01);
                    if (LabelOffset > 1 && LabelOffset <= 30)
                    {
                        labelScaleTransform = new ScaleTransform3D(2.2, 2.2, 2.2);
                    }
                    if (LabelOffset > 30)
                    {
                        labelScaleTransform = new ScaleTransform3D(10, 10, 10);
                    }

                    // The scale sits on the child label visual and the translation on this
                    // object's Transform, so the label is scaled first and then moved with its
                    // parent.
                    var labelTransformGroup = new Transform3DGroup();
                    labelTransformGroup.Children.Add(labelScaleTransform);
                    labelVisual.Transform = labelTransformGroup;

                    // Each load adds one more label child; existing children are not removed here.
                    Children.Add(labelVisual);
                }

            }    
        }


        public string Label { get; set; }

        public double LabelOffset { get; set; }

        public double LabelOffsetDirection { get; set; }
    }
}
