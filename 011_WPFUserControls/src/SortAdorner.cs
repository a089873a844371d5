/*
 * Draws a small black triangle near the right edge of a list column header to show its sort
 * direction, pointing up for ascending and down for descending. The direction is fixed at
 * construction, so a different direction needs a new adorner. Rendering errors are logged rather
 * than thrown.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using IXVEVO.Server.MIK.Logger;

namespace WPFUserControls
{
    /// <summary>
    /// Graphical UI to denote up and down demarcation on the Header
    /// of the selected GridColumns
    /// </summary>
    public class SortAdorner : Adorner
    {
        private ILogger _logger;
        #region Constructors
        public SortAdorner(UIElement element, ListSortDirection dir)
            : base(element)
        {
            this.Direction = dir;
            this._logger = LogService.GetInstance();

        }
        #endregion

        #region Properties
        public ListSortDirection Direction { get; private set; }
        #endregion

        #region Member Variables
        /// <summary>
        /// Both triangles span 7 by 4 units; the ascending one has its point at top centre (3.5,
        /// 0), the descending one at bottom centre (3.5, 4).
        /// </summary>
        private static Geometry ascGeometry =
            Geometry.Parse("M 0 4 L 3.5 0 L 7 4 Z");
        private static Geometry descGeometry =
            Geometry.Parse("M 0 0 L 3.5 4 L 7 0 Z");
        #endregion

        #region Overrides
        /// <summary>
        /// Called during the Render pass of Layout.
        /// </summary>
        /// <param name="drawingContext"></param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            try
            {
                base.OnRender(drawingContext);

                // Here we draw the sort arrows when rendering
                if (AdornedElement.RenderSize.Width < 20)
                    return;

                // Headers narrower than 20 units get no arrow. Example: a header 100 wide and 25
                // high moves the origin to (85, 10), so the 7-unit triangle spans x 85 to 92 and
                // leaves 8 units of right margin.
                TranslateTransform transform = new TranslateTransform(
                    AdornedElement.RenderSize.Width - 15,
                    (AdornedElement.RenderSize.Height - 5) / 2);
                drawingContext.PushTransform(transform);

                Geometry geometry = ascGeometry;
                if (this.Direction == ListSortDirection.Descending)
                    geometry = descGeometry;
                drawingContext.DrawGeometry(Brushes.Black, null, geometry);

                // Pop undoes the PushTransform, so later drawing on this context is not shifted.
                drawingContext.Pop();
            }
            catch (Exception ex)
            {
                this._logger.Error("Exception caught while rendering directions on the" +
                               " ColumnHeader of the GridView.",
                               ex);
            }

        }
        #endregion
    }
}
