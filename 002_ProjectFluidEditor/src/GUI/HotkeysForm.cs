/*
 * A static help window: one padded label docked over a 380 by 240 client area, holding fixed text.
 * Nothing here binds any keys, so this text must be edited by hand whenever the editor's shortcuts
 * change.
 */
using System.Windows.Forms;

namespace ProjectFluidEditor.GUI
{
    /// <summary>
    /// Lists the editor's keyboard shortcuts.
    /// </summary>
    public class HotkeysForm : Form
    {
        public HotkeysForm()
        {
            Label lbHotkeys = new Label();
            lbHotkeys.Dock = DockStyle.Fill;
            lbHotkeys.Padding = new Padding(8);
            // Lines are joined with \r\n so the label breaks them on Windows, and the blank line
            // separates the two sections.
            lbHotkeys.Text = "Level view (cursor over the level panel):\r\n"
                + "  Left click: select tile\r\n"
                + "  Right click / drag: paint with the current brush (Ctrl: solid block)\r\n"
                + "  Ctrl+C: copy selected tile to brush\r\n"
                + "  Ctrl+X: cut selected tile\r\n"
                + "  Ctrl+V: paste brush on selected tile\r\n"
                + "  Del: delete selected tile\r\n"
                + "  Numpad +/-: layer up/down\r\n"
                + "  Arrow keys: scroll\r\n\r\n"
                + "Preview window:\r\n"
                + "  C: capture controls, P: physics, X: god mode";
            this.Controls.Add(lbHotkeys);
            this.ClientSize = new System.Drawing.Size(380, 240);
            this.Text = "Hotkeys";
        }
    }
}
