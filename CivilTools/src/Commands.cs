/*
 * Registers the plugin's AutoCAD commands. "ct" opens Form1 as a modal dialog with no license
 * check. Every other command first calls License.chkLicense, which compares the login and machine
 * names from chkId against fixed values. Only when that check passes does a command create a
 * command object from another namespace and call its entry method.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DataShortcuts;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;


namespace CivilTools  //Namespace_start
{
	class License
	{
		static internal bool chkLicense()
		{
			// chkId returns "login;machine", so users[0] is the login and users[1] the machine
			// name. For example, "user;CQ12" splits into "user" and "CQ12". Take(n) on a string
			// yields at most n characters, so a short machine name gives a shorter prefix rather
			// than throwing.
			string [] users = chkId().Split(';');
			// The check passes in three cases: one listed login on a machine whose name starts
			// with "CQ", any login on a machine starting with "AF-", or a second listed login on
			// any machine. The "A" test is implied by the "AF-" test.
			if((users[0] == "jsmith" && String.Join("", users[1].Take(2)) == "CQ") || (String.Join("", users[1].Take(1)) == "A" && String.Join("", users[1].Take(3)) == "AF-") || users [0] == "John Smith") //check user name and machine
					return true;		
			else
			{
				// The message goes to the active document's command line. Returning false makes
				// each calling command return before doing any work.
				Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
				ed.WriteMessage("\nNo License found!");
				return false;
			}
		} //chkLicense
		
		/// <summary>
		/// Reads the LOGINNAME system variable and Environment.MachineName and joins them with ';'
		/// for chkLicense to split.
		/// </summary>
		static internal string chkId()
		{
			//  获取用户登录名
			object loginName = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("LOGINNAME");
		    //  获取机器名称
			object strComputerName = System.Environment.MachineName;
			//返回
			return loginName + ";" + strComputerName;
		} //chkId
	}//License
	
	public class Commands
	{
		/// <summary>
		/// Each "ct" call replaces this with a new form.
		/// </summary>
		Form1 m_Form1;
		public Form1 Form1
		{
			get { return m_Form1; }
			set { m_Form1 = value; }
		}

		
		[CommandMethod("ct")]
		public void CivilToolsLoad()
		{
			m_Form1 = new Form1();
		    // ShowDialog blocks the command until the form is closed.
		    DialogResult result = m_Form1.ShowDialog();
		}	
		
		[CommandMethod ("cdExportVA")]
		public void cdExportCoordinates()
		{
			// The license is checked again on every call, not cached between commands.
			if(!License.chkLicense()) return;
					
			ExportCoordinates.Commands ExportCo = new ExportCoordinates.Commands();
			ExportCo.ExportCoordinates();
		} //ExportCoordinates
		
		[CommandMethod("cdDelLayer")]
		public void cdDelLayer()
		{
			if(!License.chkLicense()) return;

			LayerDelete.Commands Layerdelete = new LayerDelete.Commands();
			Layerdelete.RemoveLayer();
		} //cdDelLayer
		
		[CommandMethod("cdPipedatas")]
		public static void cdPipedatas()
		{
			if(!License.chkLicense()) return;
			
			PipeNetwork.Commands cPipe = new PipeNetwork.Commands();
			cPipe.CmdGetAllPipeEntities();
		} //cdPipedatas
		
		[CommandMethod("cdInterpolateCogoPoints")]
		public static void cdInterpolate()
		{		
			if(!License.chkLicense()) return;

			PointInterpolate.Commands cInter = new PointInterpolate.Commands();
			cInter.cmdCogoPointInterpolate();
		} //cdInterpolate
		
		[CommandMethod("cdRotCogoPoints")]
		public static void cdRotCogoPoints()
		{		
			if(!License.chkLicense()) return;
			
			PointRotate.Commands rot = new PointRotate.Commands();
			rot.cmdRotateCogoPoints();
		} //cdRotCogoPoints
		
		[CommandMethod("cdPointMeasPoly")]
		public static void cdPointMeasPoly()
		{		
			if(!License.chkLicense()) return;
			
			PointMeasurePolyline.Commands pmp = new PointMeasurePolyline.Commands();
			pmp.cmdPointMeasurePolyline();
		} //cdPointMeasPoly
		
		[CommandMethod("cdSurfDisplay")]
		public void Start()
		{
			if(!License.chkLicense()) return;
			
			Surfacetools.Commands cstools = new Surfacetools.Commands();
  			cstools.Start();
		} //cdSurfDisplay	

        [CommandMethod("cdTxtImport")]
        public void ImportCoordFromTXTfile()
        {
			if(!License.chkLicense()) return;
            ImportTxt.cCommands ic = new ImportTxt.cCommands();
            ic.ImportTxt();
        }

	    [CommandMethod("cdMultiplot")]
	    public void Multiplot()
		{
			if(!License.chkLicense()) return;
		
			MPlot.cCommands cm= new MPlot.cCommands();
			cm.Start();
		}
		
		[CommandMethod("cdStamp")]
		public void UpdateStamp()
		{
			if(!License.chkLicense()) return;
			
			Stamp.cCommands cs = new Stamp.cCommands();
			cs.Start();
		}
	}//CommandoClass
	

} //Namespace_ende
