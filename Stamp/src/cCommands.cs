using Autodesk.AutoCAD.Runtime;
using LoadISOreg;
using System.Windows.Forms;

namespace Stamp
{
    public class cCommands
    {
        private Form1 _Form1;

        [CommandMethod("cdStamp")]
        public void Start()
        {
            // The command stops silently when the licence load reports failure.
            bool loaded = Program.Load();
            if (!loaded) return;

            _Form1 = new Form1();

            // The dialog runs modally, so the command returns only once it closes.
            var outcome = _Form1.ShowDialog();
            // A dialog shown modally is only hidden when it closes, so it is released here.
            _Form1.Dispose();
            
        }
    }
}
