// Stand-in for Office's command bars (Microsoft.Office.Core), not Office itself: the stand-in Outlook
// program shows the buttons of each visible bar and runs a button's Click handlers through Execute.
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
    public enum MsoControlType { msoControlButton = 1 }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public class CommandBars : List<CommandBar>
    {
        public CommandBar Add(object Name, object Position = null, object MenuBar = null, object Temporary = null)
        {
            CommandBar bar = new CommandBar();
            base.Add(bar);
            return bar;
        }
    }

    public class CommandBar
    {
        public bool Visible;
        public CommandBarControls Controls = new CommandBarControls();
    }

    public class CommandBarControls : List<CommandBarButton>
    {
        public CommandBarButton Add(object Type, object Id = null, object Parameter = null, object Before = null, object Temporary = null)
        {
            CommandBarButton button = new CommandBarButton();
            base.Add(button);
            return button;
        }
    }

    public class CommandBarButton
    {
        public string Caption;
        public event _CommandBarButtonEvents_ClickEventHandler Click;

        public void Execute()
        {
            bool cancelDefault = false;
            if (Click != null) Click(this, ref cancelDefault);
        }
    }
}
