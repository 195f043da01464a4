using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Surface.SurfaceStylesUts;

namespace Surfacetools
{
    /// <summary>
    /// Opens the surface style dialog and fills it with data from the active drawing.
    /// </summary>
    public class Commands
    {
        private DialogStyle m_Form;
                public void Start()
        {
            // A new dialog is built on every call, and the field keeps only the latest one.
            m_Form = new DialogStyle();
            m_Form.FillData();

            // Modal, so the command waits until the dialog closes.
            System.Windows.Forms.DialogResult res = m_Form.ShowDialog();

            switch (res)
            {
                case System.Windows.Forms.DialogResult.OK:
                    break;
            }
            // A dialog shown modally is only hidden when it closes, so it is released here.
            m_Form.Dispose();
        }
    }
}
