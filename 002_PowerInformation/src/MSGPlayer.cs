/*
 * Hidden message window that calls the owning form's RotateForm on each setting-change message,
 * then passes every message to the default handler.
 */
namespace PowerInformation
{
    public class MSGPlayer : Microsoft.WindowsCE.Forms.MessageWindow
    {
        private const int WM_SETTINGCHANGE = 0x1A;

        Form1 parentForm;

        public MSGPlayer(Form1 form)
        {
            parentForm = form;
        }

        protected override void WndProc(ref Microsoft.WindowsCE.Forms.Message m)
        {
            switch (m.Msg)
            {
                case WM_SETTINGCHANGE:
                    {
                        // Runs for every setting change, whatever setting was altered.
                        parentForm.RotateForm();
                        break;
                    }
            }
            base.WndProc(ref m);
        }    
    }
}
