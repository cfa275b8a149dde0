/*
 * Holds two integer extents, cx and cy, as public fields.
 */
namespace MiveTra.Base.UI.Helper {
    struct SIZE {
        public int cx;
        public int cy;

        public SIZE(int cx, int cy) {
            this.cx = cx;
            this.cy = cy;
        }
    }
}
