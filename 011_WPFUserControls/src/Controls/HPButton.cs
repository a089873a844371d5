/*
 * Flat Windows Forms button that paints itself from its colour set: enabled or disabled colours,
 * a hover colour while the mouse is over it and a pressed colour while it is held down.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IXVEVO.Server.MIK.UI.Controls
{
    public class HPButton : Button
    {
        /// <summary>
        /// These are the resting colours, and their property setters reapply them at once, while
        /// the pressed and hover colours are read only during mouse events.
        /// </summary>
        private Color backColorEnabled = Color.CornflowerBlue;
        private Color backColorDisabled = Color.LightSteelBlue;
        private Color foreColorEnabled = Color.White;
        private Color foreColorDisabled = Color.LightGray;

        public HPButton()
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            ApplyColors();
        }

        public Color BackColorEnabled { get { return backColorEnabled; } set { backColorEnabled = value; ApplyColors(); } }
        public Color BackColorDisabled { get { return backColorDisabled; } set { backColorDisabled = value; ApplyColors(); } }
        public Color ForeColorEnabled { get { return foreColorEnabled; } set { foreColorEnabled = value; ApplyColors(); } }
        public Color ForeColorDisabled { get { return foreColorDisabled; } set { foreColorDisabled = value; ApplyColors(); } }
        public Color BackColorPressed { get; set; } = Color.LightSkyBlue;
        public Color HoverColor { get; set; } = Color.RoyalBlue;

        /// <summary>
        /// Restores the resting colours for the current Enabled state, and any hover or pressed
        /// colour set by the mouse handlers lasts only until this runs again.
        /// </summary>
        private void ApplyColors()
        {
            BackColor = Enabled ? backColorEnabled : backColorDisabled;
            ForeColor = Enabled ? foreColorEnabled : foreColorDisabled;
        }

        /// <summary>
        /// Calling ApplyColors before base means the colours already match the new state when
        /// subscribers to EnabledChanged run.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            ApplyColors();
            base.OnEnabledChanged(e);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            // A disabled button keeps its disabled colour under the mouse.
            if (Enabled)
            {
                BackColor = HoverColor;
            }
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // Unlike enter, this runs even when disabled, which does no harm because ApplyColors
            // then picks the disabled colours.
            ApplyColors();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (Enabled)
            {
                BackColor = BackColorPressed;
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (Enabled)
            {
                // A release at (5,5) inside a 75x23 client area leaves the pointer over the
                // button, so the hover colour shows, while a release outside brings back the
                // enabled colour.
                BackColor = ClientRectangle.Contains(e.Location) ? HoverColor : backColorEnabled;
            }
            base.OnMouseUp(e);
        }
    }
}
