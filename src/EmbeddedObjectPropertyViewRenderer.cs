/*
 * Draws property-view cells for embedded objects as gray, italic, single-line text. The factory
 * creates one renderer up front and returns that same instance for every GUID, so the renderer
 * holds no per-cell state. DrawCell gets its text from GetStringRepresentation, which returns an
 * empty string when the node has no value.
 */
using System;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.PropertyView;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Components;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.ActionObject;
using PELTELOR.ElreVia.TransitionObject;

namespace PELTELOR.ElreVia.SFCEditor
{
    internal class EmbeddedObjectPropertyViewRendererFactory : IPropertyViewRendererFactory
    {
        EmbeddedObjectPropertyViewRenderer _renderer;

        internal EmbeddedObjectPropertyViewRendererFactory()
        {
            _renderer = new EmbeddedObjectPropertyViewRenderer();
        }
        #region IPropertyViewRendererFactory Members

        /// <summary>
        /// The guid argument is ignored; every call returns the one renderer built in the
        /// constructor.
        /// </summary>
        public IPropertyViewRenderer CreatePropertyViewRenderer(Guid guid)
        {
            return _renderer;
        }

        #endregion
    }

    [TypeGuid("{2C301AAC-6D85-4F40-84E4-F7EDC255B63D}")]
    public class EmbeddedObjectPropertyViewRenderer : IPropertyViewRenderer
    {
        internal EmbeddedObjectPropertyViewRenderer()
        {
        }

        /// <summary>
        /// Reads the GUID from this class's TypeGuid attribute. Indexing with [0] depends on that
        /// attribute staying on the class.
        /// </summary>
        public static Guid Guid
        {
            get { return ((TypeGuidAttribute)typeof(EmbeddedObjectPropertyViewRenderer).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid; }
        }

        public void DrawCell(IPropertyViewNodeDescription nodeDescription, int nColumnIndex, Graphics g)
        {
            if (nodeDescription == null)
            {
                throw new ArgumentNullException("node");
            }
            if (g == null)
            {
                throw new ArgumentNullException("g");
            }
            // When the value is null, nothing is drawn, not even the background.
            if (nodeDescription.Value != null)
            {
                string sText = GetStringRepresentation(nodeDescription, nColumnIndex);
                if (sText != null)
                {
                    // Line breaks become two spaces so the text fits on one row. "\r\n" is
                    // replaced first, because otherwise it would become four spaces; for example
                    // "a\r\nb" gives "a  b".
                    sText = sText.Replace("\r\n", "  ");
                    sText = sText.Replace("\r", "  ");
                    sText = sText.Replace("\n", "  ");
                    Rectangle boundingRectangle = nodeDescription.Bounds;
                    // Moves the text 2 pixels right and cuts the width by the same 2, so the right
                    // edge stays at the end of the cell.
                    boundingRectangle.X += 2;
                    boundingRectangle.Width -= 2;
                    using (Brush backgroundBrush = new SolidBrush(Color.Transparent))
                    {
                        g.FillRectangle(backgroundBrush, boundingRectangle);
                    }
                    using (Brush fontBrush = new SolidBrush(Color.Gray))
                    using (Font italicFont = new System.Drawing.Font(nodeDescription.Font, FontStyle.Italic))
                    {
                        // EndEllipsis shortens text that is too long with "...". NoPrefix shows
                        // "&" as a literal character instead of a mnemonic, and VerticalCenter
                        // centres the text vertically in the row.
                        TextFormatFlags flags = TextFormatFlags.EndEllipsis |
                                                TextFormatFlags.NoPrefix |
                                                TextFormatFlags.SingleLine |
                                                TextFormatFlags.VerticalCenter;
                        TextRenderer.DrawText(g, sText, italicFont, boundingRectangle, ((SolidBrush)fontBrush).Color, Color.Transparent, flags);
                    }
                }
            }
        }

        public Rectangle GetEditableArea(IPropertyViewNodeDescription nodeDescription, int nColumnIndex, Graphics g)
        {
            return nodeDescription.Bounds;
        }

        public int GetPreferredWidth(IPropertyViewNodeDescription nodeDescription, int nColumnIndex, Graphics g)
        {
            return nodeDescription.Bounds.Width;
        }

        public string GetStringRepresentation(IPropertyViewNodeDescription nodeDescription, int nColumnIndex)
        {
            if (nodeDescription.Value == null)
            {
                return string.Empty;
            }

            return nodeDescription.Value.ToString();
        }
    }
}
