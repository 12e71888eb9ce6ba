using System.Drawing;
using System.Windows.Forms;

namespace InboxTool
{
    /// <summary>
    /// formIndex shows the progress of building the index: the folder that is being read
    /// </summary>
    public class formIndex : Form
    {
        private Label progress = new Label();

        public formIndex()
        {
            Text = "InboxTool - building the index";
            ClientSize = new Size(500, 50);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
            progress.Dock = DockStyle.Fill;
            progress.TextAlign = ContentAlignment.MiddleLeft;
            Controls.Add(progress);
        }

        public Label myLabel()
        {
            return progress;
        }
    }
}
