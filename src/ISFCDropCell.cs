using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.SFCEditor
{
    /// <summary>
    /// Interface for cells where you can drop objects.
    /// </summary>
    public interface ISFCDropCell
    {
        /// <summary>
        /// Gets the position for a drop object.
        /// </summary>
        /// <param name="o">The drop object.</param>
        /// <param name="p">The drop point.</param>
        /// <returns>The position to drop.</returns>
        Pos GetDropPosition(object o, Point p);

        /// <summary>
        /// Determines if the drop object can be dropped at the drop position.
        /// </summary>
        /// <param name="o">The drop object.</param>
        /// <param name="pos">The drop position.</param>
        /// <returns>true if the drop is possible; otherwise false.</returns>
        bool AcceptDropAt(object o, Pos pos);

        /// <summary>
        /// Paints the possible drop positions.
        /// </summary>
        /// <param name="e">The paint event.</param>
        void PaintDropPositions(PaintEventArgs e, object dropObj, Point dropPoint);

        /// <summary>
        /// Determines if the drop position contains the point.
        /// </summary>
        /// <param name="position">The drop position.</param>
        /// <param name="p">The point to test.</param>
        /// <param name="r">The rectangle for the drop position.</param>
        /// <returns>true if the position contains the point; otherwise false.</returns>
        bool Contains(Pos position, Point p, out Rectangle r);
    }
}
