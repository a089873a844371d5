/*
 * Highlights the form controls that match a search. FilterItems first restores every control in
 * the form's SearchMap to the back color saved by BuildColorList, then paints each matching
 * control aqua. BuildColorList must run before the first FilterItems, and again whenever SearchMap
 * changes, because restoring looks each control up in that saved map.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace IXVEVO.Server.MIK.UI
{
    class FormFilterImp : IWindowFilterImp
    {
        IFilterableWindow Form;
        /// <summary>
        /// Holds the original back colors keyed by control, and stays null until BuildColorList
        /// runs.
        /// </summary>
        Dictionary<Control, System.Drawing.Color> ColorList;

        public FormFilterImp(IFilterableWindow Form)
        {
            this.Form = Form;
        }

        public void FilterItems(List<Object> ItemList)
        {
            foreach (Control C in Form.SearchMap.Keys)
            {
                HighLightControl(C, false);
            }

            // Each item in ItemList is cast to Control, so the list must hold only controls.
            foreach (Control C in ItemList)
            {
                HighLightControl(C, true);
            }
        }

        private void DrawBorderAroundControl(Control control, bool DrawBorder = true)
        {
            var Graphics = control.Parent.CreateGraphics();
            System.Drawing.SolidBrush Brush;

            if (DrawBorder)
            {
                Brush = new System.Drawing.SolidBrush(System.Drawing.Color.Blue);
            }
            else
            {
                Brush = new System.Drawing.SolidBrush(control.BackColor);
            }

            var Point = control.Location;
            Point.Offset(-2, -2);

            var Size = control.Size;
            Size.Height += 4;
            Size.Width += 4;

            Graphics.DrawRectangle(new System.Drawing.Pen(Brush), new System.Drawing.Rectangle(Point, Size));
        }

        private void HighLightControl(Control control, bool HighLight = true)
        {
            if (HighLight)
            {
                control.BackColor = System.Drawing.Color.Aqua;
            }
            else
            {
                control.BackColor = ColorList[control];
            }
        }

        public void BuildColorList()
        {
            if (ColorList == null)
            {
                ColorList = new Dictionary<Control, System.Drawing.Color>();
            }

            // Clearing first makes a rebuild take the current colors; Add would throw on a control
            // that is already present.
            ColorList.Clear();

            foreach (Control C in Form.SearchMap.Keys)
            {
                ColorList.Add(C, C.BackColor);
            }
        }
    }
}
