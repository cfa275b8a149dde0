/*
 * A named layer with a visibility flag, where both constructors start the layer visible and the
 * parameterless one names it "Default".
 */
namespace MiveTra.Base.UI.Graphics.Viewer3D.ModelVisualContent3D
{
    public class Layer
    {
        #region Constructors

        public Layer()
        {
            Name = "Default";
            IsVisible = true;            
        }

        /// <summary>
        /// Stores the given name exactly as passed, including null or empty.
        /// </summary>
        public Layer(string name)
        {
            Name = name;
            IsVisible = true;            
        }

        #endregion Constructors

        #region Properties

        public string Name { get; set; }
        public bool IsVisible { get; set; }
      
        #endregion Properties
    }
}
